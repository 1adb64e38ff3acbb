namespace TrackOptimizer.Analysis
{
    /// <summary>
    /// Sensor data stored in a single object.
    /// </summary>
    class SensorsData
    {
        public int time;
        public GPSData gps;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="_time">Time in seconds relative to the beginning of the tracking.</param>
        /// <param name="_gps">GPS data object represenging a single GPS sensor data.</param>
        public SensorsData(int _time, GPSData _gps)
        {
            this.time = _time;
            this.gps = _gps;
        }

        public override string ToString()
        {
            // Row order is time, latitude, longitude and altitude, with a trailing comma, matching
            // the Simplified points header.
            return time + "," + gps.Latitude + ","
                        + gps.Longitude + ","
                        + gps.Altitude + ",";
        }
    }
}
