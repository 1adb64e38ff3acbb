// Stand-in for the .NET Gadgeteer core (Mainboard, Socket, Module, Program) and GHI's T43 display and
// USB client modules, written from this project's callers. Program.Run is the stand-in board's input:
// a line of standard input presses a button or taps the screen.
using System;
using System.Collections.Generic;
using GHI.Glide;
using GHI.Glide.Display;
using GHI.Glide.UI;
using Microsoft.SPOT.Hardware;

namespace Gadgeteer
{
    public abstract class Mainboard
    {
        public enum BPP
        {
            BPP16_RGB_LE,
            BPP16_BGR_BE,
        }

        public enum ProgrammingInterface
        {
        }

        public delegate void BitmapConvertBPP(byte[] bitmapBytes, byte[] pixelBytes, BPP bpp);

        public class LCDConfiguration
        {
            public bool LCDControllerEnabled;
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
            public uint PixelClockDivider;
        }

        public BitmapConvertBPP NativeBitmapConverter { get; protected set; }

        public abstract string MainboardName { get; }

        public abstract string MainboardVersion { get; }

        public abstract string[] GetStorageDeviceVolumeNames();

        public abstract bool MountStorageDevice(string volumeName);

        public abstract bool UnmountStorageDevice(string volumeName);

        public abstract void SetProgrammingMode(ProgrammingInterface programmingInterface);

        public abstract void SetLCDConfiguration(LCDConfiguration lcdConfig);

        public abstract bool SetLCDRotation(Modules.Module.DisplayModule.LCDRotation rotation);

        public abstract void SetDebugLED(bool on);

        public abstract void PostInit();
    }

    public class Socket
    {
        public const int Unused = int.MinValue;

        public enum Pin
        {
            None, One, Two, Three, Four, Five, Six, Seven, Eight, Nine, Ten
        }

        Socket(int number)
        {
            Number = number;
            CpuPins = new Cpu.Pin[11];
            for (int i = 0; i < CpuPins.Length; i++)
            {
                CpuPins[i] = Cpu.Pin.GPIO_NONE;
            }
        }

        public int Number { get; private set; }
        public Cpu.Pin[] CpuPins { get; private set; }
        public char[] SupportedTypes { get; set; }
        public SPI.SPI_module SPIModule { get; set; }
        public string SerialPortName { get; set; }
        public Cpu.AnalogChannel AnalogInput3 { get; set; }
        public Cpu.AnalogChannel AnalogInput4 { get; set; }
        public Cpu.AnalogChannel AnalogInput5 { get; set; }
        public Cpu.PWMChannel PWM7 { get; set; }
        public Cpu.PWMChannel PWM8 { get; set; }
        public Cpu.PWMChannel PWM9 { get; set; }
        public SocketInterfaces.NativeI2CWriteReadDelegate NativeI2CWriteRead { get; set; }
        internal double AnalogInputScale;
        internal double AnalogInputOffset;
        internal int AnalogInputPrecisionInBits;

        /// <summary>The registered socket with this number; null or a throw when there is none.</summary>
        public static Socket GetSocket(int socketNumber, bool throwIfNotFound, Modules.Module module, string socketLabel)
        {
            Socket socket;
            lock (SocketInterfaces.sockets)
            {
                SocketInterfaces.sockets.TryGetValue(socketNumber, out socket);
            }
            if (socket == null && throwIfNotFound)
            {
                throw new InvalidOperationException((module == null ? "A module" : module.GetType().Name) + " cannot use socket " + socketNumber + (socketLabel == null ? "" : " (" + socketLabel + ")") + ": no such socket");
            }
            return socket;
        }

        /// <summary>The registry of the board's sockets.</summary>
        public static class SocketInterfaces
        {
            internal static readonly Dictionary<int, Socket> sockets = new Dictionary<int, Socket>();

            public delegate bool NativeI2CWriteReadDelegate(Socket socket, Pin sda, Pin scl, byte address, byte[] write, int writeOffset, int writeLen, byte[] read, int readOffset, int readLen, out int numWritten, out int numRead);

            public static Socket CreateNumberedSocket(int socketNumber)
            {
                return new Socket(socketNumber);
            }

            public static void SetAnalogInputFactors(Socket socket, double scale, double offset, int precisionInBits)
            {
                socket.AnalogInputScale = scale;
                socket.AnalogInputOffset = offset;
                socket.AnalogInputPrecisionInBits = precisionInBits;
            }

            /// <summary>Registers the socket; a number registered again replaces the earlier socket.</summary>
            public static void RegisterSocket(Socket socket)
            {
                lock (sockets)
                {
                    sockets[socket.Number] = socket;
                }
            }
        }
    }

    public class Program
    {
        protected static Mainboard Mainboard { get; set; }

        /// <summary>
        /// Reads standard input line by line as the board's input; at its end the board is
        /// switched off and the process ends.
        /// </summary>
        public void Run()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Input(line);
            }
            Console.WriteLine("The board is switched off.");
            Environment.Exit(0);
        }

        /// <summary>
        /// One line of input: a number N presses the button on CPU pin N; a name taps that child
        /// of the window on screen; NAME ROW taps that row of the DataGrid NAME.
        /// </summary>
        public static void Input(string line)
        {
            string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int number;
            if (words.Length == 0)
            {
                return;
            }
            if (words.Length == 1 && int.TryParse(words[0], out number))
            {
                if (!InterruptPort.Press((Cpu.Pin)number))
                {
                    Console.WriteLine("No button on pin " + number + ".");
                }
                return;
            }
            Window window = Glide.MainWindow;
            DisplayObject child = window == null ? null : window.GetChildByName(words[0]);
            if (words.Length == 2 && child is DataGrid && int.TryParse(words[1], out number))
            {
                ((DataGrid)child).Tap(number);
            }
            else if (words.Length == 1 && child is Button)
            {
                ((Button)child).Tap();
            }
            else
            {
                Console.WriteLine("Nothing to tap: " + line.Trim());
            }
        }
    }
}

namespace Gadgeteer.Modules
{
    public abstract class Module
    {
        /// <summary>
        /// The registered socket with this number, which must support the type; throws as a
        /// module does otherwise.
        /// </summary>
        protected Socket RequireSocket(int socketNumber, char type)
        {
            Socket socket = Socket.GetSocket(socketNumber, true, this, null);
            if (Array.IndexOf(socket.SupportedTypes ?? new char[0], type) < 0)
            {
                throw new InvalidOperationException(GetType().Name + " cannot use socket " + socketNumber + ": it does not support type " + type);
            }
            return socket;
        }

        public abstract class DisplayModule : Module
        {
            public enum LCDRotation
            {
                Normal = 1,
            }
        }
    }
}

namespace Gadgeteer.Modules.GHIElectronics
{
    /// <summary>Stand-in for the T43 display module on sockets R, G and B, and T for touch.</summary>
    public class Display_T43 : Module.DisplayModule
    {
        public Display_T43(int rSocketNumber, int gSocketNumber, int bSocketNumber, int tSocketNumber)
        {
            RequireSocket(rSocketNumber, 'R');
            RequireSocket(gSocketNumber, 'G');
            RequireSocket(bSocketNumber, 'B');
            if (tSocketNumber != Socket.Unused)
            {
                RequireSocket(tSocketNumber, 'T');
            }
        }
    }

    /// <summary>Stand-in for the USB client module on a D socket.</summary>
    public class UsbClientDP : Module
    {
        public UsbClientDP(int socketNumber)
        {
            RequireSocket(socketNumber, 'D');
        }
    }
}
