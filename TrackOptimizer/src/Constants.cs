/*
 * Compile-time settings shared across the program: CSV header strings for the raw log and analysis
 * files, unit conversion factors, and tuning values for track simplification, smoothing, segment
 * grading and the solvers.
 */
namespace TrackOptimizer {
    static class Constants
    {
        public const string ENVIRONMENT_NEWLINE = "\r\n";
        /// <summary>
        /// Every header is built from this separator. FILE_HEADER's sep= line names it for
        /// spreadsheet readers, and its group row spans Time over one column, GPS over seven, and
        /// Gyro and Acc over three each, matching the fourteen field names below.
        /// </summary>
        public const string CSV_SEPARATOR = ",";

        // Header of file where logging is saved
        public const string FILE_HEADER =
            "sep=" + CSV_SEPARATOR + ENVIRONMENT_NEWLINE + "Time" + CSV_SEPARATOR + "GPS" + CSV_SEPARATOR + CSV_SEPARATOR + 
            CSV_SEPARATOR + CSV_SEPARATOR + CSV_SEPARATOR + CSV_SEPARATOR + CSV_SEPARATOR + "Gyro" + 
            CSV_SEPARATOR + CSV_SEPARATOR + CSV_SEPARATOR + "Acc" + CSV_SEPARATOR + CSV_SEPARATOR + CSV_SEPARATOR + ENVIRONMENT_NEWLINE + 
            "ms" + CSV_SEPARATOR + "Course" + CSV_SEPARATOR + "UTC Time" + CSV_SEPARATOR + "Latitude" + CSV_SEPARATOR + "Longitude" + CSV_SEPARATOR + 
            "Altitude" + CSV_SEPARATOR + "Speed" + CSV_SEPARATOR + "Dilution" + CSV_SEPARATOR + "X" + CSV_SEPARATOR + "Y" + CSV_SEPARATOR + 
            "Z" + CSV_SEPARATOR + "X" + CSV_SEPARATOR + "Y" + CSV_SEPARATOR + "Z" +
            ENVIRONMENT_NEWLINE + ENVIRONMENT_NEWLINE;

        // Header of file where analysis is saved
        public const string PROCESSED_FILE_HEADER =
            "sep=" + CSV_SEPARATOR + ENVIRONMENT_NEWLINE;

        // Header to read processed file
        public const string LINE_SEGMENT_HEADER = "Trajectory" + CSV_SEPARATOR + "Elevation" + CSV_SEPARATOR + "Length" + CSV_SEPARATOR + "Distance traveled" + CSV_SEPARATOR +
            "Speed" + CSV_SEPARATOR + "Angle" + CSV_SEPARATOR + "Elevation rate" + CSV_SEPARATOR + "Min speed" + CSV_SEPARATOR + ENVIRONMENT_NEWLINE;

        // Header to read RDP points
        public const string SIMPL_POINTS_HEADER = "Time" + CSV_SEPARATOR + "Latitude" + CSV_SEPARATOR + "Longitude" + CSV_SEPARATOR + "Altitude" + CSV_SEPARATOR + ENVIRONMENT_NEWLINE;

        /// <summary>
        /// Custom format with four-digit year, 24-hour clock and milliseconds.
        /// </summary>
        public const string DATETIME_PATTERN = "yyyy-MM-dd HH:mm:ss.fff";

        public const string DIRECTORY_NAME = "logs";
        public const string ANALYZED_LOG_APPENDIX = "_processed"+".csv";

        // Other parameters
        public const int DISPLAY_UPDATE_INTERVAL = 1000;
        /// <summary>
        /// Reciprocal of DEGREES_TO_RAD to about seven digits, so a round trip returns nearly the
        /// same value.
        /// </summary>
        public const double RAD_TO_DEGREES = 57.2957795;
        public const double DEGREES_TO_RAD = 0.0174532925;
        /// <summary>
        /// One knot is 1.852 km/h.
        /// </summary>
        public const double KNOT_TO_KMH = 1.852;
        public const double RDP_TOLERANCE_COORDINATES = 0.0005;     // 0.0005 deg = 50 meters
        /// <summary>
        /// Compared with the combined distance in the time/1000 and altitude plane, not with
        /// altitude alone.
        /// </summary>
        public const double RDP_TOLERANCE_ELEVATION = 1;
        /// <summary>
        /// Percent, not fraction: 0.2 means a 0.2% grade.
        /// </summary>
        public const double ELEVATION_PERCENTAGE_TOLERANCE = 0.2;
        /// <summary>
        /// With 40, MovingAverage needs at least 79 points.
        /// </summary>
        public const int MOVING_AVERAGE_PARAM = 40;

        // Solver ASMoC
        public const double k1 = 1.0;
        public const double k2 = 0.002;
        public const double k3 = 0.1;
        public const double k4 = 18;
        public const double a1 = 1;
        public const double a2 = 400;
        public const int v0 = 0;
        public const int VECTOR_LENGTH = 200;
        public const int SIGN_DIFFERENCE = 10;
        public const double CURVE_LENGTH = 0.040;

        // Solver ADQ
        public const int TIME_OF_PREDICTION = 5;
        public const double INCREASE_SPEED_EFFECT = 0.02; // = 2%
        public const double DECREASE_SPEED_EFFECT = 0.15;
        public const int MOV_AVG_COMFORT = 8;
    }
}
