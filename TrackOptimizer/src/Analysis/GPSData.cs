using System;

namespace TrackOptimizer.Analysis
{
    /// <summary>
    /// GPS sensor data object.
    /// </summary>
    class GPSData
    {
        double _course;
        /// <summary>
        /// Horizontal direction in degrees.
        /// </summary>
        public double CourseDegrees { get { return this._course; } set { this._course = value; } }

        double _latitude;
        /// <summary>
        /// Latitude in degrees.
        /// </summary>
        public double Latitude { get { return this._latitude; } set { this._latitude = value; } }

        double _longitude;
        /// <summary>
        /// Longitude in degrees.
        /// </summary>
        public double Longitude { get { return this._longitude; } set { this._longitude = value; } }

        double _speed;
        /// <summary>
        /// Speed over the ground in kilometers / hour.
        /// </summary>
        public double SpeedKMH { get { return this._speed; } set { this._speed = value; } }

        DateTime _time;
        /// <summary>
        /// UTC time.
        /// </summary>
        public DateTime TimeUTC { get { return this._time; } set { this._time = value; } }

        double _alt;
        /// <summary>
        /// Altitude in meters above mean sea level.
        /// </summary>
        public double Altitude { get { return this._alt; } set { this._alt = value; } }

        double _dilution;
        /// <summary>
        /// Horizontal dilution of precision (meters).
        /// </summary>
        public double Dilution { get { return this._dilution; } set { this._dilution = value; } }

        public GPSData() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="course">Horizontal direction in degrees.</param>
        /// <param name="latitude">Latitude in degrees..</param>
        /// <param name="longitude">Longitude in degrees.</param>
        /// <param name="speed">Speed over the ground in kilometers / hour.</param>
        /// <param name="time">UTC time of position.</param>
        /// <param name="altitude">Altitude in meters above mean sea level.</param>
        /// <param name="dilution">Horizontal dilution of precision (meters).</param>
        public GPSData(double course, double latitude, double longitude, double speed, DateTime time,
            double altitude, double dilution)
        {
            this.CourseDegrees = course;
            this.Latitude = latitude;
            this.Longitude = longitude;
            this.SpeedKMH = speed;
            this.TimeUTC = time;
            this.Altitude = altitude;
            this.Dilution = dilution;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="course">Horizontal direction in degrees.</param>
        /// <param name="latitude">Latitude in degrees..</param>
        /// <param name="longitude">Longitude in degrees.</param>
        /// <param name="speed">Speed over the ground in kilometers / hour.</param>
        /// <param name="time">UTC time of position. Format: YYYY-MM-DD HH:MM:SS.000</param>
        /// <param name="altitude">Altitude in meters above mean sea level.</param>
        /// <param name="dilution">Horizontal dilution of precision (meters).</param>
        public GPSData(double course, double latitude, double longitude, double speed, string time,
            double altitude, double dilution)
        {
            // A string shorter than 23 characters gives DateTime.MinValue. A string of that length
            // or longer is parsed by fixed offsets, so a different layout throws.
            if (time.Length < Constants.DATETIME_PATTERN.Length)
            {
                this.TimeUTC = DateTime.MinValue;
            }
            else
            {
                int year = int.Parse(time.Substring(0, 4));
                int month = int.Parse(time.Substring(5, 2));
                int day = int.Parse(time.Substring(8, 2));
                int hour = int.Parse(time.Substring(11, 2));
                int minute = int.Parse(time.Substring(14, 2));
                int second = int.Parse(time.Substring(17, 2));
                // The three characters after the dot are taken as whole milliseconds, so
                // "...05.123" gives 123 ms.
                int milisec = int.Parse(time.Substring(20, 3));
                this.TimeUTC = new DateTime(year, month, day, hour, minute, second, milisec);
            }

            this.CourseDegrees = course;
            this.Latitude = latitude;
            this.Longitude = longitude;
            this.SpeedKMH = speed;
            this.Altitude = altitude;
            this.Dilution = dilution;
        }

        public override string ToString()
        {
            return "Course: " + this.CourseDegrees.ToString("f2") +
                " Speed KM/H: " + (int)this.SpeedKMH +
                "Latitude: " + GetDegMinSec(Latitude) +
                " Longitude: " + GetDegMinSec(Longitude) +
                "Time: " + this.TimeUTC +
                " Altitude: " + this.Altitude.ToString("f1") +
                "Dilution: " + Dilution.ToString("f1");
        }

        /// <summary>
        /// Changes degree format from given double value.
        /// </summary>
        /// <param name="value">
        /// Degrees in float.
        /// </param>
        /// <returns>
        /// Degrees in string (degree°, minutes', seconds'')
        /// </returns>
        private static string GetDegMinSec(double value)
        {
            // rounding value to resolve bugs based on accuracy
            double v = System.Math.Round(value * 3600);
            // The sign goes in front and the parts come from the absolute value: -10.5 gives
            // -10° 30' 0", and -0.5 gives -0° 30' 0".
            string sign = v < 0 ? "-" : "";
            int deg = (int)System.Math.Abs(v / 3600);
            v = System.Math.Abs(v % 3600);
            int minu = (int)(v / 60);
            v %= 60;

            return sign + deg + "° " + minu + "' " + v + "\"";
        }

    }
}
