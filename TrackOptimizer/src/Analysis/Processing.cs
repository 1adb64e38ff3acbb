using System;
using System.Collections;
using System.IO;

namespace TrackOptimizer.Analysis
{
    /// <summary>
    /// High-level wrapper for processing the data and analysing the ride.
    /// </summary>
    class Processing
    {
        string _filePath;
        /// <summary>
        /// File path for logfile to analyse.
        /// </summary>
        public string FilePath { get { return this._filePath; } set { this._filePath = value; } }

        ArrayList _files;
        /// <summary>
        /// All files within SD card root directory.
        /// </summary>
        public ArrayList Files { get { return this._files; } set { this._files = value; } }

        int _progress;
        /// <summary>
        /// Percentage of analysis
        /// </summary>
        public int Progress { get { return this._progress; } set { this._progress = value; } }

        Hashtable _results;
        /// <summary>
        /// All processes results in a reference list.
        /// </summary>
        public Hashtable Results { get { return this._results; } set { this._results = value; } }

        /// <summary>
        /// Initializes ready to use arrays.
        /// </summary>
        public Processing()
        {
            Progress = 0;
            Files = new ArrayList();
            Results = new Hashtable();
        }

        /// <summary>
        /// Lists all log files within given root directory.
        /// </summary>
        /// <param name="rootDir">Path of root directory.</param>
        public void ListFiles(string rootDir)
        {
            string[] files = Directory.GetFiles(Path.Combine(rootDir, Constants.DIRECTORY_NAME));

            foreach (string file in files)
            {
                // Takes files containing ".csv" but skips the outputs of earlier runs ending in
                // "_processed.csv", so they are not analysed again.
                if (file.IndexOf(".csv") > 0 && file.IndexOf(Constants.ANALYZED_LOG_APPENDIX) < 0)
                {
                    Files.Add(file);
                }
            }
        }

        /// <summary>
        /// Main logic of the analyzer
        /// Analyzes logfile in FilePath. Done in "THREAD_WAITING" mode.
        /// </summary>
        public void Run()
        {
            // Blocks the calling thread, polling every 250 ms, until FilePath is set from
            // elsewhere.
            while (FilePath == null) 
                System.Threading.Thread.Sleep(250);

            // sensors data list
            ArrayList data = LoadLogfile();
            Progress = 5;

            // moving average with window 3
            AnalysisIdentGPS.MovingAverage(data);
            Progress = 10;
            // simplify coordinates - remove not needed coordinates
            ArrayList simplified = AnalysisIdentGPS.RDPSimplification(data);
            // Hashtable.Add throws on a duplicate key, so Run can only succeed once per instance.
            Results.Add("simplified", simplified);
            Progress = 35;
            // get line segments
            ArrayList segments = AnalysisIdentGPS.SegmentIdentification(simplified);
            Results.Add("segments", segments);
            Progress = 45;
            // Find minimum for f(x)=F,P and vector in a (acceleration - f(x))
            Optimization optimization = new Optimization(segments);
            Progress = 50;
            optimization.Run();
            Progress = 95;
            Results.Add("accelerator", optimization.Accelerator);
            Results.Add("speed", optimization.Speed);
            Results.Add("consumption", optimization.Consumption);
            Results.Add("distance", optimization.Distance);

            StoreResults();
            Progress = 100;
        }

        /// <summary>
        /// Stores the results in the same directories with the logfile.
        /// </summary>
        private void StoreResults()
        {
            // The output is written next to the log, using the name up to the first ".csv" with
            // "_processed.csv" added. An existing file with that name is overwritten.
            StreamWriter sw = new StreamWriter(FilePath.Substring(0, FilePath.IndexOf(".csv")) + Constants.ANALYZED_LOG_APPENDIX);
            // "sep=," as the first line tells spreadsheet programs to use a comma as the
            // separator.
            sw.Write(Constants.PROCESSED_FILE_HEADER);
            sw.Flush();

            /// write all simplified points
            sw.Write("\r\n------------------------\r\nSimplified points:\r\n"
                + Constants.SIMPL_POINTS_HEADER);
            sw.Flush();
            ArrayList simpl = (ArrayList)Results["simplified"];
            for (int i = 0; i < simpl.Count; ++i)
            {
                string output = ((SensorsData)simpl[i]).ToString() + "\r\n";
                sw.Write(output);
                sw.Flush();
            }

            /// write all segments
            sw.Write("\r\n------------------------\r\nSegments:\r\n"
                + Constants.LINE_SEGMENT_HEADER);
            sw.Flush();
            ArrayList segments = (ArrayList)Results["segments"];
            for (int i = 0; i < segments.Count; ++i)
            {
                string output = ((LineSegment)segments[i]).ToString() + "\r\n";
                sw.Write(output);
                sw.Flush();
            }

            /// write acc-opt-speed-consumption data
            double[] acc = (double[])Results["accelerator"];
            int[] speed = (int[])Results["speed"];
            int[] consum = (int[])Results["consumption"];
            sw.Write("\r\n------------------------\r\nRide:\r\n");
            sw.Write("i,Accelerator,Speed,Consumption,\r\n");
            sw.Flush();
            for (int i = 0; i < acc.Length; ++i)
            {
                string output = i + "," + acc[i] + "," + speed[i] + "," + consum[i] + ",\r\n";
                sw.Write(output);
                sw.Flush();
            }

            /// write distance
            sw.Write("\r\n------------------------\r\nDistance traveled km:\r\n");
            sw.Write((double)Results["distance"]);
            sw.Flush();
            sw.Close();
            sw.Dispose();
        }

        /// <summary>
        /// Loads the log file and returns the parsed text data.
        /// </summary>
        /// <returns></returns>
        private ArrayList LoadLogfile()
        {
            ArrayList raw = new ArrayList();

            string text = "";
            using (StreamReader reader = new StreamReader(File.OpenRead(FilePath)))
            {
                text = reader.ReadToEnd();
            }
            // Splitting on both \r and \n leaves empty strings between the pairs, and the loop
            // below drops them.
            string[] adata = text.Split("\r\n".ToCharArray());

            foreach (string str in adata)
            {
                if (str != string.Empty)
                {
                    raw.Add(str);
                }
            }

            ArrayList data = new ArrayList();
            // start at the 6 element, to ommit titles
            for (int i = 6; i < raw.Count; ++i)
            {
                string[] row = ((string)raw[i]).Split(",".ToCharArray());

                // A row needs at least 13 columns even though only the first eight are read;
                // shorter rows are skipped.
                if (row.Length < 13)
                    continue;

                int time = 0;
                GPSData geo = null;

                if (row[0] != String.Empty && row[1] != String.Empty && row[3] != String.Empty &&
                   row[4] != String.Empty && row[6] != String.Empty && row[2] != String.Empty &&
                   row[5] != String.Empty && row[7] != String.Empty)
                {
                    try
                    {
                        time = int.Parse(row[0]);
                        // Column order: 0 time, 1 course, 2 timestamp, 3 latitude, 4 longitude, 5
                        // altitude, 6 speed, 7 dilution.
                        geo = new GPSData(double.Parse(row[1]),
                                          double.Parse(row[3]),
                                          double.Parse(row[4]),
                                          double.Parse(row[6]),
                                          row[2],
                                          double.Parse(row[5]),
                                          double.Parse(row[7]));
                    }
                    catch
                    {
                        // Any row that fails to parse is dropped silently instead of stopping the
                        // load.
                        continue;
                    }
                }
                else
                {
                    continue;
                }

                data.Add(new SensorsData(time, geo));
            }
            return data;
        }
    }
}
