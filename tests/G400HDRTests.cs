/*
 * Checks the G400HDR mainboard through the calls the Gadgeteer host makes. Its constructor
 * registers the sockets that Socket.GetSocket then returns, with their types, CPU pins, SPI
 * module, serial port, analog and PWM channels, and a socket taken by one module is refused to
 * another. Further tests cover the software I2C delegate, the single SD volume, the debug LED,
 * bitmap conversion and LCD settings, reading printed output where the board writes to the
 * console.
 */
using System;
using Gadgeteer;
using Gadgeteer.Modules;
using Gadgeteer.Modules.GHIElectronics;
using Microsoft.SPOT.Hardware;
using obverix.Gadgeteer;
using Xunit;

namespace Tests
{
    /// <summary>G400HDR, called as the Gadgeteer host calls it.</summary>
    public class G400HDRTests
    {
        [Fact]
        public void SocketsCarryTheBoardsPinsTypesAndChannels()
        {
            new G400HDR();
            Socket one = Socket.GetSocket(1, true, null, null);
            Assert.Equal(new[] { 'R', 'Y' }, one.SupportedTypes);
            // The range 3..10 selects socket pins 3 to 9.
            Assert.Equal(new Cpu.Pin[] { (Cpu.Pin)75, (Cpu.Pin)76, (Cpu.Pin)77, (Cpu.Pin)78, (Cpu.Pin)79, (Cpu.Pin)91, (Cpu.Pin)92 }, one.CpuPins[3..10]);
            Assert.Equal((Cpu.Pin)(-13), Socket.GetSocket(4, true, null, null).CpuPins[4]);
            Socket six = Socket.GetSocket(6, true, null, null);
            Assert.Equal(SPI.SPI_module.SPI2, six.SPIModule);
            Assert.Equal("COM3", six.SerialPortName);
            Assert.Equal(Cpu.Pin.GPIO_NONE, Socket.GetSocket(7, true, null, null).CpuPins[7]);
            Socket eight = Socket.GetSocket(8, true, null, null);
            Assert.Equal(new[] { Cpu.AnalogChannel.ANALOG_3, Cpu.AnalogChannel.ANALOG_4, Cpu.AnalogChannel.ANALOG_5 }, new[] { eight.AnalogInput3, eight.AnalogInput4, eight.AnalogInput5 });
            Socket nine = Socket.GetSocket(9, true, null, null);
            Assert.Equal(new[] { Cpu.PWMChannel.PWM_0, Cpu.PWMChannel.PWM_3, Cpu.PWMChannel.PWM_2 }, new[] { nine.PWM7, nine.PWM8, nine.PWM9 });
            Assert.Equal("COM4", nine.SerialPortName);

            // The second display asks again for sockets 2 and 3, held by the first display, and 4,
            // held by the USB client, so it is refused.
            new Display_T43(1, 2, 3, Socket.Unused);
            new UsbClientDP(4);
            Assert.Throws<InvalidOperationException>(() => new Display_T43(4, 2, 3, Socket.Unused));
        }

        [Fact]
        public void I2CRunsInSoftwareOnTheSocketsPins()
        {
            new G400HDR();
            Socket six = Socket.GetSocket(6, true, null, null);
            // Written and read start at -1 so the zeros below show the call set them; the address
            // 0x50 prints as decimal 80.
            int written = -1, read = -1;
            bool answered = true;
            string printed = Output.Printed(() => answered = six.NativeI2CWriteRead(six, Socket.Pin.Eight, Socket.Pin.Nine, 0x50, new byte[] { 0 }, 0, 1, new byte[2], 0, 2, out written, out read));
            Assert.Contains("scl pin 23, sda pin 21, 100 kHz, address 80", printed);
            Assert.False(answered);
            Assert.Equal(0, written);
            Assert.Equal(0, read);
            // Socket 5 has no software I2C delegate.
            Assert.Null(Socket.GetSocket(5, true, null, null).NativeI2CWriteRead);
        }

        [Fact]
        public void StorageIsTheOneVolumeSD()
        {
            G400HDR board = new G400HDR();
            Assert.Equal(new[] { "SD" }, board.GetStorageDeviceVolumeNames());
            Assert.True(board.MountStorageDevice("SD"));
            Assert.True(board.UnmountStorageDevice("SD"));
            // The one volume name is matched case-sensitively, so "sd" neither mounts nor
            // unmounts.
            Assert.False(board.MountStorageDevice("sd"));
            Assert.False(board.UnmountStorageDevice("sd"));
        }

        [Fact]
        public void DebugLedDrivesPin99()
        {
            G400HDR board = new G400HDR();
            Assert.Equal("Pin 99: high\nPin 99: low\n", Output.Printed(() => { board.SetDebugLED(true); board.SetDebugLED(false); }));
        }

        [Fact]
        public void BitmapsConvertTo16BitBgrBigEndianOnly()
        {
            G400HDR board = new G400HDR();
            byte[] pixels = new byte[4];
            // Two four-byte source pixels become two 16-bit words, high byte first, with the first
            // byte's top five bits low, the second's top six in the middle and the third's top
            // five high. So 255,0,0 gives 0x001F, and 0x84,0x82,0x88 gives 16 | 32 << 5 | 17 << 11
            // = 0x8C10.
            board.NativeBitmapConverter(new byte[] { 255, 0, 0, 255, 0x84, 0x82, 0x88, 255 }, pixels, Mainboard.BPP.BPP16_BGR_BE);
            Assert.Equal(new byte[] { 0x00, 0x1F, 0x8C, 0x10 }, pixels);
            // A different format, here RGB little-endian, is rejected.
            Assert.Throws<ArgumentOutOfRangeException>(() => board.NativeBitmapConverter(new byte[4], new byte[2], Mainboard.BPP.BPP16_RGB_LE));
        }

        [Fact]
        public void LcdRefusesAZeroClockDividerAndRotation()
        {
            G400HDR board = new G400HDR();
            // The fields not set here keep their defaults, and the test expects applying them to
            // end in a division by zero; a rotation request is refused.
            Mainboard.LCDConfiguration config = new Mainboard.LCDConfiguration();
            config.LCDControllerEnabled = true;
            config.Width = 480;
            config.Height = 272;
            Assert.Throws<DivideByZeroException>(() => board.SetLCDConfiguration(config));
            Assert.False(board.SetLCDRotation(Module.DisplayModule.LCDRotation.Normal));
        }
    }
}
