/*
 * Runs the program end to end on a temporary card folder: SDCard mounting, listing ride logs, the
 * Glide menu, file and graph windows, and a full analysis with its processed CSV. Presses enter
 * through Gadgeteer.Program.Input, as a pin number or as a button name for a tap. Pin 24 confirms
 * or steps forward and pin 4 steps down or back. Windows are then read back from Glide.MainWindow
 * by child name, and ProcessWindow waits for the window's timer to fill the file grid.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using GHI.Glide;
using GHI.Glide.UI;
using TrackOptimizer;
using TrackOptimizer.Analysis;
using TrackOptimizer.Exceptions;
using TrackOptimizer.GUI;
using Xunit;

namespace Tests
{
    /// <summary>The program, driven as Program and DisplayGUI join it.</summary>
    public class ProgramTests
    {
        static void Press(int pin)
        {
            // Input takes a string: here the pin number, while a name such as btn_processcsv is
            // also accepted.
            Gadgeteer.Program.Input(pin.ToString());
        }

        static T Child<T>(string name) where T : class
        {
            // The as cast gives null when the name is missing or the child is of another type, so
            // a failed lookup surfaces as a null dereference in the caller.
            return Glide.MainWindow.GetChildByName(name) as T;
        }

        /// <summary>The process window over the card's listed logs, once the timer has filled the grid.</summary>
        static DisplayGUI ProcessWindow(Processing processing)
        {
            DisplayGUI gui = new DisplayGUI();
            gui.MenuWindow();
            gui.Processer = processing;
            gui.ProcessWindow();
            // Polls every 20 ms for up to 5 s, since the grid is filled by the window's timer
            // rather than by the ProcessWindow call; a timeout shows as the count mismatch
            // asserted next.
            DateTime end = DateTime.Now.AddSeconds(5);
            while (Child<DataGrid>("data_files").NumItems < processing.Files.Count && DateTime.Now < end)
            {
                Thread.Sleep(20);
            }
            Assert.Equal(processing.Files.Count, Child<DataGrid>("data_files").NumItems);
            return gui;
        }

        static Processing Listed(int logs)
        {
            string card = Card.New();
            for (int i = 0; i < logs; i++)
            {
                Card.WriteLog(card, "ride" + i + ".csv", 200);
            }
            Processing processing = new Processing();
            processing.ListFiles(card);
            // Sorted so that Files[0] is ride0 and Files[1] is ride1, whatever order the directory
            // listing gives.
            processing.Files.Sort();
            return processing;
        }

        [Fact]
        public void CardMountsItsFolderAndIsNotDetectedWithoutOne()
        {
            string card = Card.New();
            SDCard sd = new SDCard();
            sd.MountCard();
            Assert.Equal(Path.GetFullPath(card), sd.RootDirectory);
            sd.UnmountCard();
            sd.MountCard();
            sd.UnmountCard();
            sd.Dispose();

            // The variable now names a folder that does not exist; the next Card.New points it at
            // a fresh one.
            Environment.SetEnvironmentVariable("SDCARD", Path.Combine(card, "missing"));
            SDCardException e = Assert.Throws<SDCardException>(() => new SDCard());
            Assert.Equal("SD card not detected", e.Message);
        }

        [Fact]
        public void MenuButtonAndTapRequestTheAnalysis()
        {
            DisplayGUI gui = new DisplayGUI();
            gui.MenuWindow();
            Assert.Equal(-1, gui.Mode);
            // A full collection and finalizer pass run before the press, which must still reach
            // the menu and set Mode 2.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Press(24);
            Assert.Equal(2, gui.Mode);

            gui = new DisplayGUI();
            gui.MenuWindow();
            // A tap given by button name requests the same mode as the pin press.
            Gadgeteer.Program.Input("btn_processcsv");
            Assert.Equal(2, gui.Mode);
        }

        [Fact]
        public void FileListShowsTheCardsLogsInTheGrid()
        {
            string card = Card.New();
            string log = Card.WriteLog(card, "ride.csv", 10);
            // A processed output and a non-CSV file sit beside the log, yet only the log is
            // listed.
            File.WriteAllText(Path.Combine(card, "logs", "ride_processed.csv"), "");
            File.WriteAllText(Path.Combine(card, "logs", "notes.txt"), "");
            Processing processing = new Processing();
            processing.ListFiles(card);
            Assert.Equal(new ArrayList { log }, processing.Files);

            DisplayGUI gui = ProcessWindow(processing);
            Assert.Equal(log, Child<DataGrid>("data_files").GetRowData(0)[0]);
            gui.DisposeTimer();

            Directory.Delete(Path.Combine(card, "logs"), true);
            // Without the logs folder, listing throws an IOException or one of its subclasses.
            Assert.ThrowsAny<IOException>(() => new Processing().ListFiles(card));
        }

        [Fact]
        public void ButtonsPickAFileAndStartTheAnalysis()
        {
            Processing processing = Listed(2);
            DisplayGUI gui = ProcessWindow(processing);
            // Nothing is selected yet, so confirming starts nothing.
            Press(24);
            Assert.Null(processing.FilePath);
            Assert.False(Child<ProgressBar>("progressbar_process").Visible);

            // The first down press selects the first file.
            Press(4);
            Press(24);
            Assert.Equal(processing.Files[0], processing.FilePath);
            Assert.True(Child<ProgressBar>("progressbar_process").Visible);
            gui.DisposeTimer();
        }

        [Fact]
        public void ScrollingPastTheLastFileKeepsItSelected()
        {
            Processing processing = Listed(2);
            DisplayGUI gui = ProcessWindow(processing);
            // Three down presses over two files stop at the last index.
            Press(4);
            Press(4);
            Press(4);
            Assert.Equal(1, Child<DataGrid>("data_files").SelectedIndex);
            Press(24);
            Assert.Equal(processing.Files[1], processing.FilePath);
            gui.DisposeTimer();
        }

        [Fact]
        public void AnalysisFillsTheResultsAndWritesTheProcessedFile()
        {
            string card = Card.New();
            string log = Card.WriteLog(card, "ride.csv", 300);
            Processing processing = new Processing();
            processing.FilePath = log;
            // Results and the processed file are checked as soon as Run returns.
            processing.Run();

            Assert.Equal(100, processing.Progress);
            ArrayList simplified = (ArrayList)processing.Results["simplified"];
            ArrayList segments = (ArrayList)processing.Results["segments"];
            Assert.InRange(simplified.Count, 3, 299);
            // n simplified points give 2n - 3 segments, as in the segment test.
            Assert.Equal(2 * simplified.Count - 3, segments.Count);
            double[] accelerator = (double[])processing.Results["accelerator"];
            Assert.NotEmpty(accelerator);
            Assert.Equal(accelerator.Length, ((int[])processing.Results["speed"]).Length);
            Assert.Equal(accelerator.Length, ((int[])processing.Results["consumption"]).Length);
            Assert.True((double)processing.Results["distance"] > 0);

            // The output sits beside the log, with _processed added to its name.
            string processed = File.ReadAllText(Path.Combine(card, "logs", "ride_processed.csv"));
            // The first line sep=, tells spreadsheet programs the delimiter. The sections follow
            // in the order checked below, and the file ends with the distance and no newline.
            Assert.StartsWith("sep=,\r\n", processed);
            int simplifiedAt = processed.IndexOf("Simplified points:\r\nTime,Latitude,Longitude,Altitude,\r\n");
            int segmentsAt = processed.IndexOf("Segments:\r\nTrajectory,Elevation,Length,");
            int rideAt = processed.IndexOf("Ride:\r\ni,Accelerator,Speed,Consumption,\r\n");
            int distanceAt = processed.IndexOf("Distance traveled km:\r\n");
            Assert.True(0 < simplifiedAt && simplifiedAt < segmentsAt && segmentsAt < rideAt && rideAt < distanceAt);
            Assert.Contains("\r\n" + simplified[0] + "\r\n", processed);
            Assert.Contains("\r\nSTRAIGHT,", processed);
            Assert.Contains("\r\nCURVE,", processed);
            Assert.EndsWith("\r\n" + processing.Results["distance"], processed);
        }

        [Fact]
        public void GraphsStepForwardAndBackWithTheButtons()
        {
            Processing processing = Listed(1);
            DisplayGUI gui = ProcessWindow(processing);
            // Down then confirm sets FilePath; Run is then called directly so the results exist
            // before the graph window opens.
            Press(4);
            Press(24);
            processing.Run();
            string screen = Output.Printed(gui.GraphWindow);

            Assert.Equal("graph_window", Glide.MainWindow.Name);
            // The position graph draws one line per pair of consecutive simplified points.
            int pairs = ((ArrayList)processing.Results["simplified"]).Count - 1;
            Assert.Contains("Canvas  " + pairs + " lines: ", screen);
            Assert.Equal("Lat[o]", Child<TextBlock>("unitY").Text);
            Assert.Equal("Lon[o]", Child<TextBlock>("unitX").Text);

            // Five forward presses over four graphs leave the last press on the power graph. Five
            // back presses likewise stop on the position graph, and the later graphs plot against
            // t[s].
            string[] forward = { "h[m]", "alpha", "v[km/h]", "P[kW]", "P[kW]" };
            foreach (string unit in forward)
            {
                Press(24);
                Assert.Equal(unit, Child<TextBlock>("unitY").Text);
            }
            Assert.Equal("t[s]", Child<TextBlock>("unitX").Text);
            string[] back = { "v[km/h]", "alpha", "h[m]", "Lat[o]", "Lat[o]" };
            foreach (string unit in back)
            {
                Press(4);
                Assert.Equal(unit, Child<TextBlock>("unitY").Text);
            }
        }
    }
}
