using System;
using Microsoft.SPOT;
using Microsoft.SPOT.Presentation;
using Gadgeteer.Modules.GHIElectronics;
using System.Threading;
using System.IO;
using Gadgeteer;

namespace TrackOptimizer
{
    public class Program : Gadgeteer.Program
    {
        private Gadgeteer.Modules.GHIElectronics.Display_T43 display_T43;
        private Gadgeteer.Modules.GHIElectronics.UsbClientDP usbClientDP;
        private TrackOptimizer.GUI.DisplayGUI gui;
        private SDCard sd;

        protected static obverix.Gadgeteer.G400HDR Mainboard
        {
            get { return (obverix.Gadgeteer.G400HDR)Gadgeteer.Program.Mainboard; }
            set { Gadgeteer.Program.Mainboard = value; }
        }

        public static void Main()
        {
            // Important to initialize the Mainboard first
            Mainboard = new obverix.Gadgeteer.G400HDR();

            Program program = new Program();

            program.InitializeModules();
            program.ProgramStarted();
            
            program.Run();
        }

        //Called by generated Main() above (with initialization)
        private void InitializeModules()
        {
            display_T43 = new Gadgeteer.Modules.GHIElectronics.Display_T43(1, 2, 3, Gadgeteer.Socket.Unused);
            usbClientDP = new Gadgeteer.Modules.GHIElectronics.UsbClientDP(4);
        }

        private void ProgramStarted()
        {
            Debug.Print("---------------");
            Debug.Print("Program Started");
            Debug.Print("---------------");

            // Wakeup main thread for GUI usage
            Thread tStart = new Thread(Start);
            // Start runs on its own thread because it blocks on mode polling and card retries,
            // while Run below must keep the dispatcher free for the GUI.
            tStart.Start();
        }

        /// <summary>
        /// Main function in the application, which starts the
        /// GUI and runs the main flow-logic for the system
        /// </summary>
        /// <returns>No return statement as function is not constructed that way at all</returns>
        private void Start()
        {
            // Load the gui and display main menu-window
            gui = new TrackOptimizer.GUI.DisplayGUI();
            gui.MenuWindow();

            // Load up the SD card while mode has not been setted
            LoadSDCard();
            // Spin until the menu sets Mode; any negative value means no choice yet. The card is
            // already mounted here, so the chosen mode can rely on it.
            while (gui.Mode < 0)
            {
                Thread.Sleep(100);
            }

            // Start process log file -function
            try
            {
                // Only mode 2 does any work. Every other mode skips processing and still unmounts
                // the card below.
                if (gui.Mode == (int)GUI.Mode_t.INIT_ANALYSIS)
                {
                    // Start processing and sorting log files
                    ProcessLogFile();
                }
            }
            catch (IOException io)
            {
                gui.OkDialog("I/O error", "Error '" + io.Message + "' occured. Most likely SD card has been ejected or directory does not exist. Notice that some files might be corrupted.");
            }
            catch (Exception e)
            {
                gui.OkDialog("Critical error", "Critical unexpected error '" + e.Message + "' occured during run.");
            }

            // Application flow tries to terminate from here. Need to unmount card
            // and close any busy streams
            UnloadSDCard();

            // Code that ends program
            Debug.Print("---------------");
            Debug.Print("Program Ended");
            Debug.Print("---------------");
            // Start never returns, so the thread stays alive after the card is unmounted and the
            // last dialog is shown.
            Thread.Sleep(Timeout.Infinite);
            // Infinite sleep stops com-analyzer from crashing etc.
        }

        /// <summary>
        /// Tries to load SD card and wait until directory is willing to cooperate,
        /// setups gui while working
        /// </summary>
        /// <returns>No return statement in the function</returns>
        // Try to (re)load SD card
        private void LoadSDCard()
        {
            while (true)
            {
                try
                {
                    // A new SDCard is created on every attempt, so a failed mount leaves no
                    // half-initialised instance in use.
                    sd = new SDCard();  // GHI-module
                    sd.MountCard();     // native library

                    // Wait until is mounted
                    while(sd.RootDirectory == null)
                    {
                        Thread.Sleep(50);
                    }

                    // Hide GUI if succesfull
                    gui.HideDialog();
                    break;
                }
                catch (Exception e)
                {
                    // A failed attempt releases its card before the next attempt makes a new one.
                    if (sd != null)
                        sd.Dispose();
                    sd = null;
                    // The exception text goes in the first argument and the prompt in the second,
                    // so the user sees both the cause and what to do.
                    gui.OkDialog(e.Message, "Please insert storage.");
                }
                // Only failed attempts reach this pause, because success breaks out first. The 3 s
                // gap keeps the dialog readable between retries.
                Thread.Sleep(3000);
            }
        }

        /// <summary>
        /// Tries to unmount SD card in the end of the program run
        /// </summary>
        /// <returns></returns>
        // Try to unmount the card
        private void UnloadSDCard()
        {
            try
            {
                // Unmount comes before Dispose so pending writes are flushed while the card is
                // still mounted. If the card was removed, the catch reports possible corruption
                // instead of ending the thread.
                sd.UnmountCard();
                sd.Dispose();
            }
            catch (Exception e)
            {
                gui.OkDialog(e.Message, "SD card ejected before unmounting, files might be corrupted.");
            }
        }

        /// <summary>
        /// Initializes and starts file processing from the SD card. Also updates GUI window accordingly
        /// </summary>
        /// <returns>No return statement in the function</returns>
        /// <note>Exception handling done outside the function</note>
        // Function to find and process log files from the SD card
        private void ProcessLogFile()
        {
            // Default processing logic initialized
            Analysis.Processing logFiles = new Analysis.Processing();
            // The GUI gets the processor before any window opens, so the process and graph windows
            // can read its state.
            gui.Processer = logFiles;

            // Launching processing window
            gui.ProcessWindow();

            // List files from SD card
            logFiles.ListFiles(sd.RootDirectory);

            // Start processing
            logFiles.Run();

            // Init and launch sensible graph
            gui.GraphWindow();
        }
    }
}
