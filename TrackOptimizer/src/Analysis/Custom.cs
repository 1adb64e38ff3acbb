/*
 * Tunes a throttle vector from 0 to 1 so that a simulated ride over the segment list follows the
 * speeds the segments require. FindMin takes the caller's arrays. Minimization then runs passes
 * that match speed, anticipate slopes and smooth the throttle. Each pass calls Acc again to
 * refresh the shared per-step speed, consumption, required-speed and slope arrays. The results are
 * cut to the number of steps the ride lasts.
 */
using System.Collections;

namespace TrackOptimizer.Analysis
{
    /// <summary>
    /// Custom simple and heuristic minimization of the function.
    /// Implement your own minimization here.
    /// </summary>
    static class Custom
    {
        static double[] _accelerator;
        static int[] _speed, _consumption;
        /// <summary>
        /// Required speed per step, written by Acc from the segment covering that step.
        /// </summary>
        static int[] _optimSpeed;
        /// <summary>
        /// Elevation rate per step, written by Acc; PredictChanges looks for jumps in it.
        /// </summary>
        static double[] _betas;

        /// <summary>
        /// Entries are cast to LineSegment; only even indexes are matched by distance, while odd
        /// ones supply MinSpeed near their neighbours.
        /// </summary>
        static ArrayList _data;

        /// <summary>
        /// Finds minimum for the given function. Values in caller will be overriden. 
        /// Obtaining the data from caller.
        /// Modifies @caller to contain new found values
        /// </summary>
        /// <param name="caller"></param>
        public static void FindMin(Optimization caller, ArrayList data)
        {
            _data = data;

            _accelerator = caller.Accelerator;
            _speed = caller.Speed;
            _consumption = caller.Consumption;
            _optimSpeed = new int[Constants.VECTOR_LENGTH];
            _betas = new double[Constants.VECTOR_LENGTH];

            Minimization();

            // The arrays may now be shorter copies, so they are assigned back instead of relying
            // on the shared references.
            caller.Accelerator = _accelerator;
            caller.Speed = _speed;
            caller.Consumption = _consumption;
        }

        /// <summary>
        /// Minimization modules
        /// </summary>
        static void Minimization()
        {
            // Fills _optimSpeed and _betas, which the next two passes read; without this call both
            // would still be all zeros.
            Acc();
            GainRequiredSpeed();
            PredictChanges();
            MovingAverageComfort();

            // Re-simulates with the smoothed throttle and returns the step at which the track end
            // is reached, or VECTOR_LENGTH if it never is.
            int size = Acc();
            double[] acc = new double[size];
            System.Array.Copy(_accelerator, acc, size);
            _accelerator = acc;
            int[] speed = new int[size];
            System.Array.Copy(_speed, speed, size);
            _speed = speed;
            int[] consum = new int[size];
            System.Array.Copy(_consumption, consum, size);
            _consumption = consum;
        }

        static void GainRequiredSpeed()
        {
            // Each pass moves a throttle value by at most 0.01, so 80 passes shift it by at most
            // 0.8; Acc after each pass lets the next one see the new speeds.
            for (int j = 0; j < 80; ++j)
            {
                for (int i = 0; i < Constants.VECTOR_LENGTH; ++i)
                {
                    switch (Difference(_speed[i], _optimSpeed[i]))
                    {
                            // accelerate more if below required speed
                        case -1:
                            _accelerator[i] += 0.01;
                            break;
                            // ease off if above required speed
                        case 1:
                            _accelerator[i] -= 0.01;
                            break;
                    }

                    if (_accelerator[i] > 1)
                        _accelerator[i] = 1;
                    else if (_accelerator[i] < 0)
                        _accelerator[i] = 0;
                }

                Acc();
            }
        }

        static void PredictChanges()
        {
            /// find local maximas relative to _betas
            ArrayList maximas = new ArrayList();
            // An index is collected whenever the slope changes between it and the next step,
            // whether up or down.
            for (int i = 0; i < Constants.VECTOR_LENGTH - 1; i++)
            {
                if (_betas[i] != (_betas[i + 1]))
                {
                    maximas.Add(i);
                }
            }

            double beforeDiff = 0;
            for (int i = 0; i < maximas.Count; ++i)
            {
                int maxVal = (int)maximas[i];
                double diff = System.Math.Abs(_betas[maxVal] - _betas[maxVal + 1]);

                // A change of the same size as the last one handled is skipped.
                if (diff == beforeDiff)
                    continue;

                beforeDiff = diff;

                // A falling slope cuts the throttle by 0.75·diff, and a rise adds only 0.1·diff,
                // over steps maxVal down to max(maxVal − TIME_OF_PREDICTION, 0); for maxVal 3 and
                // a longer prediction time this covers steps 3, 2, 1 and 0.
                if (_betas[maxVal] > _betas[maxVal + 1])
                {
                    // descend! brake!
                    for (int j = maxVal; !(j < ((maxVal - Constants.TIME_OF_PREDICTION > 0) ? (maxVal - Constants.TIME_OF_PREDICTION) : 0)); --j)
                    {
                        _accelerator[j] -= 0.75 * diff;
                        if (_accelerator[j] < 0)
                            _accelerator[j] = 0;
                    }
                }
                else
                {
                    for (int j = maxVal; !(j < ((maxVal - Constants.TIME_OF_PREDICTION > 0) ? (maxVal - Constants.TIME_OF_PREDICTION) : 0)); --j)
                    {
                        _accelerator[j] += 0.1 * diff;
                        if (_accelerator[j] > 1)
                            _accelerator[j] = 1;
                    }
                }

                // recalculate speed
                Acc();
                // recalculate maximas
                maximas.Clear();
                // i keeps counting through the rebuilt list, so handling resumes at position i + 1
                // of the new list.
                for (int j = 0; j < Constants.VECTOR_LENGTH - 1; ++j)
                {
                    if (_betas[j] != (_betas[j + 1]))
                    {
                        maximas.Add(j);
                    }
                }
            }
        }

        static void MovingAverageComfort()
        {
            // moving average filtering
            for (int i = 1; i < Constants.VECTOR_LENGTH - Constants.MOV_AVG_COMFORT; ++i)
            {
                // Step i gets the mean of steps i to i + MOV_AVG_COMFORT − 1. With a window of 3,
                // acc[1] becomes (a1 + a2 + a3) / 3. Updating in place is harmless because later
                // windows start after i. Step 0 and the last MOV_AVG_COMFORT steps are left
                // unchanged.
                double avg = 0;
                for (int j = 0; j < Constants.MOV_AVG_COMFORT; ++j)
                {
                    avg += _accelerator[i + j];
                }
                avg /= Constants.MOV_AVG_COMFORT;
                _accelerator[i] = avg;
            }
        }

        /// <summary>
        /// With a margin of 10, Difference(40, 50) gives −1 and Difference(45, 50) gives 0.
        /// </summary>
        static int Difference(int a, int b)
        {
            if (a + Constants.SIGN_DIFFERENCE <= b)
                return -1; // a should be bigger than b
            if (a - Constants.SIGN_DIFFERENCE >= b)
                return 1; // a should be lower than b

            return 0;
        }

        /// <summary>
        /// Stores each step's speed and consumption before applying it, and returns the first step
        /// whose distance reaches the end of the last entry; _data must not be empty.
        /// </summary>
        static int Acc()
        {
            int velocity = Constants.v0, consumption = 0;
            double distance = 0;

            for (int i = 0; i < Constants.VECTOR_LENGTH; ++i)
            {
                // data needed for printing
                _speed[i] = velocity;
                _consumption[i] = consumption;

                // If no even segment contains the distance, beta stays 0 and this step keeps its
                // earlier _optimSpeed and _betas values.
                double beta = 0;
                int minspd = 0;
                distance += (velocity / 3600.0);

                // stop simulation
                if (distance >= ((LineSegment)_data[_data.Count - 1]).DistanceTraveled
                    + ((LineSegment)_data[_data.Count - 1]).Length)
                {
                    return i;
                }

                // find relevant information
                for (int s = 0; s < _data.Count; s += 2)
                {
                    LineSegment seg = (LineSegment)_data[s];
                    // Near a segment's start, within CURVE_LENGTH on either side, MinSpeed comes
                    // from the adjacent odd entry; minspd carries over between loop iterations.
                    if (distance >= seg.DistanceTraveled - Constants.CURVE_LENGTH &&
                        distance <= seg.DistanceTraveled && s > 0)
                    {
                        minspd = ((LineSegment)_data[s - 1]).MinSpeed;
                    }
                    else if (distance >= seg.DistanceTraveled &&
                        distance <= seg.DistanceTraveled + Constants.CURVE_LENGTH && s < _data.Count - 1)
                    {
                        minspd = ((LineSegment)_data[s + 1]).MinSpeed;
                    }

                    if (distance >= seg.DistanceTraveled &&
                        distance <= seg.DistanceTraveled + seg.Length)
                    {
                        beta = seg.ElevationRate;

                        // setting min speed for upcoming UTURNS, CURVES
                        if (minspd == 0)
                        {
                            minspd = seg.MinSpeed;
                        }
                        _optimSpeed[i] = minspd;
                        _betas[i] = beta;

                        break;
                    }
                }

                // find out force and power ( F = beta + v^2 in kN and W in kWs)
                int velNext = (int)(Constants.k1 * velocity
                    - Constants.k2 * velocity * velocity * System.Math.Sign(velocity)
                    - Constants.k3 * beta
                    + Constants.k4 * _accelerator[i]);

                // The product is truncated before it is added, so a small throttle adds nothing.
                consumption += (int)(Constants.a2 * _accelerator[i] * _accelerator[i]);

                velocity = velNext;
            }
            return Constants.VECTOR_LENGTH;
        }
    }
}
