// Stand-in for the .NET Micro Framework's Microsoft.SPOT.Hardware: the board's pins, ports and power.
// Output pins print their level; a button is pressed through Gadgeteer.Program's input.
using System;
using System.Collections.Generic;

namespace Microsoft.SPOT.Hardware
{
    public static class Cpu
    {
        public enum Pin
        {
            GPIO_NONE = -1,
        }

        public enum AnalogChannel
        {
            ANALOG_3 = 3,
            ANALOG_4 = 4,
            ANALOG_5 = 5,
        }

        public enum PWMChannel
        {
            PWM_0 = 0,
            PWM_2 = 2,
            PWM_3 = 3,
        }
    }

    public static class SPI
    {
        public enum SPI_module
        {
            SPI2 = 1,
        }
    }

    public static class Port
    {
        public enum ResistorMode
        {
            PullUp = 2,
        }

        public enum InterruptMode
        {
            InterruptEdgeHigh = 1,
        }
    }

    public delegate void NativeEventHandler(uint data1, uint data2, DateTime time);

    public class OutputPort
    {
        readonly Cpu.Pin _pin;

        public OutputPort(Cpu.Pin portId, bool initialState)
        {
            _pin = portId;
        }

        public void Write(bool state)
        {
            Console.WriteLine("Pin " + (int)_pin + ": " + (state ? "high" : "low"));
        }
    }

    /// <summary>
    /// An input pin with a button on it; pressing the button raises OnInterrupt. As on the board,
    /// the pin holds its port weakly: once the program keeps no reference, the port is collected.
    /// </summary>
    public class InterruptPort
    {
        static readonly List<WeakReference<InterruptPort>> ports = new List<WeakReference<InterruptPort>>();
        readonly Cpu.Pin _pin;

        public InterruptPort(Cpu.Pin portId, bool glitchFilter, Port.ResistorMode resistor, Port.InterruptMode interrupt)
        {
            _pin = portId;
            lock (ports)
            {
                ports.Add(new WeakReference<InterruptPort>(this));
            }
        }

        public event NativeEventHandler OnInterrupt;

        /// <summary>Presses the button on the pin: every port made on it raises OnInterrupt.</summary>
        internal static bool Press(Cpu.Pin pin)
        {
            List<InterruptPort> onPin = new List<InterruptPort>();
            lock (ports)
            {
                foreach (WeakReference<InterruptPort> reference in ports)
                {
                    InterruptPort port;
                    if (reference.TryGetTarget(out port) && port._pin == pin)
                    {
                        onPin.Add(port);
                    }
                }
            }
            foreach (InterruptPort port in onPin)
            {
                NativeEventHandler handler = port.OnInterrupt;
                if (handler != null)
                {
                    handler((uint)pin, 1, DateTime.Now);
                }
            }
            return onPin.Count > 0;
        }
    }

    public static class PowerState
    {
        /// <summary>The board reboots: the process ends and the user starts it again.</summary>
        public static void RebootDevice(bool soft)
        {
            Console.WriteLine("The board reboots.");
            Environment.Exit(0);
        }
    }
}
