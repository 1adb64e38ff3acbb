// Stand-in for GHI's Premium libraries (GHI.Premium.IO, GHI.Premium.Hardware, GHI.Premium.System),
// written from this project's callers. The SD card is a folder of this machine; no I2C device is
// wired; the LCD configuration is kept in memory.
using System;
using System.IO;
using Microsoft.SPOT.Hardware;
using Microsoft.SPOT.IO;

namespace GHI.Premium.IO
{
    /// <summary>
    /// The card in the slot: the folder named by the environment variable SDCARD (default: SD in
    /// the current folder). No such folder means no card.
    /// </summary>
    public class PersistentStorage : IDisposable
    {
        readonly VolumeInfo _volume;
        bool _released;

        public PersistentStorage(string deviceId)
        {
            string folder = Environment.GetEnvironmentVariable("SDCARD");
            if (string.IsNullOrEmpty(folder))
            {
                folder = "SD";
            }
            if (!Directory.Exists(folder))
            {
                throw new IOException("No card in " + deviceId + ": folder " + Path.GetFullPath(folder) + " not found");
            }
            _volume = new VolumeInfo(Path.GetFullPath(folder), true);
        }

        public void MountFileSystem()
        {
            if (_released)
            {
                throw new ObjectDisposedException("PersistentStorage");
            }
            RemovableMedia.OnInsert(_volume);
        }

        public void UnmountFileSystem()
        {
            RemovableMedia.OnEject(_volume);
        }

        public void Dispose()
        {
            _released = true;
        }
    }
}

namespace GHI.Premium.Hardware
{
    public static class SoftwareI2CBus
    {
        /// <summary>
        /// No device is wired to the stand-in's pins: the transfer is printed and answers false
        /// with nothing written or read.
        /// </summary>
        public static bool DirectI2CWriteRead(Cpu.Pin scl, Cpu.Pin sda, int clockRateKHz, byte address, byte[] writeBuffer, int writeOffset, int writeLength, byte[] readBuffer, int readOffset, int readLength, out int numWritten, out int numRead)
        {
            Console.WriteLine("I2C scl pin " + (int)scl + ", sda pin " + (int)sda + ", " + clockRateKHz + " kHz, address " + address + ": no device answers");
            numWritten = 0;
            numRead = 0;
            return false;
        }
    }

    public static class Configuration
    {
        public static class LCD
        {
            public struct Configurations
            {
                public uint Width;
                public uint Height;
                public bool OutputEnableIsFixed;
                public bool OutputEnablePolarity;
                public bool HorizontalSyncPolarity;
                public bool VerticalSyncPolarity;
                public bool PixelPolarity;
                public uint HorizontalSyncPulseWidth;
                public uint HorizontalBackPorch;
                public uint HorizontalFrontPorch;
                public uint VerticalSyncPulseWidth;
                public uint VerticalBackPorch;
                public uint VerticalFrontPorch;
                public uint PixelClockRateKHz;
            }

            static Configurations? stored;

            public static Configurations HeadlessConfig
            {
                get { return new Configurations(); }
            }

            /// <summary>Stores the configuration; true when it differs from the stored one.</summary>
            public static bool Set(Configurations config)
            {
                bool changed = !stored.HasValue || !stored.Value.Equals(config);
                stored = config;
                return changed;
            }
        }
    }
}

namespace GHI.Premium.System
{
    public static class Util
    {
        public enum BPP_Type
        {
            BPP16_BGR_BE,
        }

        /// <summary>
        /// Each 4-byte pixel (R, G, B, alpha) becomes 2 bytes of 5-6-5 with blue in the high
        /// bits, high byte first.
        /// </summary>
        public static void BitmapConvertBPP(byte[] bitmap, byte[] output, BPP_Type bpp)
        {
            for (int i = 0; i < bitmap.Length / 4; i++)
            {
                int pixel = ((bitmap[4 * i + 2] >> 3) << 11) | ((bitmap[4 * i + 1] >> 2) << 5) | (bitmap[4 * i] >> 3);
                output[2 * i] = (byte)(pixel >> 8);
                output[2 * i + 1] = (byte)pixel;
            }
        }
    }
}
