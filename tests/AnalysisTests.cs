/*
 * Checks the track analysis piece by piece on tracks built in code. It covers loading a CSV log
 * through Processing, point reduction by RDPSimplification, altitude smoothing, splitting into
 * straight and curve segments, GPS distance and time parsing, and the throttle optimization over
 * hand-made segments. Point and Track build SensorsData whose log time and GPS time advance
 * together. That lets the expected distances, speeds and grades be worked out from Step and the
 * chosen altitudes.
 */
using System;
using System.Collections;
using TrackOptimizer.Analysis;
using Xunit;

namespace Tests
{
    /// <summary>The rules that the analysis rests on.</summary>
    public class AnalysisTests
    {
        /// <summary>
        /// A power of two, so i * Step is exact in a double and the built coordinates carry no
        /// rounding; along a meridian one Step is 111.125 / 1024 km, near 108.5 m, by the distance
        /// test below.
        /// </summary>
        const double Step = 0.0009765625; // 2^-10 degrees, about 0.1 km

        /// <summary>
        /// The first argument is the log time in milliseconds and the GPS time is the same offset
        /// from a fixed start, so both clocks agree; the other GPSData arguments are the same for
        /// every point.
        /// </summary>
        static SensorsData Point(int seconds, double lat, double lon, double alt)
        {
            DateTime time = new DateTime(2026, 5, 1, 10, 0, 0).AddSeconds(seconds);
            return new SensorsData(seconds * 1000, new GPSData(0, lat, lon, 36.6, time, alt, 1));
        }

        /// <summary>A track of n points, a second apart, from the position and altitude of each index.</summary>
        static ArrayList Track(int n, Func<int, double> lat, Func<int, double> lon, Func<int, double> alt)
        {
            ArrayList track = new ArrayList();
            for (int i = 0; i < n; i++)
            {
                track.Add(Point(i, lat(i), lon(i), alt(i)));
            }
            return track;
        }

        [Fact]
        public void LoadingSkipsRowsWithAnEmptyFieldTooFewColumnsOrABadNumber()
        {
            string card = Card.New();
            Processing processing = new Processing();
            // Each extra row has latitude 10 amid a ride near 60. The first has an empty time
            // field, the second only 12 of the 14 columns, and the third a word for its altitude.
            // A loaded one would lie some fifty degrees off the track, stay among the simplified
            // points and fail the check below.
            processing.FilePath = Card.WriteLog(card, "ride.csv", 300,
                "11100,90.0,,10.0,24.0,20.0,36.0,1.0,0,0,0,0,0,0",
                "11200,90.0,2026-05-01 10:00:11.200,10.0,24.0,20.0,36.0,1.0,0,0,0,0",
                "11300,90.0,2026-05-01 10:00:11.300,10.0,24.0,twenty,36.0,1.0,0,0,0,0,0,0");
            processing.Run();

            foreach (SensorsData point in (ArrayList)processing.Results["simplified"])
            {
                Assert.True(point.gps.Latitude > 59, "row at " + point.time + " ms was loaded");
            }
        }

        [Fact]
        public void SimplificationKeepsTheEndsCornersAndHillsOnceInTrackOrder()
        {
            // Two points give null rather than a list.
            Assert.Null(AnalysisIdentGPS.RDPSimplification(Track(2, i => 0, i => i * Step, i => 0)));

            // Equal latitude and altitude put every inner point on the line between the ends, so
            // only the two ends are kept.
            ArrayList straight = Track(20, i => 60, i => 24 + i * Step, i => 10);
            Assert.Equal(new ArrayList { straight[0], straight[19] }, AnalysisIdentGPS.RDPSimplification(straight));

            // Indices 0 to 10 run east and 10 to 20 run north, so index 10 is the only corner.
            ArrayList corner = Track(21, i => Math.Max(0, i - 10) * Step, i => Math.Min(i, 10) * Step, i => 10);
            Assert.Equal(new ArrayList { corner[0], corner[10], corner[20] }, AnalysisIdentGPS.RDPSimplification(corner));

            // The path is straight but altitude peaks at index 15 (50 m, against -25 m and 25 m at
            // the ends), so a height change alone must keep a point; other points may be kept too,
            // so only the peak and the ends are checked.
            ArrayList hill = Track(21, i => 0, i => i * Step, i => 50 - 5 * Math.Abs(i - 15));
            ArrayList kept = AnalysisIdentGPS.RDPSimplification(hill);
            Assert.Contains(hill[15], kept.ToArray());
            Assert.Equal(hill[0], kept[0]);
            Assert.Equal(hill[20], kept[kept.Count - 1]);

            // The corner and the hill top fall on the same index, which must appear once, between
            // the ends.
            ArrayList both = Track(21, i => Math.Max(0, i - 10) * Step, i => Math.Min(i, 10) * Step, i => 50 - 5 * Math.Abs(i - 10));
            Assert.Equal(new ArrayList { both[0], both[10], both[20] }, AnalysisIdentGPS.RDPSimplification(both));
        }

        [Fact]
        public void MovingAverageSmoothsOnlyTracksLongEnoughForBothWindows()
        {
            // Altitude equals the index, and any average over consecutive indices equals their
            // middle, so an untouched track keeps altitude i; tracks of 39 and 60 points stay as
            // they are.
            ArrayList shortTrack = Track(39, i => 0, i => i * Step, i => i);
            AnalysisIdentGPS.MovingAverage(shortTrack);
            Assert.Equal(38, ((SensorsData)shortTrack[38]).gps.Altitude);

            ArrayList middleTrack = Track(60, i => 0, i => i * Step, i => i);
            AnalysisIdentGPS.MovingAverage(middleTrack);
            for (int i = 0; i < middleTrack.Count; i++)
            {
                Assert.Equal(i, ((SensorsData)middleTrack[i]).gps.Altitude);
            }

            // At 100 points both ends change: 19.5 at index 0 and 79.5 at index 99 equal the means
            // of indices 0 to 39 and 60 to 99, so the ends take averages from inside the track.
            ArrayList track = Track(100, i => 0, i => i * Step, i => i);
            AnalysisIdentGPS.MovingAverage(track);
            Assert.Equal(19.5, ((SensorsData)track[0]).gps.Altitude);
            Assert.Equal(79.5, ((SensorsData)track[99]).gps.Altitude);
        }

        [Fact]
        public void SegmentsAlternateStraightAndCurveWithElevationSpeedAndAngle()
        {
            double[] altitudes = { 0, 10, 0, 0.1, 0.1 };
            // Five points one Step apart northward; Track spaces them a second apart and the loop
            // adds 9 * i seconds, so consecutive points are 10 s apart.
            ArrayList track = Track(5, i => i * Step, i => 0, i => altitudes[i]);
            for (int i = 0; i < track.Count; i++)
            {
                ((SensorsData)track[i]).gps.TimeUTC = ((SensorsData)track[i]).gps.TimeUTC.AddSeconds(9 * i);
            }
            ArrayList segments = AnalysisIdentGPS.SegmentIdentification(track);

            // n points give n - 1 straights with a curve between each pair, 2n - 3 segments: 7
            // here, with the straights at even positions.
            Assert.Equal(2 * 5 - 3, segments.Count);
            for (int s = 0; s < segments.Count; s++)
            {
                LineSegment segment = (LineSegment)segments[s];
                Assert.Equal(s % 2 == 0 ? LineSegment.Trajectory.Straight : LineSegment.Trajectory.Curve, segment.CurrentTrajectory);
            }
            LineSegment up = (LineSegment)segments[0], curve = (LineSegment)segments[1];
            LineSegment down = (LineSegment)segments[2], flat = (LineSegment)segments[4];
            Assert.Equal(LineSegment.Elevation.Up, up.CurrentElevation);
            // Grade in percent: a 10 m rise over a Length of about 0.1085 km gives about 9.2.
            Assert.Equal(10 / (up.Length * 1000) * 100, up.ElevationRate, 9);
            Assert.Equal(LineSegment.Elevation.Down, down.CurrentElevation);
            // The last rise, 0.1 m between points 2 and 3, counts as no elevation with a zero
            // rate.
            Assert.Equal(LineSegment.Elevation.None, flat.CurrentElevation);
            Assert.Equal(0, flat.ElevationRate);
            // A straight's speed is its metres over the 10 s step times 3.6 for km/h, truncated:
            // about 39; the curve instead reads 36.
            Assert.Equal((int)(up.Length * 1000 / 10 * 3.6), up.Velocity);
            Assert.Equal(36, curve.Velocity);
            // Consecutive straights differ in DistanceTraveled by one step length, and the curve
            // between them carries the same value as the straight after it.
            Assert.Equal(up.Length, down.DistanceTraveled - up.DistanceTraveled, 9);
            Assert.Equal(down.DistanceTraveled, curve.DistanceTraveled);
            // Points on one meridian make no turn, so the angle is 0.
            Assert.Equal(0, curve.TrajectoryAngle);

            // East one Step, then north one Step, gives a 90 degree turn at the middle point, read
            // from the single curve.
            ArrayList turn = Track(3, i => Math.Max(0, i - 1) * Step, i => Math.Min(i, 1) * Step, i => 0);
            Assert.Equal(90, ((LineSegment)AnalysisIdentGPS.SegmentIdentification(turn)[1]).TrajectoryAngle);

            ArrayList quick = Track(2, i => 0, i => i * Step, i => 0);
            ((SensorsData)quick[1]).gps.TimeUTC = ((SensorsData)quick[0]).gps.TimeUTC.AddMilliseconds(500);
            LineSegment halfSecond = (LineSegment)AnalysisIdentGPS.SegmentIdentification(quick)[0];
            Assert.Equal((int)(halfSecond.Length * 1000 / 0.5 * 3.6), halfSecond.Velocity);
        }

        [Fact]
        public void DistanceAndTimeOfGpsPoints()
        {
            // One degree of latitude is 111.125 km; at latitude 60 a degree of longitude is about
            // half that, since cos 60° = 0.5, checked to one decimal.
            Assert.Equal(111.125, AnalysisIdentGPS.GPSCoordsDistanceKM(Point(0, 60, 24, 0), Point(1, 61, 24, 0)), 3);
            Assert.Equal(55.562, AnalysisIdentGPS.GPSCoordsDistanceKM(Point(0, 60, 24, 0), Point(1, 60, 25, 0)), 1);

            // The time string is parsed with its milliseconds; without a fraction part the time is
            // left as DateTime.MinValue.
            GPSData read = new GPSData(0, 60, 24, 36, "2026-05-01 10:02:03.045", 10, 1);
            Assert.Equal(new DateTime(2026, 5, 1, 10, 2, 3, 45), read.TimeUTC);
            Assert.Equal(DateTime.MinValue, new GPSData(0, 60, 24, 36, "2026-05-01 10:02:03", 10, 1).TimeUTC);
        }

        [Fact]
        public void OptimizationStopsAtTheEndOfTheRideWithTheThrottleWithinItsRange()
        {
            // A 1 km straight, a curve at 1 km and a 1 km straight at a 3 percent grade make 2 km
            // in all. The run must stop within 30 m short of 2 km, use fewer than 200 steps with a
            // throttle from 0 to 1 at each, and keep its three result arrays aligned.
            LineSegment first = new LineSegment { Length = 1.0, MinSpeed = 50 };
            LineSegment curve = new LineSegment { CurrentTrajectory = LineSegment.Trajectory.Curve, DistanceTraveled = 1.0, MinSpeed = 40 };
            LineSegment last = new LineSegment { Length = 1.0, DistanceTraveled = 1.0, ElevationRate = 3, MinSpeed = 50 };
            Optimization optimization = new Optimization(new ArrayList { first, curve, last });
            optimization.Run();

            Assert.InRange(optimization.Accelerator.Length, 1, 199);
            Assert.Equal(optimization.Accelerator.Length, optimization.Speed.Length);
            Assert.Equal(optimization.Accelerator.Length, optimization.Consumption.Length);
            Assert.InRange(2.0 - optimization.Distance, 0, 0.03);
            foreach (double throttle in optimization.Accelerator)
            {
                Assert.InRange(throttle, 0, 1);
            }
        }
    }
}
