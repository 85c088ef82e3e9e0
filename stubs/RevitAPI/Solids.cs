// Stand-in for the Revit API (Autodesk.Revit.DB solids), not Revit. A Solid is a vertical extrusion of planar
// loops (outer loop plus holes) with planar faces, edges, volume and a triangulated mesh per face. Boolean
// operations work on a grid built from both solids' coordinates: they are exact whenever every edge of both solids
// runs along one common pair of horizontal axes or vertically (boxes, walls, rectilinear slabs, in any plan
// rotation); other inputs throw InvalidOperationException instead of approximating. A Boolean result has one face
// per plane and side, holding every loop of that plane. Written from TelbeMex's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Geometry here comes only from vertical prisms. Prism orders the plan loops by absolute area,
    /// largest first, and reverses them so the first has positive signed area and the rest
    /// negative. It then builds a top face, a bottom face and one side face per loop edge, plus a
    /// point test for the open interior. Boolean samples the centre of each cell of a grid built
    /// from both solids' vertex coordinates along the first solid's axes and keeps cells by the
    /// operation. FromCells turns the kept cells back into a volume, a face per grid plane and side
    /// traced by GridLoops, and a cell-lookup point test. Faces derive area, edges, curve loops and
    /// a trapezoid triangulation from their loops.
    /// </summary>
    public abstract class GeometryObject : APIObject
    {
        public ElementId GraphicsStyleId { get; internal set; } = ElementId.InvalidElementId;
    }

    /// <summary>
    /// Revit's ViewDetailLevel also has Undefined, Coarse and Medium; this stub declares only Fine.
    /// </summary>
    public enum ViewDetailLevel { Fine }

    public class Options : APIObject
    {
        public bool ComputeReferences { get; set; }
        public ViewDetailLevel DetailLevel { get; set; }
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> _items;
        internal GeometryElement(IEnumerable<GeometryObject> items) { _items = items.ToList(); }
        public IEnumerator<GeometryObject> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Declared for the callers; the stand-in's elements return their solids directly.</summary>
    public class GeometryInstance : GeometryObject
    {
        private readonly GeometryElement _geometry;
        internal GeometryInstance(GeometryElement geometry) { _geometry = geometry; }
        public GeometryElement GetInstanceGeometry() => _geometry;
    }

    public class Reference : APIObject
    {
        internal Reference(ElementId id) { ElementId = id; }
        public ElementId ElementId { get; }
    }

    public class ReferenceArray : APIObject, IEnumerable
    {
        internal readonly List<Reference> Items = new List<Reference>();
        public ReferenceArray() { }
        public void Append(Reference r) => Items.Add(r);
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class Edge : GeometryObject
    {
        private readonly XYZ _a, _b;
        internal Edge(XYZ a, XYZ b) { _a = a; _b = b; }
        public Curve AsCurve() => Line.CreateBound(_a, _b);
        public IList<XYZ> Tessellate() => new List<XYZ> { _a, _b };
    }

    public class EdgeArray : APIObject, IEnumerable
    {
        internal readonly List<Edge> Items;
        internal EdgeArray(IEnumerable<Edge> items) { Items = items.ToList(); }
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class EdgeArrayArray : APIObject, IEnumerable
    {
        private readonly List<EdgeArray> _items;
        internal EdgeArrayArray(IEnumerable<EdgeArray> items) { _items = items.ToList(); }
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class FaceArray : APIObject, IEnumerable
    {
        private readonly List<Face> _items;
        internal FaceArray(IEnumerable<Face> items) { _items = items.ToList(); }
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class MeshTriangle : APIObject
    {
        private readonly XYZ[] _v;
        internal MeshTriangle(XYZ a, XYZ b, XYZ c) { _v = new[] { a, b, c }; }
        public XYZ get_Vertex(int i) => _v[i];
    }

    public class Mesh : GeometryObject
    {
        private readonly List<MeshTriangle> _t;
        internal Mesh(List<MeshTriangle> t) { _t = t; }
        public int NumTriangles => _t.Count;
        public MeshTriangle get_Triangle(int i) => _t[i];
    }

    /// <summary>Loops are counter-clockwise about the normal for outer boundaries, clockwise for holes.</summary>
    public abstract class Face : GeometryObject
    {
        internal Face(XYZ normal, List<List<XYZ>> loops) { Normal = normal; Loops = loops; }

        internal XYZ Normal { get; }
        internal List<List<XYZ>> Loops { get; }

        public Reference Reference { get; internal set; }

        public double Area => Loops.Sum(l => Enumerable.Range(0, l.Count)
            .Sum(i => l[i].CrossProduct(l[(i + 1) % l.Count]).DotProduct(Normal))) / 2;

        public EdgeArrayArray EdgeLoops => new EdgeArrayArray(Loops.Select(l =>
            new EdgeArray(l.Select((p, i) => new Edge(p, l[(i + 1) % l.Count])))));

        public IList<CurveLoop> GetEdgesAsCurveLoops() => Loops.Select(l =>
        {
            var loop = new CurveLoop();
            for (int i = 0; i < l.Count; i++)
                loop.Append(Line.CreateBound(l[i], l[(i + 1) % l.Count]));
            return loop;
        }).ToList();

        /// <summary>Cuts the face into horizontal trapezoids (in its own plane axes) and each into two triangles.</summary>
        public Mesh Triangulate()
        {
            XYZ e1 = (Loops[0][1] - Loops[0][0]).Normalize(), e2 = Normal.CrossProduct(e1), h = Normal * Loops[0][0].DotProduct(Normal);
            var flat = Loops.Select(l => l.Select(p => (X: p.DotProduct(e1), Y: p.DotProduct(e2))).ToList()).ToList();
            XYZ At(double x, double y) => h + e1 * x + e2 * y;
            var ys = flat.SelectMany(l => l.Select(p => p.Y)).Distinct().OrderBy(y => y).ToList();
            var tris = new List<MeshTriangle>();
            for (int k = 0; k + 1 < ys.Count; k++)
            {
                double y0 = ys[k], y1 = ys[k + 1];
                var xs = new List<(double X0, double X1)>();
                foreach (var l in flat)
                    for (int i = 0; i < l.Count; i++)
                    {
                        var p = l[i]; var q = l[(i + 1) % l.Count];
                        if (Math.Min(p.Y, q.Y) <= y0 && Math.Max(p.Y, q.Y) >= y1 && p.Y != q.Y)
                            xs.Add((p.X + (q.X - p.X) * (y0 - p.Y) / (q.Y - p.Y), p.X + (q.X - p.X) * (y1 - p.Y) / (q.Y - p.Y)));
                    }
                xs.Sort((a, b) => (a.X0 + a.X1).CompareTo(b.X0 + b.X1));
                for (int i = 0; i + 1 < xs.Count; i += 2)
                {
                    XYZ a = At(xs[i].X0, y0), b = At(xs[i + 1].X0, y0), c = At(xs[i + 1].X1, y1), d = At(xs[i].X1, y1);
                    if (xs[i + 1].X0 - xs[i].X0 > 1e-12) tris.Add(new MeshTriangle(a, b, c));
                    if (xs[i + 1].X1 - xs[i].X1 > 1e-12) tris.Add(new MeshTriangle(a, c, d));
                }
            }
            return new Mesh(tris);
        }
    }

    public class PlanarFace : Face
    {
        internal PlanarFace(XYZ normal, List<List<XYZ>> loops) : base(normal, loops) { }
        public XYZ FaceNormal => Normal;
        public XYZ Origin => Loops[0][0];
    }

    public class Solid : GeometryObject
    {
        private static readonly XYZ Up = XYZ.BasisZ;
        private readonly List<PlanarFace> _faces;
        private readonly Func<XYZ, bool> _contains;

        private Solid(XYZ u, List<PlanarFace> faces, double volume, Func<XYZ, bool> contains)
        {
            U = u; _faces = faces; Volume = volume; _contains = contains;
        }

        /// <summary>The solid's horizontal axis; its grid frame is (U, Z x U, Z).</summary>
        internal XYZ U { get; }
        public double Volume { get; }
        public FaceArray Faces => new FaceArray(_faces);

        public EdgeArray Edges
        {
            get
            {
                var seen = new HashSet<string>();
                var edges = new List<Edge>();
                foreach (var l in _faces.SelectMany(f => f.Loops))
                    for (int i = 0; i < l.Count; i++)
                    {
                        XYZ a = l[i], b = l[(i + 1) % l.Count];
                        string ka = Key(a), kb = Key(b);
                        if (seen.Add(string.CompareOrdinal(ka, kb) < 0 ? ka + kb : kb + ka)) edges.Add(new Edge(a, b));
                    }
                return new EdgeArray(edges);
            }
        }

        private static string Key(XYZ p) => $"{Math.Round(p.X, 7)};{Math.Round(p.Y, 7)};{Math.Round(p.Z, 7)};";

        internal bool Contains(XYZ p) => _contains(p);
        internal IEnumerable<XYZ> Vertices => _faces.SelectMany(f => f.Loops).SelectMany(l => l);

        internal Solid Tag(ElementId owner, bool references, ElementId style)
        {
            foreach (var f in _faces) f.Reference = references ? new Reference(owner) : null;
            GraphicsStyleId = style ?? ElementId.InvalidElementId;
            return this;
        }

        /// <summary>Plan loops (z ignored) extruded from z0 up to z1; the largest loop is the outer one.</summary>
        internal static Solid Prism(IEnumerable<IList<XYZ>> plan, double z0, double z1)
        {
            var loops = plan.Select(l => l.Select(p => new XYZ(p.X, p.Y, 0)).ToList())
                .OrderByDescending(l => Math.Abs(Poly.SignedArea(l))).ToList();
            for (int i = 0; i < loops.Count; i++)
                if (Poly.SignedArea(loops[i]) > 0 != (i == 0)) loops[i].Reverse();
            List<XYZ> At(IEnumerable<XYZ> l, double z) => l.Select(p => new XYZ(p.X, p.Y, z)).ToList();
            var faces = new List<PlanarFace>
            {
                new PlanarFace(Up, loops.Select(l => At(l, z1)).ToList()),
                new PlanarFace(Up.Negate(), loops.Select(l => At(Enumerable.Reverse(l), z0)).ToList()),
            };
            foreach (var l in loops)
                for (int i = 0; i < l.Count; i++)
                {
                    XYZ a = l[i], b = l[(i + 1) % l.Count];
                    faces.Add(new PlanarFace((b - a).Normalize().CrossProduct(Up),
                        new List<List<XYZ>> { At(new[] { a, b }, z0).Concat(At(new[] { b, a }, z1)).ToList() }));
                }
            double volume = loops.Sum(l => Poly.SignedArea(l)) * (z1 - z0);
            var rings = loops.Cast<IList<XYZ>>().ToList();
            return new Solid((loops[0][1] - loops[0][0]).Normalize(), faces, volume,
                p => p.Z > z0 && p.Z < z1 && Poly.Contains(rings, p.X, p.Y));
        }

        internal static Solid Boolean(Solid a, Solid b, BooleanOperationsType op)
        {
            XYZ[] axes = { a.U, Up.CrossProduct(a.U), Up };
            bool Aligned(Solid s) => s._faces.SelectMany(f => f.Loops).All(l => l.Select((p, i) => (l[(i + 1) % l.Count] - p).Normalize())
                .All(d => axes.Any(x => Math.Abs(Math.Abs(d.DotProduct(x)) - 1) < 1e-9)));
            if (!Aligned(a) || !Aligned(b))
                throw new InvalidOperationException("Stand-in: Boolean operations need edges along common axes.");
            var pts = a.Vertices.Concat(b.Vertices).ToList();
            if (pts.Count == 0) return new Solid(a.U, new List<PlanarFace>(), 0, p => false);
            var c = axes.Select(x => Distinct(pts.Select(p => p.DotProduct(x)))).ToArray();
            var f = new bool[c[0].Length - 1, c[1].Length - 1, c[2].Length - 1];
            for (int i = 0; i < c[0].Length - 1; i++)
                for (int j = 0; j < c[1].Length - 1; j++)
                    for (int k = 0; k < c[2].Length - 1; k++)
                    {
                        XYZ m = axes[0] * ((c[0][i] + c[0][i + 1]) / 2) + axes[1] * ((c[1][j] + c[1][j + 1]) / 2) + axes[2] * ((c[2][k] + c[2][k + 1]) / 2);
                        bool ia = a.Contains(m), ib = b.Contains(m);
                        f[i, j, k] = op == BooleanOperationsType.Union ? ia || ib : op == BooleanOperationsType.Intersect ? ia && ib : ia && !ib;
                    }
            return FromCells(axes, c, f);
        }

        private static double[] Distinct(IEnumerable<double> values)
        {
            var r = new List<double>();
            foreach (double v in values.OrderBy(v => v))
                if (r.Count == 0 || v - r[r.Count - 1] > 1e-9) r.Add(v);
            return r.ToArray();
        }

        private static Solid FromCells(XYZ[] axes, double[][] c, bool[,,] f)
        {
            int[] n = { c[0].Length - 1, c[1].Length - 1, c[2].Length - 1 };
            bool Cell(int[] ix) => ix.Select((v, d) => v >= 0 && v < n[d]).All(ok => ok) && f[ix[0], ix[1], ix[2]];
            var faces = new List<PlanarFace>();
            double volume = 0;
            for (int i = 0; i < n[0]; i++)
                for (int j = 0; j < n[1]; j++)
                    for (int k = 0; k < n[2]; k++)
                        if (f[i, j, k]) volume += (c[0][i + 1] - c[0][i]) * (c[1][j + 1] - c[1][j]) * (c[2][k + 1] - c[2][k]);
            for (int a = 0; a < 3; a++)
            {
                int b = (a + 1) % 3, d = (a + 2) % 3;
                for (int p = 0; p <= n[a]; p++)
                    foreach (int sign in new[] { 1, -1 })
                    {
                        var g = new bool[n[b], n[d]];
                        bool any = false;
                        for (int i = 0; i < n[b]; i++)
                            for (int j = 0; j < n[d]; j++)
                            {
                                var lo = new int[3]; lo[a] = p - 1; lo[b] = i; lo[d] = j;
                                var hi = (int[])lo.Clone(); hi[a] = p;
                                any |= g[i, j] = sign > 0 ? Cell(lo) && !Cell(hi) : !Cell(lo) && Cell(hi);
                            }
                        if (!any) continue;
                        var loops = GridLoops(g, c[b], c[d]).Select(l =>
                        {
                            var pts = l.Select(q => axes[a] * c[a][p] + axes[b] * q.Item1 + axes[d] * q.Item2).ToList();
                            if (sign < 0) pts.Reverse();
                            return pts;
                        }).ToList();
                        faces.Add(new PlanarFace(axes[a] * sign, loops));
                    }
            }
            return new Solid(axes[0], faces, volume, p =>
            {
                int[] ix = new int[3];
                for (int d = 0; d < 3; d++)
                {
                    double v = p.DotProduct(axes[d]);
                    ix[d] = Array.FindIndex(c[d], x => x > v) - 1;
                    if (ix[d] < 0 || c[d][ix[d]] == v) return false;
                }
                return Cell(ix);
            });
        }

        /// <summary>Boundary loops of the filled cells, filled side on the left (outer loops counter-clockwise).</summary>
        private static List<List<(double, double)>> GridLoops(bool[,] g, double[] xs, double[] ys)
        {
            int nx = g.GetLength(0), ny = g.GetLength(1);
            bool At(int i, int j) => i >= 0 && j >= 0 && i < nx && j < ny && g[i, j];
            var edges = new List<((int, int) From, (int, int) To)>();
            for (int i = 0; i < nx; i++)
                for (int j = 0; j < ny; j++)
                {
                    if (!g[i, j]) continue;
                    if (!At(i, j - 1)) edges.Add(((i, j), (i + 1, j)));
                    if (!At(i + 1, j)) edges.Add(((i + 1, j), (i + 1, j + 1)));
                    if (!At(i, j + 1)) edges.Add(((i + 1, j + 1), (i, j + 1)));
                    if (!At(i - 1, j)) edges.Add(((i, j + 1), (i, j)));
                }
            var starting = Enumerable.Range(0, edges.Count).ToLookup(x => edges[x].From);
            var used = new HashSet<int>();
            (int, int) Dir(int e) => (edges[e].To.Item1 - edges[e].From.Item1, edges[e].To.Item2 - edges[e].From.Item2);
            var result = new List<List<(double, double)>>();
            for (int s = 0; s < edges.Count; s++)
            {
                if (used.Contains(s)) continue;
                var loop = new List<(int, int)>();
                int e = s;
                while (true)
                {
                    used.Add(e);
                    loop.Add(edges[e].From);
                    var d = Dir(e);
                    int next = starting[edges[e].To]
                        .Where(x => !used.Contains(x) || x == s)
                        .OrderByDescending(x => d.Item1 * Dir(x).Item2 - d.Item2 * Dir(x).Item1).DefaultIfEmpty(s).First();
                    if (next == s) break;
                    e = next;
                }
                var pts = loop.Where((v, i) =>
                {
                    var p = loop[(i - 1 + loop.Count) % loop.Count]; var q = loop[(i + 1) % loop.Count];
                    return (v.Item1 - p.Item1) * (q.Item2 - v.Item2) != (v.Item2 - p.Item2) * (q.Item1 - v.Item1);
                }).Select(v => (xs[v.Item1], ys[v.Item2])).ToList();
                result.Add(pts);
            }
            return result;
        }
    }

    public enum BooleanOperationsType { Union, Difference, Intersect }

    public static class BooleanOperationsUtils
    {
        public static Solid ExecuteBooleanOperation(Solid a, Solid b, BooleanOperationsType type) => Solid.Boolean(a, b, type);
    }

    public static class GeometryCreationUtilities
    {
        /// <summary>Horizontal loops extruded straight up or down only.</summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> loops, XYZ direction, double distance)
        {
            var plan = loops.Select(l => (IList<XYZ>)l.Points()).ToList();
            double z = plan[0][0].Z, dz = direction.Normalize().Z;
            // Revit accepts planar loops in any plane and any extrusion direction not lying in
            // that plane; this stub throws for everything but horizontal loops extruded vertically
            // by a positive distance.
            if (Math.Abs(Math.Abs(dz) - 1) > 1e-9 || plan.SelectMany(p => p).Any(p => Math.Abs(p.Z - z) > 1e-9) || distance <= 0)
                throw new ArgumentException("Stand-in: only horizontal loops extruded vertically.");
            return dz > 0 ? Solid.Prism(plan, z, z + distance) : Solid.Prism(plan, z - distance, z);
        }
    }
}
