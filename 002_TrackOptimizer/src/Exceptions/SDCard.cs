using GHI.Premium.IO;
using Microsoft.SPOT.IO;

namespace TrackOptimizer.Exceptions
{
    public class SDCardException : System.Exception
    {
        public SDCardException() : base() { }
        public SDCardException(string message) : base(message) { }
    }
}

namespace TrackOptimizer
{
    /// <summary>
    /// Wrapper class for sd card functionality.
    /// </summary>
    public class SDCard : System.IDisposable
    {
        PersistentStorage _device;
        string _rootDirectory;
        /// <summary>
        /// Gets the root directory.
        /// </summary>
        public string RootDirectory
        {
            get { return _rootDirectory; }
            private set
            {
                this._rootDirectory = value;
            }
        }
        /// <summary>
        /// Constructor. Throws SDCardException if there is no sd card in the slot.
        /// </summary>
        public SDCard()
        {
            try
            {
                // "SD" names the card slot; any failure opening it is rethrown as SDCardException,
                // so callers see only that type and lose the inner exception.
                _device = new PersistentStorage("SD");
            }
            catch (System.Exception)
            {
                throw new Exceptions.SDCardException("SD card not detected");
            }
            // The handlers are never removed, so they keep this instance reachable for as long as
            // the static RemovableMedia events live.
            RemovableMedia.Insert += RemovableMedia_Insert;
            RemovableMedia.Eject += RemovableMedia_Eject;
        }
        void RemovableMedia_Eject(object sender, MediaEventArgs e)
        {
            // Disposes the device on eject; later calls to MountCard, UnmountCard or Dispose act
            // on the disposed device.
            _device.Dispose();
        }
        void RemovableMedia_Insert(object sender, MediaEventArgs e)
        {
            // Throwing inside the event handler reaches the event source, not the code that
            // created this wrapper.
            if (!e.Volume.IsFormatted)
            {
                throw new Exceptions.SDCardException("Storage is not formatted to FAT16/FAT32.");
            }
            // RootDirectory stays null until an Insert event arrives, even when a card was present
            // at construction.
            this.RootDirectory = e.Volume.RootDirectory;
        }
        /// <summary>
        /// Mounts SD card.
        /// </summary>
        public void MountCard()
        {
            try
            {
                _device.MountFileSystem();
            }
            catch
            {
                throw new Exceptions.SDCardException("SD card can not be mounted");
            }
        }
        /// <summary>
        /// Unmounts SD card.
        /// </summary>
        public void UnmountCard()
        {
            _device.UnmountFileSystem();
        }
        /// <summary>
        /// Closes the device and releases all resources
        /// </summary>
        public void Dispose()
        {
            _device.Dispose();
        }
    }
}
