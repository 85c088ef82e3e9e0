/*
 * Boolean and outline helpers for Revit solids that work in plan (XY) or along a line, with Z
 * handled separately. CollectSolidsInBox gathers candidate solids, and the Boolean wrappers
 * combine them while swallowing API failures. GetSpansAlongLine turns each solid's overlap with a
 * host solid into a rectangle of distance along the line by Z, and MergeRectangles then collapses
 * those rectangles into ones that do not overlap. GetHorizontalFaceLoops picks downward faces at
 * one height and groups their loops into outer boundaries with holes, using a point-in-polygon
 * test on tessellated corners. MinimumArea is the shared floor below which faces, loops and
 * rectangles are discarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace WallDimensioning
{
    public static class SolidOperations
    {
        /// <summary>
        /// A difference that changes the volume by more than this counts toward SubtractSolids'
        /// changed count. Smaller changes still replace the running solid but are not counted.
        /// </summary>
        private const double VolumeTolerance = 3.5e-05;

        public static readonly double MinimumArea = UnitConverter.FromSquareMeters(0.0005);

        /// <summary>
        /// Returns every solid with volume above 1e-9 from elements that are non-null, not rejected
        /// by the optional disList predicate, and whose bounding box passes the overlap test
        /// against kutu with zero tolerance. Solids are returned whole, not clipped to kutu. A null
        /// element list or null box gives an empty list.
        /// </summary>
        public static System.Collections.Generic.List<Solid> CollectSolidsInBox(
            System.Collections.Generic.IEnumerable<Element> elemanlar,
            BoundingBoxXYZ kutu,
            Func<Element, bool>? disList = null)
        {
            var sonuc = new System.Collections.Generic.List<Solid>();
            if (elemanlar == null || kutu == null) return sonuc;

            foreach (var eleman in elemanlar)
            {
                if (eleman == null) continue;
                if (disList != null && disList(eleman)) continue;

                var bb = eleman.get_BoundingBox(null);
                if (bb == null) continue;
                if (!GeometryUtils.BoundingBoxesOverlap(bb, kutu, 0.0)) continue;

                foreach (var solidi in GeometryUtils.GetSolids(eleman, false))
                {
                    if (solidi == null) continue;
                    if (solidi.Volume <= 1e-9) continue;
                    sonuc.Add(solidi);
                }
            }
            return sonuc;
        }

        // Solidleri fark (difference) islemleriyle ana solidden cikarir
        public static Solid SubtractSolids(
            Solid anaSolid,
            System.Collections.Generic.IEnumerable<Solid> solidler,
            out int degisenSayisi)
        {
            // Subtracts each solid in turn from the running result, so later subtractions act on
            // the output of earlier ones. A null or throwing difference skips that solid and keeps
            // the running result. If nothing is subtracted, anaSolid itself is returned. A null
            // anaSolid returns null with a count of zero.
            degisenSayisi = 0;
            if (anaSolid == null) return null;

            Solid sonuc = anaSolid;
            foreach (var S in solidler ?? System.Linq.Enumerable.Empty<Solid>())
            {
                if (S == null) continue;
                if (S.Volume <= 1e-9) continue;
                try
                {
                    var fark = BooleanOperationsUtils.ExecuteBooleanOperation(sonuc, S, BooleanOperationsType.Difference);
                    if (fark == null) continue;
                    if (Math.Abs(fark.Volume - sonuc.Volume) > VolumeTolerance)
                        degisenSayisi++;
                    sonuc = fark;
                }
                catch { }
            }
            return sonuc;
        }

        // Solidlerle birlestirme (union)
        public static Solid UnionSolids(System.Collections.Generic.IEnumerable<Solid> solidler)
        {
            // Folds the solids into one by repeated union, starting from the first solid with
            // volume above 1e-9. A union that throws or returns null leaves that solid out.
            // Returns null when no usable solid is given, and the first solid itself when it is
            // the only one.
            Solid birlesik = null;
            foreach (var s in solidler ?? System.Linq.Enumerable.Empty<Solid>())
            {
                if (s == null) continue;
                if (s.Volume <= 1e-9) continue;
                if (birlesik == null) { birlesik = s; continue; }
                try
                {
                    var birlesim = BooleanOperationsUtils.ExecuteBooleanOperation(birlesik, s, BooleanOperationsType.Union);
                    if (birlesim != null) birlesik = birlesim;
                }
                catch { }
            }
            return birlesik;
        }

        // Iki solidin kesisen kismini verir; kesisim yoksa null doner
        public static Solid IntersectSolids(Solid solid1, Solid solid2)
        {
            if (solid1 == null || solid2 == null) return null;
            try
            {
                var kesisim = BooleanOperationsUtils.ExecuteBooleanOperation(solid1, solid2, BooleanOperationsType.Intersect);
                // An intersection of 1e-9 volume or less counts as no intersection, so callers
                // only need to test the result for null.
                return (kesisim != null && kesisim.Volume > 1e-9) ? kesisim : null;
            }
            catch { return null; }
        }

        // Verilen Z seviyesindeki asagi bakan yatay yuzlerin dongulerini gruplanmis olarak verir
        public static System.Collections.Generic.List<System.Collections.Generic.List<CurveLoop>> GetHorizontalFaceLoops(
            Solid solid, double zHedef, double tolerans)
        {
            // Each returned inner list is one outer boundary followed by its holes. The groups
            // from every qualifying face are concatenated into one list.
            var sonuc = new System.Collections.Generic.List<System.Collections.Generic.List<CurveLoop>>();
            if (solid == null) return sonuc;

            foreach (Face yuz in solid.Faces)
            {
                var duzluk = yuz as PlanarFace;
                if (duzluk == null) continue;
                // Keeps only faces whose normal points almost straight down (Z at most -0.999), so
                // top, sloped and vertical faces are skipped.
                if (duzluk.FaceNormal.Z > -0.999) continue;
                // A horizontal plane has one Z everywhere, so the face origin's Z is the face's
                // height.
                if (Math.Abs(duzluk.Origin.Z - zHedef) > tolerans) continue;

                if (duzluk.Area < MinimumArea) continue;

                System.Collections.Generic.List<CurveLoop> esmerkezli;
                try
                {
                    esmerkezli = duzluk.GetEdgesAsCurveLoops().ToList();
                }
                catch { continue; }

                if (esmerkezli.Count == 0) continue;

                var nested = DerinlikSirala(esmerkezli);
                sonuc.AddRange(nested);
            }
            return sonuc;
        }

        // Donguleri ic ice olma derinligine gore gruplar: cift derinlikteki her dongu bir dis
        // sinir, tek derinlikteki donguler onu iceren en kucuk dis sinirin delikleridir.
        private static System.Collections.Generic.List<System.Collections.Generic.List<CurveLoop>>
            DerinlikSirala(System.Collections.Generic.List<CurveLoop> loops)
        {
            var sonuc = new System.Collections.Generic.List<System.Collections.Generic.List<CurveLoop>>();
            // Loops whose absolute signed area is below MinimumArea are dropped first. A single
            // remaining loop is returned as one group without any containment test.
            var gecerli = loops.Where(L => Math.Abs(GetSignedArea(L)) >= MinimumArea).ToList();
            if (gecerli.Count == 0) return sonuc;
            if (gecerli.Count == 1)
            {
                sonuc.Add(gecerli);
                return sonuc;
            }

            // Each loop gets one interior point, and its nesting depth is the number of other
            // loops containing that point.
            var merkezler = gecerli.Select(L => PolygonMerkezi(L)).ToList();
            int n = gecerli.Count;

            var icinde = new System.Collections.Generic.List<System.Collections.Generic.List<int>>();
            for (int i = 0; i < n; i++)
            {
                var liste = new System.Collections.Generic.List<int>();
                for (int j = 0; j < n; j++)
                {
                    if (i == j) continue;
                    // A loop with no interior point gets an empty containment list, so its depth
                    // is zero and it is treated as an outer boundary.
                    if (merkezler[i] == null) continue;
                    if (PolygonIcindeMi(gecerli[j], merkezler[i])) liste.Add(j);
                }
                icinde.Add(liste);
            }

            var gruplar = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<CurveLoop>>();
            for (int i = 0; i < n; i++)
                if (icinde[i].Count % 2 == 0)
                    gruplar[i] = new System.Collections.Generic.List<CurveLoop> { gecerli[i] };

            // Example: outer square A holds hole B, which holds island C. C's point lies in A and
            // B (count 2, even), so C starts its own group. B's point lies only in A (count 1,
            // odd), so B joins A's group.
            for (int i = 0; i < n; i++)
            {
                if (icinde[i].Count % 2 == 0) continue;
                int enIyi = -1;
                double enKucukAlan = double.MaxValue;
                foreach (var j in icinde[i])
                {
                    if (!gruplar.ContainsKey(j)) continue;
                    double a = Math.Abs(GetSignedArea(gecerli[j]));
                    if (a < enKucukAlan) { enKucukAlan = a; enIyi = j; }
                }
                // An odd-depth loop with no even-depth loop containing it is dropped from the
                // result.
                if (enIyi >= 0) gruplar[enIyi].Add(gecerli[i]);
            }

            foreach (var kvp in gruplar)
            {
                var L = kvp.Value;
                // En buyuk mutlak alan once; boylece grubun ilk elemani dis sinir olur
                L.Sort((a, b) => Math.Abs(GetSignedArea(b)).CompareTo(Math.Abs(GetSignedArea(a))));
                sonuc.Add(L);
            }
            return sonuc;
        }

        /// <summary>
        /// CurveLoop'un icinde kalan bir nokta verir (2D, Z ilk noktadan alinir).
        /// </summary>
        private static XYZ PolygonMerkezi(CurveLoop L)
        {
            // Casts a horizontal line through the middle of the loop's Y range and collects the X
            // values where edges cross it. It returns the midpoint between the two smallest X
            // values; crossings alternate between entering and leaving the polygon, so that
            // midpoint lies inside. Example: square corners (0,0),(4,0),(4,4),(0,4) give midY 2
            // and crossings 0 and 4, so the point is (2,2). Returns null for fewer than three
            // corners or fewer than two crossings.
            var noktalar = NoktalariAl(L);
            if (noktalar.Count < 3) return null;
            double minY = noktalar.Min(p => p.Y), maxY = noktalar.Max(p => p.Y);
            double midY = (minY + maxY) * 0.5;
            var kesisimler = new System.Collections.Generic.List<double>();
            for (int i = 0; i < noktalar.Count; i++)
            {
                var a = noktalar[i];
                var b = noktalar[(i + 1) % noktalar.Count];
                // Horizontal edges cannot cross the scan line and would divide by zero below.
                if (Math.Abs(a.Y - b.Y) < 1e-12) continue;
                // This half-open test counts a vertex lying exactly on the scan line for only one
                // of its two edges, so the crossing is not counted twice.
                if ((a.Y <= midY && b.Y > midY) || (b.Y <= midY && a.Y > midY))
                {
                    double xk = a.X + (midY - a.Y) / (b.Y - a.Y) * (b.X - a.X);
                    kesisimler.Add(xk);
                }
            }
            if (kesisimler.Count < 2) return null;
            kesisimler.Sort();
            double ortaX = (kesisimler[0] + kesisimler[1]) * 0.5;
            return new XYZ(ortaX, midY, noktalar[0].Z);
        }

        /// <summary>
        /// Even-odd ray test in XY that ignores Z: the result toggles for each edge that straddles
        /// p's Y and crosses the ray from p toward +X. The straddle check runs first, so the
        /// division never sees two equal Y values. Returns false for a null p or fewer than three
        /// corners.
        /// </summary>
        private static bool PolygonIcindeMi(CurveLoop L, XYZ p)
        {
            var noktalar = NoktalariAl(L);
            if (noktalar.Count < 3 || p == null) return false;
            bool icinde = false;
            for (int i = 0, j = noktalar.Count - 1; i < noktalar.Count; j = i++)
            {
                if (((noktalar[i].Y > p.Y) != (noktalar[j].Y > p.Y)) &&
                    p.X < (noktalar[j].X - noktalar[i].X) * (p.Y - noktalar[i].Y) / (noktalar[j].Y - noktalar[i].Y) + noktalar[i].X)
                    icinde = !icinde;
            }
            return icinde;
        }

        // Egrileri parcalara bolerek dongunun koselerini verir (yaylar -> dogru parcalari).
        private static System.Collections.Generic.List<XYZ> NoktalariAl(CurveLoop L)
        {
            // In a closed loop each curve ends where the next begins, so dropping every curve's
            // last tessellated point leaves each corner once. A loop of four lines yields four
            // points.
            var noktalar = new System.Collections.Generic.List<XYZ>();
            foreach (Curve C in L)
            {
                var pts = C.Tessellate();
                for (int i = 0; i < pts.Count - 1; i++) noktalar.Add(pts[i]);
            }
            return noktalar;
        }
        /// <summary>
        /// Shoelace sum over the tessellated points in XY, closed from the last point back to the
        /// first. The repeated point where two curves meet adds zero. A positive result means
        /// counterclockwise seen from +Z. Example: square (0,0),(1,0),(1,1),(0,1) sums to 2, giving
        /// an area of 1.
        /// </summary>
        public static double GetSignedArea(CurveLoop L)
        {
            double alan = 0.0;
            XYZ ilk = null, onceki = null;
            foreach (Curve C in L)
            {
                var pts = C.Tessellate();
                foreach (var p in pts)
                {
                    if (onceki != null) alan += onceki.X * p.Y - p.X * onceki.Y;
                    else ilk = p;
                    onceki = p;
                }
            }
            if (ilk != null && onceki != null)
                alan += onceki.X * ilk.Y - ilk.X * onceki.Y;
            return alan / 2.0;
        }

        // En buyuk dongu saat yonunun tersine, digerleri saat yonune cevrilir
        public static List<CurveLoop> OrientLoops(IList<CurveLoop> donguler)
        {
            // Works on a copy sorted by descending absolute area, so the result comes back in that
            // order rather than input order. A loop is reversed only when its sign does not match
            // its role. A loop whose reversal throws is kept as it was.
            var sirali = donguler.ToList();
            sirali.Sort((a, b) => Math.Abs(GetSignedArea(b)).CompareTo(Math.Abs(GetSignedArea(a))));
            var sonuc = new List<CurveLoop>();
            for (int i = 0; i < sirali.Count; i++)
            {
                var dongu = sirali[i];
                bool saatYonuTersi = GetSignedArea(dongu) > 0.0;
                bool disDongu = i == 0;
                if (saatYonuTersi != disDongu)
                {
                    try
                    {
                        dongu = TersCevir(dongu);
                    }
                    catch { }
                }
                sonuc.Add(dongu);
            }
            return sonuc;
        }

        /// <summary>
        /// Appends the curves last to first, each one reversed, so every curve still starts where
        /// the previous one ends and the loop stays closed.
        /// </summary>
        private static CurveLoop TersCevir(CurveLoop dongu)
        {
            var egriler = dongu.Cast<Curve>().ToList();
            var ters = new CurveLoop();
            for (int i = egriler.Count - 1; i >= 0; i--)
                ters.Append(egriler[i].CreateReversed());
            return ters;
        }

        // Ana solid ile her solidin kesisimini cizgi boyunca (uzunluk, Z) dikdortgenlerine cevirir
        public static List<SpanBounds> GetSpansAlongLine(
            Solid anaSolid,
            IEnumerable<Solid> solidler,
            Line cizgi)
        {
            // Each solid's overlap with anaSolid becomes one rectangle that bounds its tessellated
            // edge points. The rectangle spans distance along the line from the line's start point
            // by absolute Z. Rectangles below MinimumArea are dropped before merging.
            var sonuc = new List<SpanBounds>();
            if (anaSolid == null || cizgi == null) return sonuc;

            XYZ baslangic = cizgi.GetEndPoint(0);
            XYZ yon = cizgi.Direction;
            foreach (var S in solidler ?? Enumerable.Empty<Solid>())
            {
                var kesisim = IntersectSolids(anaSolid, S);
                if (kesisim == null) continue;

                double? minBoy = null, maxBoy = null, minZ = null, maxZ = null;
                foreach (Face yuz in kesisim.Faces)
                {
                    foreach (CurveLoop dongu in yuz.GetEdgesAsCurveLoops())
                    {
                        foreach (Curve C in dongu)
                        {
                            foreach (XYZ p in C.Tessellate())
                            {
                                // Projects onto the line direction using X and Y only. Example:
                                // start (0,0,0), direction (1,0,0) and point (3,2,5) give boy 3
                                // and Z 5.
                                double boy = (p.X - baslangic.X) * yon.X + (p.Y - baslangic.Y) * yon.Y;
                                minBoy = minBoy.HasValue ? Math.Min(minBoy.Value, boy) : boy;
                                maxBoy = maxBoy.HasValue ? Math.Max(maxBoy.Value, boy) : boy;
                                minZ = minZ.HasValue ? Math.Min(minZ.Value, p.Z) : p.Z;
                                maxZ = maxZ.HasValue ? Math.Max(maxZ.Value, p.Z) : p.Z;
                            }
                        }
                    }
                }

                // An intersection that yields no tessellated points leaves every bound null and is
                // skipped.
                if (!minBoy.HasValue) continue;
                var dikdortgen = new SpanBounds(minBoy.Value, maxBoy.Value, minZ.Value, maxZ.Value);
                if (dikdortgen.Area() >= MinimumArea) sonuc.Add(dikdortgen);
            }
            return MergeRectangles(sonuc);
        }

        // Dikdortgenleri boy yonunde seritlere boler, her seritte Z araliklarini birlestirir,
        // ayni araliklara sahip komsu seritleri tek dikdortgende toplar
        public static List<SpanBounds> MergeRectangles(List<SpanBounds> dikdortgenler)
        {
            var sonuc = new List<SpanBounds>();
            if (dikdortgenler == null || dikdortgenler.Count == 0) return sonuc;
            // A single rectangle is returned unchanged, without the area check.
            if (dikdortgenler.Count == 1)
            {
                sonuc.Add(dikdortgenler[0]);
                return sonuc;
            }

            var kenarlar = new List<double>();
            foreach (var r in dikdortgenler)
            {
                kenarlar.Add(r.Start);
                kenarlar.Add(r.End);
            }
            kenarlar.Sort();
            // Strips narrower than this are skipped, and ranges or strip edges closer than this
            // count as touching.
            double tolerans = UnitConverter.FromCentimeters(0.05);

            var seritler = new List<(double Bas, double Son, List<(double, double)> Araliklar)>();
            // Example: rectangles [0,2] and [1,3] along the line, both with Z 0 to 1, give edges
            // 0,1,2,2,3. The zero-width strip is skipped, leaving strips [0,1], [1,2] and [2,3],
            // each holding Z range 0 to 1. They join into one rectangle [0,3] by 0 to 1.
            for (int i = 0; i + 1 < kenarlar.Count; i++)
            {
                double x0 = kenarlar[i];
                double x1 = kenarlar[i + 1];
                if (x1 - x0 < tolerans) continue;

                // Testing only the strip midpoint is enough because no rectangle edge lies
                // strictly inside a strip.
                double orta = (x0 + x1) / 2.0;
                var araliklar = new List<(double, double)>();
                foreach (var r in dikdortgenler)
                {
                    if (r.Start <= orta && orta <= r.End)
                        araliklar.Add((r.BottomZ, r.TopZ));
                }
                // A strip covered by no rectangle is left out, which breaks the run of adjacent
                // strips so the rectangles on either side stay separate.
                if (araliklar.Count == 0) continue;
                seritler.Add((x0, x1, AraliklariBirlestir(araliklar, tolerans)));
            }

            for (int i = 0; i < seritler.Count; i++)
            {
                // serit is a copy of the tuple, so widening its Son changes only the local value
                // used to build the output.
                var serit = seritler[i];
                // Absorbs following strips while they start where the current strip ends and carry
                // the same Z ranges. i advances past each absorbed strip.
                while (i + 1 < seritler.Count
                       && Math.Abs(seritler[i + 1].Bas - serit.Son) < tolerans
                       && AyniAraliklar(serit.Araliklar, seritler[i + 1].Araliklar, tolerans))
                {
                    serit.Son = seritler[i + 1].Son;
                    i++;
                }

                foreach (var (alt, ust) in serit.Araliklar)
                {
                    var r = new SpanBounds(serit.Bas, serit.Son, alt, ust);
                    if (r.Area() >= MinimumArea) sonuc.Add(r);
                }
            }
            return sonuc;
        }

        /// <summary>
        /// Sorts the caller's list in place by bottom Z, then merges each range into the previous
        /// one when it starts no more than tolerans above that range's top. Example: (0,1) and
        /// (1.0001,2) become (0,2) when the gap of 0.0001 is within tolerans.
        /// </summary>
        private static List<(double, double)> AraliklariBirlestir(List<(double, double)> araliklar, double tolerans)
        {
            araliklar.Sort((x, y) => x.Item1.CompareTo(y.Item1));
            var sonuc = new List<(double, double)>();
            foreach (var aralik in araliklar)
            {
                if (sonuc.Count > 0 && aralik.Item1 <= sonuc[sonuc.Count - 1].Item2 + tolerans)
                {
                    // A List indexer returns a copy of a value tuple, so the widened range must be
                    // written back.
                    var son = sonuc[sonuc.Count - 1];
                    if (aralik.Item2 > son.Item2) son.Item2 = aralik.Item2;
                    sonuc[sonuc.Count - 1] = son;
                }
                else
                {
                    sonuc.Add(aralik);
                }
            }
            return sonuc;
        }

        /// <summary>
        /// Compares the range lists pairwise by position, which is valid because
        /// AraliklariBirlestir leaves both sorted by bottom Z.
        /// </summary>
        private static bool AyniAraliklar(List<(double, double)> p, List<(double, double)> q, double tolerans)
        {
            if (p.Count != q.Count) return false;
            for (int i = 0; i < p.Count; i++)
            {
                if (Math.Abs(p[i].Item1 - q[i].Item1) > tolerans || Math.Abs(p[i].Item2 - q[i].Item2) > tolerans)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Noktanin cevresindeki kucuk bir kupun solidlerden herhangi biriyle kesisip kesismedigini verir.
        /// </summary>
        public static bool IntersectsAnySolid(
            System.Collections.Generic.IEnumerable<Solid> solidler,
            XYZ nokta)
        {
            // The cube has a half-edge of 0.2 cm converted by UnitConverter. An intersection above
            // 1e-9 volume with any solid returns true at once. If the cube cannot be built, the
            // method returns false.
            if (nokta == null) return false;
            Solid sKutu;
            try { sKutu = KupOlustur(nokta, UnitConverter.FromCentimeters(0.2)); }
            catch { return false; }
            if (sKutu == null) return false;

            foreach (var S in solidler ?? System.Linq.Enumerable.Empty<Solid>())
            {
                if (S == null) continue;
                if (S.Volume <= 1e-9) continue;
                if (IntersectSolids(sKutu, S) != null) return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a square at merkez.Z minus yariKenar and extrudes it upward by twice yariKenar,
        /// giving a cube of edge 2 times yariKenar centered on merkez.
        /// </summary>
        private static Solid KupOlustur(XYZ merkez, double yariKenar)
        {
            double d = yariKenar;
            var pts = new XYZ[]
            {
                new XYZ(merkez.X - d, merkez.Y - d, merkez.Z - d),
                new XYZ(merkez.X + d, merkez.Y - d, merkez.Z - d),
                new XYZ(merkez.X + d, merkez.Y + d, merkez.Z - d),
                new XYZ(merkez.X - d, merkez.Y + d, merkez.Z - d)
            };
            var loop = new CurveLoop();
            for (int i = 0; i < 4; i++)
                loop.Append(Line.CreateBound(pts[i], pts[(i + 1) % 4]));
            return GeometryCreationUtilities.CreateExtrusionGeometry(
                new System.Collections.Generic.List<CurveLoop> { loop }, XYZ.BasisZ, 2.0 * d);
        }
    }
}
