using System.Collections;

namespace TrackOptimizer.Analysis
{
    /// <summary>
    /// Optimization - finding the function with minimum force and power
    /// for the corresponding track.
    /// </summary>
    class Optimization
    {
        /// <summary>
        /// List with LineSegment objects.
        /// </summary>
        ArrayList _data;
        /// <summary>
        /// We will represent the function as consecutive piecies of acceleration 
        /// vector with value space from 0 to 1 (no acceleration to full acceleration).
        /// </summary>
        double[] _accelerator;
        /// <summary>
        /// Acceleration vector should be here ready to print as minimum for f(x).
        /// </summary>
        public double[] Accelerator { get { return this._accelerator; } set { this._accelerator = value; } }

        int[] _speed;
        public int[] Speed { get { return this._speed; } set { this._speed = value; } }
        int[] _consumption;
        public int[] Consumption { get { return this._consumption; } set { this._consumption = value; } }

        double _distance;
        /// <summary>
        /// Distance traveled
        /// </summary>
        public double Distance { get { return this._distance; } set { this._distance = value; } }

        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="data">Data with line segments</param>
        public Optimization(ArrayList data)
        {
            // fill default 50% acceleration for every vector
            this.Accelerator = new double[Constants.VECTOR_LENGTH];
            this.Speed = new int[Constants.VECTOR_LENGTH];
            this.Consumption = new int[Constants.VECTOR_LENGTH];
            FillVector(Accelerator, .5);
            FillVector(Speed, 0);
            FillVector(Consumption, 0);
            this._data = data;
        }

        /// <summary>
        /// Custom minimization calculation.
        /// Finds minimum for the given function.
        /// </summary>
        public void Run()
        {
            // FindMin may replace Accelerator with a shorter array, and the loop below uses its
            // length.
            Custom.FindMin(this, _data);

            int velocity = Constants.v0;
            double distance = 0;
            int consumption = 0;

            // The result is simulated again without the required-speed lookup, so Speed and
            // Consumption here overwrite the values from Custom.
            for (int i = 0; i < Accelerator.Length; ++i)
            {
                // data needed for printing
                Speed[i] = velocity;
                Consumption[i] = consumption;

                double beta = 0;
                distance += (velocity / 3600.0);
                // find angle and elevation
                for (int s = 0; s < _data.Count; s += 2)
                {
                    LineSegment seg = (LineSegment)_data[s];
                    if (distance >= seg.DistanceTraveled &&
                        distance <= seg.DistanceTraveled + seg.Length)
                    {
                        beta = seg.ElevationRate;
                        break;
                    }
                }

                // calc needed values
                consumption += (int)(Constants.a2 * Accelerator[i] * Accelerator[i]);

                // find out force and power ( F = beta + v^2 in kN and W in kWs)
                int velNext = (int)(Constants.k1 * velocity
                                    - Constants.k2 * velocity * velocity * System.Math.Sign(velocity)
                                    - Constants.k3 * beta
                                    + Constants.k4 * Accelerator[i]);

                velocity = velNext;
            }
            // The distance in km after the last step, in the same units as
            // LineSegment.DistanceTraveled.
            this.Distance = distance;
        }

        double[] FillVector(double[] vector, double value)
        {
            for (int i = 0; i < vector.Length; ++i)
                vector[i] = value;
            return vector;
        }

        int[] FillVector(int[] vector, int value)
        {
            for (int i = 0; i < vector.Length; ++i)
                vector[i] = value;
            return vector;
        }

    }
}
