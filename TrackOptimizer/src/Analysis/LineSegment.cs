namespace TrackOptimizer.Analysis
{
    /// <summary>
    /// Representing a segment of the track ride.
    /// </summary>
    class LineSegment
    {
        public enum Trajectory
        {
            Straight = 0,
            Curve = 1
        };
        public enum Elevation
        {
            Up = 0,
            None = 1,
            Down = 2
        };

        Trajectory _curTraj;
        /// <summary>
        /// Current trajectory
        /// </summary>
        public Trajectory CurrentTrajectory { get { return _curTraj; } set { _curTraj = value; } }

        Elevation _curElev;
        /// <summary>
        /// Current elevation
        /// </summary>
        public Elevation CurrentElevation { get { return _curElev; } set { _curElev = value; } }

        double _length;
        /// <summary>
        /// Length of the segment
        /// </summary>
        public double Length { get { return _length; } set { _length = value; } }

        double _distance;
        /// <summary>
        /// Distance from the last segment
        /// </summary>
        public double DistanceTraveled { get { return _distance; } set { _distance = value; } }

        int _velocity;
        /// <summary>
        /// Ride velocity in km/h
        /// </summary>
        public int Velocity { get { return _velocity; } set { _velocity = value; } }

        int _angle;
        /// <summary>
        /// Trajectory angle
        /// </summary>
        public int TrajectoryAngle { get { return _angle; } set { _angle = value; } }

        double _beta;
        /// <summary>
        /// Elevation rate
        /// </summary>
        public double ElevationRate { get { return _beta; } set { _beta = value; } }

        int _minSpeed;
        /// <summary>
        /// Required speed to go through the segment
        /// </summary>
        public int MinSpeed { get { return _minSpeed; } set { _minSpeed = value; } }

        /// <summary>
        /// Constructor with default values.
        /// </summary>
        public LineSegment()
        {
            CurrentTrajectory = LineSegment.Trajectory.Straight;
            CurrentElevation = LineSegment.Elevation.None;
            Length = 0;
            DistanceTraveled = 0;
            Velocity = 0;
            TrajectoryAngle = 0;
            ElevationRate = 0;
            MinSpeed = 0;
        }

        public override string ToString()
        {
            string traj = "STRAIGHT";
            if (CurrentTrajectory == Trajectory.Curve)
                traj = "CURVE";

            string elev = "NONE";
            if (CurrentElevation == Elevation.Down)
                elev = "DOWN";
            else if (CurrentElevation == Elevation.Up)
                elev = "UP";

            // Writes one CSV row with a trailing comma, in the column order of the Segments header
            // in Processing.StoreResults.
            return traj + ","
                + elev + ","
                + Length.ToString("f3") + ","
                + DistanceTraveled.ToString("f5") + ","
                + Velocity + ","
                + TrajectoryAngle + ","
                + ElevationRate.ToString("f1") + ","
                + MinSpeed + ",";
        }
    }
}
