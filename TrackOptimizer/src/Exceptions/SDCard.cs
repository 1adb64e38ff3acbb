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
            // Dispose removes the handlers, so a disposed wrapper no longer handles the events.
            RemovableMedia.Insert += RemovableMedia_Insert;
            RemovableMedia.Eject += RemovableMedia_Eject;
        }
        void RemovableMedia_Eject(object sender, MediaEventArgs e)
        {
            // Releases the device on eject; MountCard opens it again once the card is back, and
            // UnmountCard fails, which tells its caller that the card was ejected.
            if (_device != null)
                _device.Dispose();
            _device = null;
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
                if (_device == null)
                    _device = new PersistentStorage("SD");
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
            RemovableMedia.Insert -= RemovableMedia_Insert;
            RemovableMedia.Eject -= RemovableMedia_Eject;
            if (_device != null)
                _device.Dispose();
        }
    }
}
