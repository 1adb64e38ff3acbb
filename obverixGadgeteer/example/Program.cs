// Does the .NET Gadgeteer host's part for the G400HDR mainboard, on the stand-ins in stubs/, and
// prints what comes back.
using System;
using Gadgeteer;
using Gadgeteer.Modules;
using obverix.Gadgeteer;

namespace G400HDRExample
{
    /// <summary>
    /// Reads what a G400HDR mainboard reports and prints it: its name and version, each socket's
    /// types and CPU pins, the SPI, serial, analog and PWM channels of sockets 6, 8 and 9, then an
    /// I2C transfer, storage mounting, the debug LED, bitmap conversion, LCD rotation and LCD
    /// configuration. Main runs all of it once, in that order. Only the second bitmap conversion is
    /// guarded, so any other exception ends the run.
    /// </summary>
    class Program
    {
        static void Main()
        {
            G400HDR board = new G400HDR();
            Console.WriteLine(board.MainboardName + ", version " + board.MainboardVersion);

            for (int number = 1; number <= 10; number++)
            {
                // With throwIfNotFound true, the stubs' GetSocket throws InvalidOperationException
                // for a number the board never registered, so this loop needs all ten sockets to
                // be registered.
                Socket socket = Socket.GetSocket(number, true, null, null);
                Console.Write("Socket " + number + ": types " + new string(socket.SupportedTypes) + ", CPU pins");
                // CpuPins is indexed by Socket.Pin, from One to Ten, and pins 3 to 9 are printed.
                // A pin the board left unassigned shows as -1, which is GPIO_NONE.
                for (int pin = 3; pin <= 9; pin++)
                {
                    Console.Write(" " + (int)socket.CpuPins[pin]);
                }
                Console.WriteLine();
            }
            Socket six = Socket.GetSocket(6, true, null, null);
            Socket eight = Socket.GetSocket(8, true, null, null);
            Socket nine = Socket.GetSocket(9, true, null, null);
            Console.WriteLine("Socket 6: " + six.SPIModule + ", " + six.SerialPortName);
            Console.WriteLine("Socket 8: " + eight.AnalogInput3 + ", " + eight.AnalogInput4 + ", " + eight.AnalogInput5);
            Console.WriteLine("Socket 9: " + nine.PWM7 + ", " + nine.PWM8 + ", " + nine.PWM9);

            int written, read;
            // The delegate takes sda before scl, so pin 8 is passed as sda and pin 9 as scl. One
            // byte is written from offset 0, and up to two bytes are read into a new buffer.
            bool answered = six.NativeI2CWriteRead(six, Socket.Pin.Eight, Socket.Pin.Nine, 0x50, new byte[] { 0x00 }, 0, 1, new byte[2], 0, 2, out written, out read);
            Console.WriteLine("I2C on socket 6: " + answered + ", " + written + " written, " + read + " read");
            Console.WriteLine("I2C on socket 5: " + (Socket.GetSocket(5, true, null, null).NativeI2CWriteRead == null ? "none" : "set"));

            Console.WriteLine("Storage volumes: " + string.Join(", ", board.GetStorageDeviceVolumeNames()));
            foreach (string volume in new string[] { "SD", "sd" })
            {
                Console.WriteLine("Mount " + volume + ": " + board.MountStorageDevice(volume) + ", unmount " + volume + ": " + board.UnmountStorageDevice(volume));
            }

            board.SetDebugLED(true);
            board.SetDebugLED(false);

            // The eight bytes are two 4-byte pixels. Each 16-bit format needs 2 bytes per pixel,
            // so the output needs 4 bytes.
            byte[] bitmap = { 255, 0, 0, 255, 0, 0, 255, 255 };
            byte[] pixels = new byte[4];
            board.NativeBitmapConverter(bitmap, pixels, Mainboard.BPP.BPP16_BGR_BE);
            Console.WriteLine("Red and blue pixels in BPP16_BGR_BE: " + BitConverter.ToString(pixels));
            try
            {
                board.NativeBitmapConverter(bitmap, pixels, Mainboard.BPP.BPP16_RGB_LE);
            }
            catch (ArgumentOutOfRangeException e)
            {
                Console.WriteLine("BPP16_RGB_LE: " + e.Message);
            }

            Console.WriteLine("SetLCDRotation: " + board.SetLCDRotation(Module.DisplayModule.LCDRotation.Normal));

            Mainboard.LCDConfiguration t43 = new Mainboard.LCDConfiguration();
            t43.LCDControllerEnabled = true;
            t43.Width = 480;
            t43.Height = 272;
            t43.OutputEnableIsFixed = false;
            t43.OutputEnablePolarity = true;
            t43.HorizontalSyncPolarity = false;
            t43.VerticalSyncPolarity = false;
            t43.PixelPolarity = false;
            t43.HorizontalSyncPulseWidth = 41;
            t43.HorizontalBackPorch = 2;
            t43.HorizontalFrontPorch = 2;
            t43.VerticalSyncPulseWidth = 10;
            t43.VerticalBackPorch = 2;
            t43.VerticalFrontPorch = 2;
            t43.PixelClockDivider = 8;
            // SetLCDConfiguration returns nothing, so the next line is printed whatever the call
            // did.
            board.SetLCDConfiguration(t43);
            Console.WriteLine("The T43 configuration was stored already.");
        }
    }
}
