using System;
using System.Globalization;
using System.IO;
using System.Text;
using Xunit;

// The program and the stand-ins keep static state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A card folder for the SDCARD stand-in, and ride logs in the FILE_HEADER format.</summary>
    static class Card
    {
        public static string New()
        {
            string folder = Path.Combine(Path.GetTempPath(), "card-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "logs"));
            Environment.SetEnvironmentVariable("SDCARD", folder);
            return folder;
        }

        /// <summary>
        /// A ride of the given rows, one a second at 36 km/h: east, then a right-angle turn north,
        /// over a hill; extra lines go after the tenth row.
        /// </summary>
        public static string WriteLog(string folder, string name, int rows, params string[] extra)
        {
            StringBuilder text = new StringBuilder(TrackOptimizer.Constants.FILE_HEADER);
            double lat = 60.0, lon = 24.0;
            for (int i = 0; i < rows; i++)
            {
                if (i == 10)
                {
                    foreach (string line in extra)
                    {
                        text.Append(line + "\r\n");
                    }
                }
                if (i < rows / 2) lon += 0.00018; else lat += 0.00009;
                double alt = 20 + 30 * Math.Sin(Math.PI * i / (rows - 1));
                text.Append(string.Format(CultureInfo.InvariantCulture,
                    "{0},90.0,2026-05-01 10:{1:00}:{2:00}.000,{3:F6},{4:F6},{5:F1},36.0,1.0,0,0,0,0,0,0\r\n",
                    i * 1000, i / 60, i % 60, lat, lon, alt));
            }
            string path = Path.Combine(folder, "logs", name);
            File.WriteAllText(path, text.ToString());
            return path;
        }
    }

    static class Output
    {
        /// <summary>What the action prints to standard output, the board's screen.</summary>
        public static string Printed(Action action)
        {
            TextWriter output = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(output);
            }
            return printed.ToString();
        }
    }
}
