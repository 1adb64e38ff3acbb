// Stand-in for the .NET Micro Framework's Microsoft.SPOT.IO: the events of removable storage,
// raised by the GHI.Premium.IO.PersistentStorage stand-in.
namespace Microsoft.SPOT.IO
{
    /// <summary>
    /// The framework's VolumeInfo has more members, such as Name and Format; this stub keeps only
    /// the two values passed in.
    /// </summary>
    public class VolumeInfo
    {
        public VolumeInfo(string rootDirectory, bool isFormatted)
        {
            RootDirectory = rootDirectory;
            IsFormatted = isFormatted;
        }

        public string RootDirectory { get; private set; }

        public bool IsFormatted { get; private set; }
    }

    public class MediaEventArgs
    {
        public MediaEventArgs(VolumeInfo volume)
        {
            Volume = volume;
        }

        public VolumeInfo Volume { get; private set; }
    }

    public delegate void InsertEventHandler(object sender, MediaEventArgs e);

    public delegate void EjectEventHandler(object sender, MediaEventArgs e);

    public static class RemovableMedia
    {
        public static event InsertEventHandler Insert;

        public static event EjectEventHandler Eject;

        internal static void OnInsert(VolumeInfo volume)
        {
            InsertEventHandler handler = Insert;
            if (handler != null)
            {
                handler(null, new MediaEventArgs(volume));
            }
        }

        internal static void OnEject(VolumeInfo volume)
        {
            EjectEventHandler handler = Eject;
            if (handler != null)
            {
                handler(null, new MediaEventArgs(volume));
            }
        }
    }
}
