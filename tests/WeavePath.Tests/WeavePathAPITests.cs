using System;
using System.Collections.Generic;
using Xunit;

namespace WeavePath.Tests
{
    public class WeavePathAPITests
    {
        // Quarter circle of radius 100 about the origin in the XY plane, torch pointing down (a = −z);
        // the turn about z runs from 0 at prev to 90 at target.
        private static readonly double[] Prev = { 100, 0, 0, 180, 0, 0 };
        private static readonly double[] Target = { 0, 100, 0, 180, 0, 90 };
        private static readonly double[] Next = { -100, 0, 0, 180, 0, 90 };

        // Straight seam along +x, 20 mm long, torch pointing down.
        private static readonly List<double[]> Seam = new List<double[]>
        {
            new double[] { 0, 0, 0, 180, 0, 0 },
            new double[] { 10, 0, 0, 180, 0, 0 },
            new double[] { 20, 0, 0, 180, 0, 0 }
        };

        private static void AssertPose(double[] expected, double[] actual, double tolerance = 1e-6)
        {
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(expected[i], actual[i], tolerance);
            }
            for (int i = 3; i < 6; i++)
            {
                Assert.Equal(0, Math.IEEERemainder(expected[i] - actual[i], 360), tolerance);
            }
        }

        // Point on the radius 100 circle about the origin at the given angle, torch down.
        private static double[] Polar(double deg)
        {
            return new double[] { 100 * Math.Cos(deg * Math.PI / 180), 100 * Math.Sin(deg * Math.PI / 180), 0, 180, 0, 0 };
        }

        // --- Arc (WeldArcScript, width 0) ---

        [Fact]
        public void Arc_ZeroOffsets_ReturnsPrevTargetAndMidArcPoint()
        {
            WeavePathAPI wp = new WeavePathAPI();
            double[] current_point, interpolated_point, target_point;

            (current_point, interpolated_point, target_point) = wp.Offset_Point_Arc_new(Prev, Target, Next, new double[5]);

            AssertPose(Prev, current_point);
            AssertPose(Target, target_point);
            // On the circle, halfway between prev (0°) and target (90°), turned halfway.
            double h = 100 * Math.Sqrt(0.5);
            AssertPose(new double[] { h, h, 0, 180, 0, 45 }, interpolated_point);
        }

        [Fact]
        public void Arc_XAndZOffsets_MoveLeftAndUpByThatMuch()
        {
            (double[] current, double[] interpolated, double[] target) = new WeavePathAPI().Offset_Point_Arc_new(Prev, Target, Next, new double[] { 5, 3, 0, 0, 0 });

            // Travelling counter-clockwise with the torch down, left points to the centre and up is +z.
            AssertPose(new double[] { 95, 0, 3, 180, 0, 0 }, current);
            AssertPose(new double[] { 0, 95, 3, 180, 0, 90 }, target);
            double h = 95 * Math.Sqrt(0.5);
            AssertPose(new double[] { h, h, 3, 180, 0, 45 }, interpolated);
        }

        [Fact]
        public void Arc_MoreThanHalfCircle_InterpolatesOnTheSweepThatAvoidsNext()
        {
            double[] prev = Polar(0), target = Polar(200), next = Polar(300);

            (double[] _, double[] interpolated, double[] target_point) = new WeavePathAPI().Offset_Point_Arc_new(prev, target, next, new double[5]);

            AssertPose(target, target_point);
            AssertPose(Polar(100), interpolated);
        }

        // --- Zigzag on the arc (WeldArcScript, width > 0) ---

        [Fact]
        public void CircleZigzag_AlternatesInsideOutsideHalfStepApartAlongArc()
        {
            List<double[]> vertices = new List<double[]>();
            vertices.AddRange(new WeavePathAPI().MultiLayer_Zigzag_Circle_new(Prev, Target, Next, 2f, 4f, new double[5]));

            // Arc length 50π ≈ 157.08 in half steps of at most 2: 79 intervals, 80 vertices.
            Assert.Equal(80, vertices.Count);
            for (int i = 0; i < vertices.Count; i++)
            {
                double[] v = vertices[i];
                // Even = left = inside (radius 99), odd = right = outside (101), evenly spread from 0° to 90°.
                Assert.Equal(i % 2 == 0 ? 99 : 101, Math.Sqrt(v[0] * v[0] + v[1] * v[1]), 1e-6);
                Assert.Equal(i * 90.0 / 79, Math.Atan2(v[1], v[0]) * 180 / Math.PI, 1e-6);
                Assert.Equal(0, v[2], 1e-6);
            }
        }

        // --- Spline (WeldSplineScript) ---

        [Fact]
        public void Spline_CurvedSeamWithLayerOffset_FollowsCatmullRomOffsetAndTurnsEveryVertex()
        {
            // An arch of four points, torch down, turned -20 about z on the first half and +20 on the
            // second. Its length is about 65.05, so step 7 gives 10 intervals.
            List<double[]> seam = new List<double[]>
            {
                new double[] { -30, 0, 0, 180, 0, -20 },
                new double[] { -10, 10, 0, 180, 0, -20 },
                new double[] { 10, 10, 0, 180, 0, 20 },
                new double[] { 30, 0, 0, 180, 0, 20 }
            };

            List<double[]> vertices = new WeavePathAPI().MultiLayer_Zigzag_Spline(seam, 0f, 7f, new double[] { 1.5, 1, 10, 0, 0 });

            Assert.Equal(11, vertices.Count);
            // At the ends the tangent runs along the end chords (2, 1)/sqrt5 and (2, -1)/sqrt5, so
            // left is (-1, 2)/sqrt5 and (1, 2)/sqrt5, and up is +z. Ry 10 on a torch pointing down
            // reads as ry -10.
            double d = 1.5 / Math.Sqrt(5);
            AssertPose(new double[] { -30 - d, 2 * d, 1, 180, -10, -20 }, vertices[0]);
            AssertPose(new double[] { 30 + d, 2 * d, 1, 180, -10, 20 }, vertices[10]);
            // The middle vertex lies, by symmetry, at the Catmull-Rom point (9(P1 + P2) - (P0 + P3))/16
            // = (0, 11.25, 0), where the tangent is +x and the turn about z is halfway.
            AssertPose(new double[] { 0, 12.75, 1, 180, -10, 0 }, vertices[5]);
        }

        [Fact]
        public void InLine_TellsPointsInALineFromPointsOnAnArc()
        {
            WeavePathAPI wp = new WeavePathAPI();

            Assert.True(wp.In_Line(Seam[0], Seam[1], Seam[2]));
            // In a line, though the doubles of these decimals are not exactly.
            Assert.True(wp.In_Line(new double[] { 0.1, 0.2, 0.3 }, new double[] { 0.3, 0.6, 0.9 }, new double[] { 0.7, 1.4, 2.1 }));
            Assert.False(wp.In_Line(Prev, Target, Next));
        }
    }
}
