/*
 * Describes a board to the Gadgeteer framework. The constructor builds ten numbered sockets: it
 * maps socket pins 3 to 9 to CPU pins, sets each socket's type letters, and adds any SPI, serial,
 * analog or PWM resources before registering the socket. Eight of the sockets route I2C through
 * NativeI2CWriteRead, which runs a software I2C bus on the socket's own pins. SetLCDConfiguration
 * turns a framework LCD description into a native one and reboots the board when the native call
 * reports success. Storage, rotation, programming mode and PostInit do little or nothing, and
 * bitmap conversion accepts only one pixel format.
 */
using System;
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;
using SPOT = Microsoft.SPOT.Hardware;
using Socket = Gadgeteer.Socket;
using Gadgeteer.Modules;
using GTM = Gadgeteer.Modules;
using GT = Gadgeteer;
using GHIPremium = GHI.Premium.Hardware;
using GHI.Premium.System;

namespace obverix.Gadgeteer
{
    public class G400HDR : GT.Mainboard
    {
        /// <summary>
        /// Socket signals that are not general-purpose pins get negative values here. Cast to
        /// Cpu.Pin, they cannot collide with the non-negative pin numbers used for the other socket
        /// pins.
        /// </summary>
        private enum SpecialPurposePin
        {
            /// <summary>
            /// Ethernet RX DM signal
            /// </summary>
            ETH_RX_DM = -6,

            /// <summary>
            /// Ethernet RX DP signal
            /// </summary>
            ETH_RX_DP = -7,

            /// <summary>
            /// Ethernet TX DM signal
            /// </summary>
            ETH_TX_DM = -8,

            /// <summary>
            /// Ethernet TX DP signal
            /// </summary>
            ETH_TX_DP = -9,

            /// <summary>
            /// USB host DM signal
            /// </summary>
            USBH_DM = -10,

            /// <summary>
            /// USB host DP signal
            /// </summary>
            USBH_DP = -11,

            /// <summary>
            /// USB VBUS
            /// </summary>
            USB_VBUS = -12,

            USBD_DM = -13,

            USBD_DP = -14,

            RTC_BATT = -15,

            RESET = -16,

            LED_SPEED = -17,

            LED_LINK = -18,

            TCK = -19,

            TDO = -20,

            TMS = -21,

            TRST = -22,

            TDI = -23,
        }

        #region Connections

        /// <summary>
        /// Pin number that drives the debug LED through the debugled port below.
        /// </summary>
        const Cpu.Pin DebugLedPin = (Cpu.Pin)99;

        /// <summary>
        /// Created when the mainboard object is constructed and starts low (false). SetDebugLED
        /// writes to this same port.
        /// </summary>
        OutputPort debugled = new OutputPort(DebugLedPin, false);

        #endregion

        /// <summary>
        /// Registers every socket in turn. Each block creates a numbered socket, fills
        /// CpuPins[3..9] and any extra resources, and calls RegisterSocket only after that socket
        /// is fully set up.
        /// </summary>
        public G400HDR()
        {
            // One delegate instance, created once here, is handed to each socket that supports
            // I2C. All of those sockets share the same method.
            Socket.SocketInterfaces.NativeI2CWriteReadDelegate i2cDelegate = this.NativeI2CWriteRead;

            // Wraps BitmapConverter so the framework can call it; any format other than
            // BPP16_BGR_BE throws there.
            this.NativeBitmapConverter = new BitmapConvertBPP(BitmapConverter);

            // Socket 1
            {
                Socket sockets = Socket.SocketInterfaces.CreateNumberedSocket(1);

                sockets.SupportedTypes = new char[] {
                    'R',    // Display
                    'Y'
                };

                sockets.CpuPins[3] = (Cpu.Pin)75;
                sockets.CpuPins[4] = (Cpu.Pin)76;
                sockets.CpuPins[5] = (Cpu.Pin)77;
                sockets.CpuPins[6] = (Cpu.Pin)78;
                sockets.CpuPins[7] = (Cpu.Pin)79;
                sockets.CpuPins[8] = (Cpu.Pin)91;
                sockets.CpuPins[9] = (Cpu.Pin)92;

                sockets.NativeI2CWriteRead = i2cDelegate;

                Socket.SocketInterfaces.RegisterSocket(sockets);
            }

            // Socket 2
            {
                Socket sockets = Socket.SocketInterfaces.CreateNumberedSocket(2);

                sockets.SupportedTypes = new char[] {
                    'G',
                    'Y'
                };

                sockets.CpuPins[3] = (Cpu.Pin)69;
                sockets.CpuPins[4] = (Cpu.Pin)70;
                sockets.CpuPins[5] = (Cpu.Pin)71;
                sockets.CpuPins[6] = (Cpu.Pin)72;
                sockets.CpuPins[7] = (Cpu.Pin)73;
                sockets.CpuPins[8] = (Cpu.Pin)74;
                sockets.CpuPins[9] = (Cpu.Pin)28;

                sockets.NativeI2CWriteRead = i2cDelegate;

                Socket.SocketInterfaces.RegisterSocket(sockets);
            }

            // Socket 3
            {
                Socket sockets = Socket.SocketInterfaces.CreateNumberedSocket(3);

                sockets.SupportedTypes = new char[] {
                    'B',
                    'Y'
                };

                sockets.CpuPins[3] = (Cpu.Pin)64;
                sockets.CpuPins[4] = (Cpu.Pin)65;
                sockets.CpuPins[5] = (Cpu.Pin)66;
                sockets.CpuPins[6] = (Cpu.Pin)67;
                sockets.CpuPins[7] = (Cpu.Pin)68;
                sockets.CpuPins[8] = (Cpu.Pin)93;
                sockets.CpuPins[9] = (Cpu.Pin)94;

                sockets.NativeI2CWriteRead = i2cDelegate;

                Socket.SocketInterfaces.RegisterSocket(sockets);
            }

            // Socket 4
            {
                Socket sockets = Socket.SocketInterfaces.CreateNumberedSocket(4);

                sockets.SupportedTypes = new char[] {
                    'D',
                    'I'
                };

                sockets.CpuPins[3] = (Cpu.Pin)101;
                // Socket pins 4 and 5 here carry the USB device data lines through the negative
                // special-purpose values rather than real GPIO numbers.
                sockets.CpuPins[4] = (Cpu.Pin)(SpecialPurposePin.USBD_DM);
                sockets.CpuPins[5] = (Cpu.Pin)(SpecialPurposePin.USBD_DP);
                sockets.CpuPins[6] = (Cpu.Pin)27;
                // Socket pins 8 and 9 map to CPU pins 30 and 31. Sockets 7 and 8 map their pins 8
                // and 9 to the same two CPU pins, so these three sockets share those lines.
                sockets.CpuPins[7] = (Cpu.Pin)29;
                sockets.CpuPins[8] = (Cpu.Pin)30;
                sockets.CpuPins[9] = (Cpu.Pin)31;

                sockets.NativeI2CWriteRead = i2cDelegate;

                Socket.SocketInterfaces.RegisterSocket(sockets);
            }

            // Socket 5
            {
                Socket sockets = Socket.SocketInterfaces.CreateNumberedSocket(5);

                sockets.SupportedTypes = new char[] {
                    'Z',
                };

                // Every pin on this socket is a special-purpose signal. No I2C delegate is
                // assigned below, so this socket gets no software I2C routing.
                sockets.CpuPins[3] = (Cpu.Pin)SpecialPurposePin.RESET;
                sockets.CpuPins[4] = (Cpu.Pin)SpecialPurposePin.TCK;
                sockets.CpuPins[5] = (Cpu.Pin)SpecialPurposePin.RTC_BATT;
                sockets.CpuPins[6] = (Cpu.Pin)SpecialPurposePin.TDO;
                sockets.CpuPins[7] = (Cpu.Pin)SpecialPurposePin.TRST;
                sockets.CpuPins[8] = (Cpu.Pin)SpecialPurposePin.TMS;
                sockets.CpuPins[9] = (Cpu.Pin)SpecialPurposePin.TDI;

                Socket.SocketInterfaces.RegisterSocket(sockets);
            }

            // Socket 6
            {
                Socket sockets = Socket.SocketInterfaces.CreateNumberedSocket(6);

                sockets.SupportedTypes = new char[] {
                    'S',    // SPI
                    'U',    // UART
                    'Y'
                };

                sockets.CpuPins[3] = (Cpu.Pin)95;
                sockets.CpuPins[4] = (Cpu.Pin)5;
                sockets.CpuPins[5] = (Cpu.Pin)6;
                sockets.CpuPins[6] = (Cpu.Pin)86;
                sockets.CpuPins[7] = (Cpu.Pin)22;
                sockets.CpuPins[8] = (Cpu.Pin)21;
                sockets.CpuPins[9] = (Cpu.Pin)23;
                // Along with the pin map, this socket names a hardware SPI module and a serial
                // port, matching its 'S' and 'U' type letters.
                sockets.SPIModule = SPI.SPI_module.SPI2;
                sockets.SerialPortName = "COM3";

                sockets.NativeI2CWriteRead = i2cDelegate;

                Socket.SocketInterfaces.RegisterSocket(sockets);
            }

            // Socket 7
            {
                Socket sockets = Socket.SocketInterfaces.CreateNumberedSocket(7);

                sockets.SupportedTypes = new char[] {
                    'I',
                    'U',
                    'X'
                };

                sockets.CpuPins[3] = (Cpu.Pin)26;
                sockets.CpuPins[4] = (Cpu.Pin)10;
                sockets.CpuPins[5] = (Cpu.Pin)9;
                sockets.CpuPins[6] = (Cpu.Pin)44;
                // Socket pin 7 is left unmapped with GPIO_NONE. Socket 8 does the same.
                sockets.CpuPins[7] = Cpu.Pin.GPIO_NONE;
                sockets.CpuPins[8] = (Cpu.Pin)30;
                sockets.CpuPins[9] = (Cpu.Pin)31;
                sockets.SerialPortName = "COM1";

                sockets.NativeI2CWriteRead = i2cDelegate;

                Socket.SocketInterfaces.RegisterSocket(sockets);
            }

            // Socket 8
            {
                Socket sockets = Socket.SocketInterfaces.CreateNumberedSocket(8);

                sockets.SupportedTypes = new char[] {
                    'A',
                    'I',
                    'X'
                };

                sockets.CpuPins[3] = (Cpu.Pin)46;
                sockets.CpuPins[4] = (Cpu.Pin)47;
                sockets.CpuPins[5] = (Cpu.Pin)48;
                sockets.CpuPins[6] = (Cpu.Pin)49;
                sockets.CpuPins[7] = Cpu.Pin.GPIO_NONE;
                sockets.CpuPins[8] = (Cpu.Pin)30;
                sockets.CpuPins[9] = (Cpu.Pin)31;

                // The analog scaling factors are set before the three analog channels below are
                // assigned to socket pins 3, 4 and 5.
                Socket.SocketInterfaces.SetAnalogInputFactors(sockets, 3.3, 0.0, 10);

                sockets.AnalogInput3 = Cpu.AnalogChannel.ANALOG_3;
                sockets.AnalogInput4 = Cpu.AnalogChannel.ANALOG_4;
                sockets.AnalogInput5 = Cpu.AnalogChannel.ANALOG_5;

                sockets.NativeI2CWriteRead = i2cDelegate;

                Socket.SocketInterfaces.RegisterSocket(sockets);
            }

            // Socket 9
            {
                Socket sockets = Socket.SocketInterfaces.CreateNumberedSocket(9);

                sockets.SupportedTypes = new char[] {
                    'P', // PWM
                    'U',
                    'Y'
                };

                sockets.CpuPins[3] = (Cpu.Pin)50;
                sockets.CpuPins[4] = (Cpu.Pin)7;
                sockets.CpuPins[5] = (Cpu.Pin)8;
                sockets.CpuPins[6] = (Cpu.Pin)90;
                sockets.CpuPins[7] = (Cpu.Pin)82;
                sockets.CpuPins[8] = (Cpu.Pin)85;
                sockets.CpuPins[9] = (Cpu.Pin)84;

                // Ties socket pins 7, 8 and 9 to PWM channels. The channel numbers do not run in
                // pin order: pin 7 uses PWM_0, pin 8 uses PWM_3 and pin 9 uses PWM_2.
                sockets.PWM7 = Cpu.PWMChannel.PWM_0;
                sockets.PWM8 = Cpu.PWMChannel.PWM_3;
                sockets.PWM9 = Cpu.PWMChannel.PWM_2;
                sockets.SerialPortName = "COM4";

                sockets.NativeI2CWriteRead = i2cDelegate;

                Socket.SocketInterfaces.RegisterSocket(sockets);
            }

            // Socket 10
            {
                Socket sockets = Socket.SocketInterfaces.CreateNumberedSocket(10);

                sockets.SupportedTypes = new char[] {
                    'F',
                };

                // Pins are mapped, but the socket has neither an I2C delegate nor extra resources.
                sockets.CpuPins[3] = (Cpu.Pin)40;
                sockets.CpuPins[4] = (Cpu.Pin)15;
    			sockets.CpuPins[5] = (Cpu.Pin)18;
    			sockets.CpuPins[6] = (Cpu.Pin)16;
    			sockets.CpuPins[7] = (Cpu.Pin)19;
    			sockets.CpuPins[8] = (Cpu.Pin)20;
    			sockets.CpuPins[9] = (Cpu.Pin)17;

                Socket.SocketInterfaces.RegisterSocket(sockets);
            }
        }

        /// <summary>
        /// Called by the framework for I2C transfers on a socket. It looks up the CPU pins behind
        /// the given socket pins, so sda and scl must be pins whose CpuPins entries were set in the
        /// constructor. The result and the two byte counts come straight from the library call.
        /// </summary>
        private bool NativeI2CWriteRead(Socket socket, Socket.Pin sda, Socket.Pin scl, byte address, byte[] write, int writeOffset, int writeLen, byte[] read, int readOffset, int readLen, out int numWritten, out int numRead)
        {
            // Note the argument order: the SCL pin is passed before the SDA pin, and the rate
            // argument is fixed at 100 for every socket.
            return GHIPremium.SoftwareI2CBus.DirectI2CWriteRead(socket.CpuPins[(int)scl], socket.CpuPins[(int)sda], 100, address, write, writeOffset, writeLen, read, readOffset, readLen, out numWritten, out numRead);
        }

        #region Storage Device

        /// <summary>
        /// A static array that is shared by every call. A caller who changes an element changes
        /// what later calls of GetStorageDeviceVolumeNames return.
        /// </summary>
        private static string[] sdVolumes = new string[] { "SD" };

        public override string[] GetStorageDeviceVolumeNames()
        {
            return sdVolumes;
        }

        /// <summary>
        /// Mounts nothing. It only reports true when the name is exactly "SD" (a case-sensitive
        /// string comparison) and false for any other name, including null.
        /// </summary>
        public override bool MountStorageDevice(string volumeName)
        {
            return (volumeName == "SD");
        }

        /// <summary>
        /// Mirrors MountStorageDevice: it does no work and returns true only for the exact name
        /// "SD".
        /// </summary>
        public override bool UnmountStorageDevice(string volumeName)
        {
            return (volumeName == "SD");
        }

        #endregion

        /// <summary>
        /// Does nothing. Any requested programming interface is ignored.
        /// </summary>
        public override void SetProgrammingMode(ProgrammingInterface programmingInterface)
        {
            return;
        }

        public override void SetLCDConfiguration(LCDConfiguration lcdConfig)
        {
            // With the controller disabled, only the width and height are carried over onto the
            // library's headless configuration, and the pixel clock is set to 0.
            if(lcdConfig.LCDControllerEnabled == false)
            {
                GHIPremium.Configuration.LCD.Configurations headlessconfig = GHIPremium.Configuration.LCD.HeadlessConfig;

                headlessconfig.Width = lcdConfig.Width;
                headlessconfig.Height = lcdConfig.Height;
                headlessconfig.PixelClockRateKHz = 0;

                // A reboot happens only when Set returns true. When it returns false, the method
                // returns without printing anything or rebooting.
                if (GHIPremium.Configuration.LCD.Set(headlessconfig))
                {
                    Debug.Print("Updating display configuration. THE MAINBOARD WILL NOW REBOOT.");
                    Debug.Print("To continue debugging, you will need to restart debugging manually (Ctrl-Shift-F5)");
                    PowerState.RebootDevice(false);
                }
            }
            else
            {
                // Starts from a new native configuration and copies the timing fields across one
                // by one. Native fields not listed here keep their default values.
                GHIPremium.Configuration.LCD.Configurations LCDConfig = new GHIPremium.Configuration.LCD.Configurations();
                LCDConfig.Height = lcdConfig.Height;
                LCDConfig.HorizontalBackPorch = lcdConfig.HorizontalBackPorch;
                LCDConfig.HorizontalFrontPorch = lcdConfig.HorizontalFrontPorch;
                LCDConfig.HorizontalSyncPolarity = lcdConfig.HorizontalSyncPolarity;
                LCDConfig.HorizontalSyncPulseWidth = lcdConfig.HorizontalSyncPulseWidth;
                LCDConfig.OutputEnableIsFixed = lcdConfig.OutputEnableIsFixed;
                LCDConfig.OutputEnablePolarity = lcdConfig.OutputEnablePolarity;
                // Converts the divider into a clock rate with 80000 as the numerator. For example,
                // a divider of 8 gives 80000 / 8 = 10000.
                LCDConfig.PixelClockRateKHz = (uint)(80000 / lcdConfig.PixelClockDivider);
                LCDConfig.PixelPolarity = lcdConfig.PixelPolarity;
                LCDConfig.VerticalBackPorch = lcdConfig.VerticalBackPorch;
                LCDConfig.VerticalFrontPorch = lcdConfig.VerticalFrontPorch;
                LCDConfig.VerticalSyncPolarity = lcdConfig.VerticalSyncPolarity;
                LCDConfig.VerticalSyncPulseWidth = lcdConfig.VerticalSyncPulseWidth;
                LCDConfig.Width = lcdConfig.Width;

                // As in the headless branch, success makes the board print two notices and reboot,
                // so no code after this call runs in that case.
                if (GHIPremium.Configuration.LCD.Set(LCDConfig))
                {
                    Debug.Print("Updating display configuration. THE MAINBOARD WILL NOW REBOOT.");
                    Debug.Print("To continue debugging, you will need to restart debugging manually (Ctrl-Shift-F5)");
                    PowerState.RebootDevice(false);
                }
            }
        }

        /// <summary>
        /// No rotation is applied. Returning false tells the caller the request was not carried
        /// out.
        /// </summary>
        public override bool SetLCDRotation(GTM.Module.DisplayModule.LCDRotation rotation)
        {
            return false;
        }

        public override void SetDebugLED(bool on)
        {
            // Drives the port high for true and low for false, with no other state kept.
            debugled.Write(on);
        }

        /// <summary>
        /// Nothing is done after initialization.
        /// </summary>
        public override void PostInit()
        {
            return;
        }

        public override string MainboardName { get { return "GHI Electronics G400HDR"; } }
        public override string MainboardVersion { get { return "1.2"; } }

        /// <summary>
        /// Guards the one format the utility call is given. Any other bpp value throws
        /// ArgumentOutOfRangeException before any bytes are converted.
        /// </summary>
        private void BitmapConverter(byte[] bitmapBytes, byte[] pixelBytes, BPP bpp)
        {
            if (bpp != BPP.BPP16_BGR_BE)
            {
                throw new ArgumentOutOfRangeException("bpp", "Only BP16_BGR_BE supported");
            }

            // Converts bitmapBytes into pixelBytes using the matching utility format.
            Util.BitmapConvertBPP(bitmapBytes, pixelBytes, Util.BPP_Type.BPP16_BGR_BE);
        }
    }
}
