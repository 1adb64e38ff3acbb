/*
 * Reduces a logged track of sensor points to its turning points and splits it into alternating
 * straight and curve road segments. RDPSimplification runs two Ramer–Douglas–Peucker recursions,
 * one on latitude and longitude and one on time against altitude, and both add kept indices to one
 * shared list that Sort then orders and de-duplicates. MovingAverage smooths altitudes in place.
 * SegmentIdentification walks consecutive points with the haversine and three-point angle helpers,
 * adding to a static running distance that keeps its value between calls.
 */
using System;
using System.Collections;
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;
using Microsoft.SPOT.IO;
using Gadgeteer;
using Gadgeteer.Modules.GHIElectronics;

namespace TrackOptimizer.Analysis
{
    class AnalysisIdentGPS
    {
        /// <summary>
        /// Total length in km of the straight segments built so far; nothing in the class resets
        /// it, so a second SegmentIdentification call continues from the first call's total.
        /// </summary>
        private static double distanceFromStart = 0;
        /**
        * \brief Segment road into trajectory segments
        */
        public static ArrayList RDPSimplification(ArrayList points)
        {
            // Returns null here, not an empty list; for three or more points the first and last
            // indices are always kept.
            if (points == null || points.Count < 3) // Nothing to simply with two points
                return null;

            ArrayList pointIndexsToKeep = new ArrayList();

            // Add the first and last index to the keepers
            pointIndexsToKeep.Add(0);
            pointIndexsToKeep.Add(points.Count-1);

            // Both passes scan the full range into the same list, so a point survives if either
            // the path or the altitude profile needs it, and an index can be added twice.
            RDPTrajectory(points, 0, points.Count - 1, pointIndexsToKeep);
            RDPElevation(points, 0, points.Count - 1, pointIndexsToKeep);

            // Sorting array and removing duplicates
            Sort(pointIndexsToKeep);
            ArrayList returnPoints = new ArrayList();
            // After Sort the indices strictly increase, so points come back in their original
            // order without repeats.
            foreach(int i in pointIndexsToKeep)
            {
                returnPoints.Add(points[i]);
            }
                
            return returnPoints;
        }

        /**
         * Apply Radiually Distance Perpendicular to the trajectory angle
        */
        private static void RDPTrajectory(ArrayList points, int firstPoint, int lastPoint, ArrayList pointIndexsToKeep)
        {
            
            double maxDistance = 0; var indexFarthest = 0;

            // Index firstPoint has distance 0, so a chosen index lies strictly between the
            // endpoints and each recursive range is shorter.
            for (int index = firstPoint; index < lastPoint; index++)
            {
                double distance = CoordinatesDistance((SensorsData)points[firstPoint], (SensorsData)points[lastPoint], (SensorsData)points[index]);

                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    indexFarthest = index;
                }
            }
            
            // The farthest point becomes an endpoint of both halves; if nothing exceeds the
            // tolerance, the range is kept as just its two endpoints.
            if (maxDistance > Constants.RDP_TOLERANCE_COORDINATES && indexFarthest != 0) // Split line only on big trajectory changes
            {
                pointIndexsToKeep.Add(indexFarthest);
                RDPTrajectory(points, firstPoint, indexFarthest, pointIndexsToKeep);
                RDPTrajectory(points, indexFarthest, lastPoint, pointIndexsToKeep);
            }
        }

        /**
         * Apply Radiually Distance Perpendicular to elevation angle
        */
        private static void RDPElevation(ArrayList points, int firstPoint, int lastPoint, ArrayList pointIndexsToKeep)
        {

            double maxDistance = 0; var indexFarthest = 0;

            for (int index = firstPoint; index < lastPoint; index++)
            {
                // Same recursion as RDPTrajectory, measured in the plane of time divided by 1000
                // against altitude.
                double distance = ElevationDistance((SensorsData)points[firstPoint], (SensorsData)points[lastPoint], (SensorsData)points[index]);

                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    indexFarthest = index;
                }
            }

            if (maxDistance > Constants.RDP_TOLERANCE_ELEVATION && indexFarthest != 0) // Split line only on big trajectory changes
            {
                pointIndexsToKeep.Add(indexFarthest);
                RDPElevation(points, firstPoint, indexFarthest, pointIndexsToKeep);
                RDPElevation(points, indexFarthest, lastPoint, pointIndexsToKeep);
            }
        }

        /**
         * Distance between a point and a line in the Cartesian system
         * https://en.wikipedia.org/wiki/Distance_from_a_point_to_a_line
         */
        private static double CoordinatesDistance(SensorsData A, SensorsData B, SensorsData C)
        {
            // Longitude = X
            // Latitude = Y
            // projP = A + ProjAB * (B - A)
            double projAB = ((B.gps.Longitude - A.gps.Longitude) * (C.gps.Longitude - A.gps.Longitude) + (B.gps.Latitude - A.gps.Latitude) * (C.gps.Latitude - A.gps.Latitude)) 
                / (Math.Pow(B.gps.Longitude - A.gps.Longitude, 2) + Math.Pow(B.gps.Latitude - A.gps.Latitude, 2));

            // projAB is C's projection onto AB as a fraction of its length, clamped to A below 0
            // and B above 1. Example A=(0,0), B=(2,0), C=(1,1): projAB=(2*1+0)/4=0.5, foot (1,0),
            // distance 1.
            if (projAB <= 0) // Closest A
                return Math.Sqrt(Math.Pow(Math.Abs(C.gps.Longitude - A.gps.Longitude), 2) + Math.Pow(Math.Abs(C.gps.Latitude - A.gps.Latitude), 2));
            if (projAB >= 1) // Closest B
                return Math.Sqrt(Math.Pow(Math.Abs(C.gps.Longitude - B.gps.Longitude), 2) + Math.Pow(Math.Abs(C.gps.Latitude - B.gps.Latitude), 2));

            // Distances are in raw degrees. When A and B coincide the denominator is 0, the result
            // is NaN, and NaN never beats maxDistance in the callers.
            return Math.Sqrt(
                Math.Pow(Math.Abs(C.gps.Longitude - A.gps.Longitude - (B.gps.Longitude - A.gps.Longitude) * projAB), 2) + 
                Math.Pow(Math.Abs(C.gps.Latitude - A.gps.Latitude - (B.gps.Latitude - A.gps.Latitude) * projAB), 2));
        }

        /**
         * Distance between a point and a line in the Cartesian system
         * https://en.wikipedia.org/wiki/Distance_from_a_point_to_a_line
         */
        private static double ElevationDistance(SensorsData A, SensorsData B, SensorsData C)
        {
            // Elevation = X
            // Time = Y
            // projP = A + ProjAB * (B - A)
            double projAB = ((B.time / 1000 - A.time / 1000) * (C.time / 1000 - A.time / 1000) + (B.gps.Altitude - A.gps.Altitude) * (C.gps.Altitude - A.gps.Altitude))
                / (Math.Pow(B.time / 1000 - A.time / 1000, 2) + Math.Pow(B.gps.Altitude - A.gps.Altitude, 2));

            // Example with time/1000 values A=(0,100), B=(10,100), C=(5,103): projAB=50/100=0.5,
            // distance 3, which exceeds RDP_TOLERANCE_ELEVATION and splits.
            if (projAB <= 0) // Closest A
                return Math.Sqrt(Math.Pow(Math.Abs(C.time / 1000 - A.time / 1000), 2) + Math.Pow(Math.Abs(C.gps.Altitude - A.gps.Altitude), 2));
            if (projAB >= 1) // Closest B
                return Math.Sqrt(Math.Pow(Math.Abs(C.time / 1000 - B.time / 1000), 2) + Math.Pow(Math.Abs(C.gps.Altitude - B.gps.Altitude), 2));

            return Math.Sqrt(
                Math.Pow(Math.Abs(C.time / 1000 - A.time / 1000 - (B.time / 1000 - A.time / 1000) * projAB), 2) +
                Math.Pow(Math.Abs(C.gps.Altitude - A.gps.Altitude - (B.gps.Altitude - A.gps.Altitude) * projAB), 2));
        }

        /**
        * Apply Moving average to altitude to find a smother line
        */
        public static void MovingAverage(ArrayList points)
        {
            // Tracks too short for both windows (fewer than 2 * MOVING_AVERAGE_PARAM - 1 points) are left unsmoothed.
            if (points.Count < 2 * Constants.MOVING_AVERAGE_PARAM - 1)
                return;

            // Start of the array
            for (int i = 0; i < points.Count - Constants.MOVING_AVERAGE_PARAM; i++)
            {
                // Forward pass: index i gets the mean of itself and the next P-1 altitudes, still
                // original values. With P=40 and 100 points it rewrites 0 to 59.
                double avg = 0;
                for (int j = 0; j < Constants.MOVING_AVERAGE_PARAM; j++)
                {
                    avg += ((SensorsData)points[i+j]).gps.Altitude;
                }
                avg /= Constants.MOVING_AVERAGE_PARAM;
                ((SensorsData)points[i]).gps.Altitude = avg;
            }

            // End of the array
            for (int i = points.Count-1; i > points.Count - Constants.MOVING_AVERAGE_PARAM - 1; i--)
            {
                // Backward pass rewrites 99 down to 60 from each point and the P-1 before it, so
                // windows reach into values the forward pass already smoothed.
                double avg = 0;
                for (int j = 0; j < Constants.MOVING_AVERAGE_PARAM; j++)
                {
                    // The lowest index read is Count-2P+1, which the length check keeps at 0 or
                    // more.
                    avg += ((SensorsData)points[i - j]).gps.Altitude;
                }
                avg /= Constants.MOVING_AVERAGE_PARAM;
                ((SensorsData)points[i]).gps.Altitude = avg;
            }
        }

        /// <summary>
        /// Bubble sort over boxed int indices that also drops equal neighbours. Example [0,9,4,4]:
        /// pass one swaps to [0,4,4,9], and pass two removes a 4, giving [0,4,9].
        /// </summary>
        private static void Sort(ArrayList list)
        {
            object t;
            int n = list.Count;
            bool swapped = true;

            while (swapped)
            {
                swapped = false;
                for (int i = 0; i < n - 1; i ++)
                {
                    if ((int)list[i] > (int)list[i+1])
                    {
                        t = list[i + 1];
                        list[i + 1] = list[i];
                        list[i] = t;
                        swapped = true;
                    } else if ((int)list[i] == (int)list[i + 1])
                    {
                        // Stepping i back re-checks this position against its new neighbour; the
                        // closing pass without swaps compares every adjacent pair.
                        list.RemoveAt(i);
                        n--;
                        i--;
                    }
                }
            }
        }

        /**
         * Distance between coordinates in degrees
         * https://en.wikipedia.org/wiki/Great-circle_distance
        */
        public static double GPSCoordsDistanceKM(SensorsData previous, SensorsData current)
        {
            // Haversine: one degree of latitude gives c≈0.017453 and about 111.1 km.
            double dLon = (current.gps.Longitude - previous.gps.Longitude) * Constants.DEGREES_TO_RAD;
            double dLat = (current.gps.Latitude - previous.gps.Latitude) * Constants.DEGREES_TO_RAD;

            double a = Math.Pow(Math.Sin(dLat / 2), 2) +
                    Math.Cos(previous.gps.Latitude * Constants.DEGREES_TO_RAD) * Math.Cos(current.gps.Latitude * Constants.DEGREES_TO_RAD) *
                    Math.Pow(Math.Sin(dLon / 2), 2);
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return 6367 * c; // 6367 Km is the approximate radius of the Earth
        }

        /**
         * Angle between coordinates in degrees
         * https://www.mathsisfun.com/algebra/trig-finding-angle-right-triangle.html
         * https://gamedev.stackexchange.com/questions/14602/what-are-atan-and-atan2-used-for-in-games/14615
        */
        private static int GPSCoordsAngleDegrees(SensorsData previous, SensorsData current, SensorsData next)
        {
            double[] a = { current.gps.Longitude - previous.gps.Longitude, current.gps.Latitude - previous.gps.Latitude };
            double[] b = { current.gps.Longitude - next.gps.Longitude,     current.gps.Latitude - next.gps.Latitude     };

            double angle = Math.Acos((a[0] * b[0] + a[1] * b[1]) / Math.Sqrt((a[0] * a[0] + a[1] * a[1]) * (b[0] * b[0] + b[1] * b[1])));

            // a runs from previous to current and b from next to current, so a straight path gives
            // acos 180 and a result of 0. For (0,0),(1,0),(1,1), b=(0,-1), the dot product is 0
            // and the result is 90. Left and right turns give equal values.
            return (int)(180-angle * Constants.RAD_TO_DEGREES);
        }



        /**
         * Identification of segments
        */
        public static ArrayList SegmentIdentification(ArrayList coordinatesPoints)
        {

            if (coordinatesPoints == null)
                return null;

            ArrayList returnSegments = new ArrayList();
            
            // N points give N-1 straights interleaved with N-2 curves at interior points: 4 points
            // give straight, curve, straight, curve, straight.
            for (int i = 1; i < coordinatesPoints.Count; i++)
            {
                

                SensorsData previous = (SensorsData)coordinatesPoints[i - 1];
                SensorsData current = (SensorsData)coordinatesPoints[i];

                // Line segment from current and next (before degradation)
                LineSegment firstSegment = new LineSegment();
                firstSegment.CurrentTrajectory = LineSegment.Trajectory.Straight;
                // Read before len is added, so this is the distance at the segment's start.
                firstSegment.DistanceTraveled = distanceFromStart;

                var len = GPSCoordsDistanceKM(previous, current);
                firstSegment.Length = len;

                var timediff = current.gps.TimeUTC.Subtract(previous.gps.TimeUTC);
                // Days of the time difference are ignored; milliseconds count, so points less
                // than a second apart still give a finite speed. Example: 0.1 km in 10 s gives
                // 100 m / 10 s * 3.6 = 36 km/h.
                firstSegment.Velocity = (int)( (len * 1000) / (timediff.Seconds + timediff.Minutes * 60 + timediff.Hours * 3600 + timediff.Milliseconds / 1000.0) * 3.6 );

                // Elevation and rate calculation
                double rate = ( (current.gps.Altitude - previous.gps.Altitude) / (len * 1000) ) * 100.0;

                // The rate is grade in percent: a rise of 2 over 0.5 km gives 2/500*100=0.4, which
                // is Up. Within tolerance the rate is zeroed and CurrentElevation is left
                // unassigned.
                if (rate < -Constants.ELEVATION_PERCENTAGE_TOLERANCE) // Down (-0.2% / 20 mts)
                    firstSegment.CurrentElevation = LineSegment.Elevation.Down;
                else if (rate > Constants.ELEVATION_PERCENTAGE_TOLERANCE) // Up (+0.2% / 20 mts)
                    firstSegment.CurrentElevation = LineSegment.Elevation.Up;
                else
                    rate = 0;

                firstSegment.ElevationRate = rate;
                firstSegment.MinSpeed = 50;
                distanceFromStart += len;
                returnSegments.Add(firstSegment);

                if (i < coordinatesPoints.Count -1 ) // Next Road { curve + straight }
                {
                    // Line segment from next and next next 
                    // Trajectory angle from current, next and after 
                    //https://math.stackexchange.com/questions/20769/calculate-the-angle-created-by-3-points

                    // Calculation for next
                    LineSegment secondSegment = new LineSegment();
                    secondSegment.CurrentTrajectory = LineSegment.Trajectory.Curve;
                    // Uses the GPS speed at current and sets no Length. Its DistanceTraveled
                    // already includes the preceding straight.
                    secondSegment.Velocity = (int)current.gps.SpeedKMH;
                    secondSegment.DistanceTraveled = distanceFromStart;

                    SensorsData next = (SensorsData)coordinatesPoints[i + 1];

                    secondSegment.TrajectoryAngle = GPSCoordsAngleDegrees(previous, current, next);
                    secondSegment.MinSpeed = 40;
                    returnSegments.Add(secondSegment);
                }
            }

            return returnSegments;
        }
    }
}
