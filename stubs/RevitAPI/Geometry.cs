// Stand-in for the Revit API (Autodesk.Revit.DB geometry), not Revit: points, transforms, bound lines and
// curve loops with real vector maths. Internal units are feet, as in Revit. Written from TelbeMex's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class APIObject
    {
        public bool IsReadOnly { get; internal set; }
    }

    public class XYZ
    {
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static XYZ BasisZ { get; } = new XYZ(0, 0, 1);
        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public XYZ Add(XYZ o) => new XYZ(X + o.X, Y + o.Y, Z + o.Z);
        public XYZ Subtract(XYZ o) => new XYZ(X - o.X, Y - o.Y, Z - o.Z);
        public XYZ Multiply(double k) => new XYZ(X * k, Y * k, Z * k);
        public XYZ Negate() => new XYZ(-X, -Y, -Z);
        public double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        public double GetLength() => Math.Sqrt(DotProduct(this));
        public double DistanceTo(XYZ o) => Subtract(o).GetLength();
        public bool IsZeroLength() => GetLength() < 1e-9;

        /// <summary>A zero vector stays zero.</summary>
        public XYZ Normalize()
        {
            double l = GetLength();
            return l < 1e-12 ? this : Multiply(1.0 / l);
        }

        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
        public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);
        public static XYZ operator *(XYZ a, double k) => a.Multiply(k);
    }

    public class Transform : APIObject
    {
        internal Transform(XYZ origin, XYZ bx, XYZ by, XYZ bz) { Origin = origin; BasisX = bx; BasisY = by; BasisZ = bz; }

        internal XYZ Origin { get; }
        public XYZ BasisX { get; }
        internal XYZ BasisY { get; }
        internal XYZ BasisZ { get; }

        public static Transform CreateTranslation(XYZ v) => new Transform(v, new XYZ(1, 0, 0), new XYZ(0, 1, 0), new XYZ(0, 0, 1));

        internal XYZ OfPoint(XYZ p) => Origin + BasisX * p.X + BasisY * p.Y + BasisZ * p.Z;
    }

    public class IntersectionResult : APIObject
    {
        internal IntersectionResult(double parameter) { Parameter = parameter; }
        public double Parameter { get; }
    }

    /// <summary>Only bound lines exist in the stand-in; a Line's raw parameter runs from 0 to its length.</summary>
    public abstract class Curve : GeometryObject
    {
        internal Curve(XYZ a, XYZ b) { A = a; B = b; }

        internal XYZ A { get; }
        internal XYZ B { get; }

        public virtual double Length => A.DistanceTo(B);
        public XYZ GetEndPoint(int i) => i == 0 ? A : i == 1 ? B : throw new ArgumentOutOfRangeException(nameof(i));
        public XYZ Evaluate(double parameter, bool normalized) => A + (B - A) * (normalized ? parameter : parameter / Length);
        public double ComputeNormalizedParameter(double rawParameter) => rawParameter / Length;
        public IList<XYZ> Tessellate() => new List<XYZ> { A, B };
        public Curve CreateReversed() => Line.CreateBound(B, A);
        public Curve CreateTransformed(Transform t) => Line.CreateBound(t.OfPoint(A), t.OfPoint(B));

        /// <summary>BasisX is the first derivative with respect to the chosen parameter; a line has no second or third.</summary>
        public Transform ComputeDerivatives(double parameter, bool normalized)
        {
            XYZ d = normalized ? B - A : (B - A).Normalize();
            var zero = new XYZ(0, 0, 0);
            return new Transform(Evaluate(parameter, normalized), d, zero, zero);
        }

        /// <summary>Nearest point of the bound curve; the result carries its raw parameter.</summary>
        public IntersectionResult Project(XYZ p)
        {
            double t = Math.Max(0.0, Math.Min(Length, (p - A).DotProduct((B - A).Normalize())));
            return new IntersectionResult(t);
        }
    }

    public class Line : Curve
    {
        /// <summary>The stand-in's own short-curve limit (about 0.8 mm).</summary>
        internal const double ShortCurve = 0.0026;

        private Line(XYZ a, XYZ b) : base(a, b) { }

        public XYZ Direction => (B - A).Normalize();

        public static Line CreateBound(XYZ a, XYZ b)
        {
            if (a.DistanceTo(b) < ShortCurve)
                throw new ArgumentException("Curve length is too small.");
            return new Line(a, b);
        }
    }

    /// <summary>
    /// test-only (a curved room side): a circular arc from end0 to end1 through pointOnArc. It keeps its own length;
    /// the other Curve members treat it as its chord.
    /// </summary>
    public class Arc : Curve
    {
        private readonly double _length;
        private Arc(XYZ a, XYZ b, double length) : base(a, b) { _length = length; }

        public override double Length => _length;

        /// <summary>The angle at pointOnArc between the ends is half the angle the arc leaves out of the full circle.</summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ u = end0 - pointOnArc, v = end1 - pointOnArc;
            double sine = u.CrossProduct(v).GetLength() / (u.GetLength() * v.GetLength());
            if (sine < 1e-9) throw new ArgumentException("The points lie on a line.");
            double radius = end0.DistanceTo(end1) / (2 * sine);
            double inscribed = Math.Atan2(u.CrossProduct(v).GetLength(), u.DotProduct(v));
            return new Arc(end0, end1, radius * (2 * Math.PI - 2 * inscribed));
        }
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        private const double Gap = 1e-6;
        private readonly List<Curve> _curves = new List<Curve>();

        public CurveLoop() { }

        /// <summary>Each curve must start where the previous one ends.</summary>
        public void Append(Curve c)
        {
            if (_curves.Count > 0 && _curves[_curves.Count - 1].B.DistanceTo(c.A) > Gap)
                throw new ArgumentException("The curve is not contiguous with the loop.");
            _curves.Add(c);
        }

        public IEnumerator<Curve> GetEnumerator() => _curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Moves every line by <paramref name="offset"/> towards direction x normal (the right-hand side for
        /// normal +Z) and joins neighbours at their new intersection. Horizontal loops of lines only.
        /// </summary>
        public static CurveLoop CreateViaOffset(CurveLoop loop, double offset, XYZ normal)
        {
            var lines = loop._curves;
            if (lines.Count == 0 || Math.Abs(Math.Abs(normal.Normalize().Z) - 1) > 1e-9)
                throw new ArgumentException("Only horizontal loops can be offset.");
            bool closed = lines[0].A.DistanceTo(lines[lines.Count - 1].B) <= Gap;
            var shifted = lines.Select(c =>
            {
                XYZ s = (c.B - c.A).Normalize().CrossProduct(normal.Normalize()) * offset;
                return (A: c.A + s, B: c.B + s);
            }).ToList();
            int n = shifted.Count;
            var corners = new XYZ[n + 1];
            for (int i = 0; i <= n; i++)
            {
                bool hasPrev = i > 0 || closed, hasNext = i < n || closed;
                var prev = shifted[(i - 1 + n) % n];
                var next = shifted[i % n];
                corners[i] = !hasPrev ? next.A : !hasNext ? prev.B
                    : Poly.IntersectXY(prev.A, prev.B - prev.A, next.A, next.B - next.A) ?? next.A;
            }
            var result = new CurveLoop();
            for (int i = 0; i < n; i++)
                result.Append(Line.CreateBound(corners[i], closed && i == n - 1 ? corners[0] : corners[i + 1]));
            return result;
        }

        internal List<XYZ> Points() => _curves.Select(c => c.A).ToList();
    }

    public class BoundingBoxXYZ : APIObject
    {
        internal BoundingBoxXYZ(XYZ min, XYZ max) { Min = min; Max = max; }

        public XYZ Min { get; }
        public XYZ Max { get; }

        internal static BoundingBoxXYZ Of(IEnumerable<XYZ> points)
        {
            var p = points.ToList();
            if (p.Count == 0) return null;
            return new BoundingBoxXYZ(new XYZ(p.Min(q => q.X), p.Min(q => q.Y), p.Min(q => q.Z)),
                                      new XYZ(p.Max(q => q.X), p.Max(q => q.Y), p.Max(q => q.Z)));
        }
    }

    /// <summary>Plan polygon maths shared by solids and rooms (z ignored).</summary>
    internal static class Poly
    {
        internal static double SignedArea(IList<XYZ> p)
        {
            double a = 0;
            for (int i = 0; i < p.Count; i++)
            {
                XYZ u = p[i], v = p[(i + 1) % p.Count];
                a += u.X * v.Y - v.X * u.Y;
            }
            return a / 2;
        }

        /// <summary>Even-odd test over all loops, so holes count as outside.</summary>
        internal static bool Contains(IEnumerable<IList<XYZ>> loops, double x, double y)
        {
            bool inside = false;
            foreach (var p in loops)
                for (int i = 0, j = p.Count - 1; i < p.Count; j = i++)
                    if ((p[i].Y > y) != (p[j].Y > y) && x < (p[j].X - p[i].X) * (y - p[i].Y) / (p[j].Y - p[i].Y) + p[i].X)
                        inside = !inside;
            return inside;
        }

        internal static XYZ IntersectXY(XYZ p, XYZ d, XYZ q, XYZ e)
        {
            double cross = d.X * e.Y - d.Y * e.X;
            if (Math.Abs(cross) < 1e-12) return null;
            double t = ((q.X - p.X) * e.Y - (q.Y - p.Y) * e.X) / cross;
            return new XYZ(p.X + d.X * t, p.Y + d.Y * t, p.Z);
        }
    }
}
