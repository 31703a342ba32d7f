using System;
using System.Collections.Generic;

namespace WeavePath
{
    /// <summary>
    /// Weave-path geometry for the weld node. A pose is double[6] = x, y, z (mm), rx, ry, rz (degrees).
    /// Rotation convention: R = Rz(rz)·Ry(ry)·Rx(rx) (turn about the fixed X, then Y, then Z axis), and
    /// the tool's approach axis is a = R·z. At a point of a path with unit tangent T, left is
    /// L = normalize(T×a) and up is U = T×L (for T = +x and a = −z: L = +y, U = +z).
    /// A layer offset [X, Z, Ry, Rz, Path Ry] moves a pose by X·L + Z·U and turns it to
    /// Rot(L, Path Ry)·R·RotY(Ry)·RotZ(Rz); all zeros leave the pose as taught.
    /// A zigzag has vertices i = 0..n spread evenly by arc length from start to end, at most step/2
    /// apart (step when the width is 0), each moved width/2 to the left (even i) or right (odd i).
    /// </summary>
    public class WeavePathAPI
    {
        // Arc-length table entries per curve segment.
        private const int Samples = 1000;

        /// <summary>
        /// Takes the arc through prev, target and next and returns, with the layer offset applied, the
        /// start (prev), the point halfway along the arc from prev to target, and the target.
        /// </summary>
        public (double[] current, double[] interpolated, double[] target) Offset_Point_Arc_new(double[] prev, double[] target, double[] next, double[] ml5)
        {
            double length;
            Func<double, (double[] p, double[] t, double[] q)> arc = Arc(prev, target, next, out length);
            return (Pose(arc(0), ml5, 0), Pose(arc(length / 2), ml5, 0), Pose(arc(length), ml5, 0));
        }

        /// <summary>
        /// True when prev, target and next lie in a line (two of them the same included), so that
        /// no arc runs through them: the angle at prev between the other two is within 1e-6 rad of
        /// 0 or 180 degrees.
        /// </summary>
        public bool In_Line(double[] prev, double[] target, double[] next)
        {
            double[] u = { target[0] - prev[0], target[1] - prev[1], target[2] - prev[2] };
            double[] v = { next[0] - prev[0], next[1] - prev[1], next[2] - prev[2] };
            double[] w = Cross(u, v);
            return Dot(w, w) <= 1e-12 * Dot(u, u) * Dot(v, v);
        }

        /// <summary>
        /// Zigzag along the arc from prev to target on the circle through prev, target and next,
        /// with the layer offset applied. Vertex 0 is the left vertex at prev.
        /// </summary>
        public List<double[]> MultiLayer_Zigzag_Circle_new(double[] prev, double[] target, double[] next, float width, float step, double[] ml5)
        {
            double length;
            Func<double, (double[] p, double[] t, double[] q)> arc = Arc(prev, target, next, out length);
            return Zigzag(arc, length, width, step, ml5);
        }

        /// <summary>
        /// Zigzag along a Catmull-Rom spline through all the points (end points doubled), with the
        /// layer offset applied. Vertex 0 is the left vertex at the first point.
        /// </summary>
        public List<double[]> MultiLayer_Zigzag_Spline(List<double[]> points, float width, float step, double[] ml)
        {
            int m = points.Count - 1;
            Func<double, double[]> position = f =>
            {
                int j = Math.Min((int)(f * m), m - 1);
                double t = f * m - j;
                double[] p0 = points[Math.Max(j - 1, 0)], p1 = points[j], p2 = points[j + 1], p3 = points[Math.Min(j + 2, m)];
                double[] p = new double[3];
                for (int k = 0; k < 3; k++)
                {
                    p[k] = 0.5 * (2 * p1[k] + (p2[k] - p0[k]) * t + (2 * p0[k] - 5 * p1[k] + 4 * p2[k] - p3[k]) * t * t
                        + (3 * p1[k] - p0[k] - 3 * p2[k] + p3[k]) * t * t * t);
                }
                return p;
            };
            Func<double, double[]> rotation = f =>
            {
                int j = Math.Min((int)(f * m), m - 1);
                return Slerp(Rotation(points[j]), Rotation(points[j + 1]), f * m - j);
            };
            double length;
            Func<double, (double[] p, double[] t, double[] q)> spline = ByLength(position, rotation, Samples * m, out length);
            return Zigzag(spline, length, width, step, ml);
        }

        // The arc from prev to target that does not pass next, walked by arc length.
        private static Func<double, (double[] p, double[] t, double[] q)> Arc(double[] prev, double[] target, double[] next, out double length)
        {
            double[] p0 = { prev[0], prev[1], prev[2] }, p1 = { target[0], target[1], target[2] }, p2 = { next[0], next[1], next[2] };
            double[] u = Lin(1, p1, -1, p0), v = Lin(1, p2, -1, p0), w = Cross(u, v);
            double[] c = Lin(1, p0, 0.5 / Dot(w, w), Lin(Dot(u, u), Cross(v, w), Dot(v, v), Cross(w, u)));
            double[] r0 = Lin(1, p0, -1, c), r1 = Lin(1, p1, -1, c), n = Unit(w);
            double sweep = Math.Atan2(Dot(Cross(r0, r1), n), Dot(r0, r1));
            if (sweep <= 0)
            {
                sweep += 2 * Math.PI;
            }
            double[] q0 = Rotation(prev), q1 = Rotation(target);
            return ByLength(f => Lin(1, c, 1, Rotate(AxisAngle(n, f * sweep * 180 / Math.PI), r0)), f => Slerp(q0, q1, f), Samples, out length);
        }

        // Turns a curve with parameter f in [0, 1] into one walked by arc length s in [0, length]:
        // position, unit tangent and rotation at s. The tangent is a central difference, so the
        // position must also be defined just outside [0, 1].
        private static Func<double, (double[] p, double[] t, double[] q)> ByLength(Func<double, double[]> position, Func<double, double[]> rotation, int n, out double length)
        {
            double[] s = new double[n + 1];
            for (int k = 1; k <= n; k++)
            {
                double[] d = Lin(1, position((double)k / n), -1, position((double)(k - 1) / n));
                s[k] = s[k - 1] + Math.Sqrt(Dot(d, d));
            }
            length = s[n];
            return at =>
            {
                int k = Array.BinarySearch(s, at);
                k = Math.Clamp(k < 0 ? ~k - 1 : k, 0, n - 1);
                double f = (k + (at - s[k]) / (s[k + 1] - s[k])) / n;
                double[] tangent = Unit(Lin(1, position(f + 1e-6), -1, position(f - 1e-6)));
                return (position(f), tangent, rotation(f));
            };
        }

        // Vertices i = 0..n evenly spread by arc length, even i moved width/2 to the left, odd i to the right.
        private static List<double[]> Zigzag(Func<double, (double[] p, double[] t, double[] q)> path, double length, double width, double step, double[] ml)
        {
            int n = Math.Max(1, (int)Math.Ceiling(length / (width == 0 ? step : step / 2)));
            List<double[]> vertices = new List<double[]>();
            for (int i = 0; i <= n; i++)
            {
                vertices.Add(Pose(path(i * length / n), ml, (i % 2 == 0 ? 0.5 : -0.5) * width));
            }
            return vertices;
        }

        // The pose at a path point with the layer offset [X, Z, Ry, Rz, Path Ry] and a sideways shift.
        private static double[] Pose((double[] p, double[] t, double[] q) at, double[] ml, double side)
        {
            double[] left = Unit(Cross(at.t, Rotate(at.q, new double[] { 0, 0, 1 })));
            double[] up = Cross(at.t, left);
            double[] p = Lin(1, Lin(1, at.p, ml[0] + side, left), ml[1], up);
            double[] q = Mul(Mul(Mul(AxisAngle(left, ml[4]), at.q), AxisAngle(new double[] { 0, 1, 0 }, ml[2])), AxisAngle(new double[] { 0, 0, 1 }, ml[3]));
            // Rotation matrix entries R00, R10, R20, R21, R22 of the unit quaternion w, x, y, z.
            double r00 = 1 - 2 * (q[2] * q[2] + q[3] * q[3]), r10 = 2 * (q[1] * q[2] + q[0] * q[3]);
            double r20 = 2 * (q[1] * q[3] - q[0] * q[2]), r21 = 2 * (q[2] * q[3] + q[0] * q[1]), r22 = 1 - 2 * (q[1] * q[1] + q[2] * q[2]);
            double deg = 180 / Math.PI;
            return new double[] { p[0], p[1], p[2], Math.Atan2(r21, r22) * deg, Math.Asin(Math.Clamp(-r20, -1, 1)) * deg, Math.Atan2(r10, r00) * deg };
        }

        // Quaternion w, x, y, z of a pose's rx, ry, rz: Rz·Ry·Rx.
        private static double[] Rotation(double[] pose)
        {
            return Mul(Mul(AxisAngle(new double[] { 0, 0, 1 }, pose[5]), AxisAngle(new double[] { 0, 1, 0 }, pose[4])), AxisAngle(new double[] { 1, 0, 0 }, pose[3]));
        }

        // Quaternion of a turn by deg degrees about a unit axis.
        private static double[] AxisAngle(double[] axis, double deg)
        {
            double h = deg * Math.PI / 360;
            return new double[] { Math.Cos(h), axis[0] * Math.Sin(h), axis[1] * Math.Sin(h), axis[2] * Math.Sin(h) };
        }

        private static double[] Mul(double[] a, double[] b)
        {
            return new double[]
            {
                a[0] * b[0] - a[1] * b[1] - a[2] * b[2] - a[3] * b[3],
                a[0] * b[1] + a[1] * b[0] + a[2] * b[3] - a[3] * b[2],
                a[0] * b[2] - a[1] * b[3] + a[2] * b[0] + a[3] * b[1],
                a[0] * b[3] + a[1] * b[2] - a[2] * b[1] + a[3] * b[0]
            };
        }

        // Turns vector v by the unit quaternion q: v + 2w(u×v) + 2u×(u×v), u = x, y, z.
        private static double[] Rotate(double[] q, double[] v)
        {
            double[] u = { q[1], q[2], q[3] };
            double[] uv = Cross(u, v);
            return Lin(1, Lin(1, v, 2 * q[0], uv), 2, Cross(u, uv));
        }

        // Shortest turn from a to b, fraction t; nearly equal rotations are blended linearly.
        private static double[] Slerp(double[] a, double[] b, double t)
        {
            double d = Dot(a, b);
            double sign = d < 0 ? -1 : 1;
            double angle = Math.Acos(Math.Min(Math.Abs(d), 1));
            if (angle < 1e-9)
            {
                return Unit(Lin(1 - t, a, sign * t, b));
            }
            return Lin(Math.Sin((1 - t) * angle) / Math.Sin(angle), a, sign * Math.Sin(t * angle) / Math.Sin(angle), b);
        }

        // ka·a + kb·b for vectors of any length.
        private static double[] Lin(double ka, double[] a, double kb, double[] b)
        {
            double[] r = new double[a.Length];
            for (int i = 0; i < r.Length; i++)
            {
                r[i] = ka * a[i] + kb * b[i];
            }
            return r;
        }

        private static double Dot(double[] a, double[] b)
        {
            double d = 0;
            for (int i = 0; i < a.Length; i++)
            {
                d += a[i] * b[i];
            }
            return d;
        }

        private static double[] Unit(double[] a)
        {
            return Lin(1 / Math.Sqrt(Dot(a, a)), a, 0, a);
        }

        private static double[] Cross(double[] a, double[] b)
        {
            return new double[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
        }
    }
}
