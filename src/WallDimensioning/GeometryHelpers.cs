/*
 * Collects dimensionable planar-face References from Revit element geometry. GetGeometry reads
 * geometry with references turned on, EnumerateSolids flattens nested instances into solids that
 * have volume, and EnumeratePlanarFaces yields their planar faces. Each public finder keeps only
 * near-vertical faces, filters them by direction, distance or extent relative to a wall, and
 * returns each kept Reference paired with a scalar offset. RemoveNearDuplicates then sorts those
 * pairs and thins them. Reading a face normal, a Reference or an edge can throw, so every finder
 * skips that face instead of stopping.
 */
using Autodesk.Revit.DB;

namespace WallDimensioning;

/// <summary>
/// Geometri yardımcıları — Element gövde taraması,
/// planar face Reference bulma.
/// </summary>
public static class GeometryHelpers
{
    /// <summary>
    /// A null element, or any exception from the geometry call, gives null, so callers need only
    /// one null check.
    /// </summary>
    public static GeometryElement? GetGeometry(Element? element)
    {
        if (element == null) return null;
        try
        {
            // ComputeReferences must be on, otherwise face.Reference comes back null and every
            // finder below would return nothing.
            var options = new Options
            {
                ComputeReferences = true,
                DetailLevel = ViewDetailLevel.Fine
            };
            return element.get_Geometry(options);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Recurses into GeometryInstance objects, so solids inside family instances appear in instance
    /// (model) coordinates alongside the element's own solids.
    /// </summary>
    public static IEnumerable<Solid> EnumerateSolids(GeometryElement? geomElem)
    {
        if (geomElem == null) yield break;

        foreach (GeometryObject obj in geomElem)
        {
            if (obj is Solid solid)
            {
                // Skips solids with zero or near-zero volume, which carry no usable faces.
                if (solid.Volume > 0.000000001)
                    yield return solid;
            }
            else if (obj is GeometryInstance gi)
            {
                foreach (var s in EnumerateSolids(gi.GetInstanceGeometry()))
                    yield return s;
            }
        }
    }

    /// <summary>
    /// A solid whose Faces property throws is skipped, and its faces are never yielded.
    /// </summary>
    private static IEnumerable<PlanarFace> EnumeratePlanarFaces(GeometryElement? geomElem)
    {
        foreach (var solid in EnumerateSolids(geomElem))
        {
            FaceArray? faces;
            try { faces = solid.Faces; }
            catch { continue; }

            foreach (Face face in faces)
                if (face is PlanarFace pf)
                    yield return pf;
        }
    }

    /// <summary>
    /// Returns the face Reference whose plane lies closest to the curve midpoint, among
    /// near-vertical faces pointing the same way as normal; returns null when the best match lies
    /// more than 2 cm from the midpoint.
    /// </summary>
    public static Reference? FindFaceAlongCurve(Element elem, Curve curve, XYZ normal)
    {
        GeometryElement? geomElem = GetGeometry(elem);
        if (geomElem == null) return null;

        // The parameter 0.5 is normalized, so this is the midpoint whatever the curve's raw
        // parameter range.
        XYZ midPoint = curve.Evaluate(0.5, true);
        Reference? bestRef = null;
        double? minDist = null;

        foreach (var face in EnumeratePlanarFaces(geomElem))
        {
            XYZ normFace;
            try { normFace = face.FaceNormal; }
            catch { continue; }

            // A |Z| above 0.05 means the normal tilts more than about 2.9 degrees out of the
            // horizontal plane, so only near-vertical faces pass.
            if (Math.Abs(normFace.Z) > 0.05) continue;
            // One-sided test: faces pointing opposite to normal fail, and a dot of 0.99 allows
            // only about 8 degrees of deviation.
            if (normFace.DotProduct(normal) < 0.99) continue;

            // The perpendicular distance from the midpoint to the face plane, whichever side the
            // midpoint is on.
            double dist = Math.Abs(midPoint.Subtract(face.Origin).DotProduct(normFace));
            // Strict comparison, so among equally distant faces the first one found wins.
            if (minDist.HasValue && dist >= minDist.Value) continue;

            Reference? fRef;
            try { fRef = face.Reference; }
            catch { fRef = null; }

            if (fRef == null) continue;

            minDist = dist;
            bestRef = fRef;
        }

        // Only the single nearest face is checked against the 2 cm limit; if it is too far, the
        // result is null even if it is the only candidate.
        if (bestRef != null && minDist.HasValue && minDist.Value <= UnitConverter.FromCentimeters(2.0))
            return bestRef;

        return null;
    }

    /// <summary>
    /// Unlike FindFaceAlongCurve, the absolute dot is used, so faces pointing either way along the
    /// wall normal qualify, within about 2.6 degrees.
    /// </summary>
    public static List<OffsetReference> FindVerticalFaces(Element elem, XYZ duvarNormal)
    {
        var hits = new List<OffsetReference>();
        GeometryElement? geomElem = GetGeometry(elem);
        if (geomElem == null) return hits;

        foreach (var face in EnumeratePlanarFaces(geomElem))
        {
            XYZ normFace;
            try { normFace = face.FaceNormal; }
            catch { continue; }

            if (Math.Abs(normFace.Z) > 0.05) continue;
            if (Math.Abs(normFace.DotProduct(duvarNormal)) < 0.999) continue;

            Reference? fRef;
            try { fRef = face.Reference; }
            catch { fRef = null; }

            if (fRef == null) continue;

            // The offset is the face origin projected onto the wall normal through DotProductXY,
            // measured from the model origin rather than from the wall.
            double s = GeometryUtils.DotProductXY(face.Origin, duvarNormal);
            hits.Add(new OffsetReference(s, fRef));
        }

        return hits;
    }

    /// <summary>
    /// Collects faces parallel to the wall face from each element, but keeps an element only if its
    /// nearest face, measured from the wall center along the wall normal, is at or below
    /// duvarMaxS.
    /// </summary>
    public static List<OffsetReference> CollectFaceHits(
        IEnumerable<Element> elemanlar,
        XYZ duvarFaceNormal,
        XYZ duvarNormal,
        XYZ duvarMerkez,
        double duvarMaxS)
    {
        var hits = new List<OffsetReference>();

        foreach (var elem in elemanlar)
        {
            GeometryElement? geomElem = GetGeometry(elem);
            if (geomElem == null) continue;

            var faceAdaylari = new List<OffsetReference>();
            // The minimum distance covers every near-vertical face of the element, including faces
            // that are not parallel to the wall face.
            double? elemMinS = null;

            foreach (var face in EnumeratePlanarFaces(geomElem))
            {
                XYZ normFace;
                try { normFace = face.FaceNormal; }
                catch { continue; }

                if (Math.Abs(normFace.Z) > 0.05) continue;

                // Full 3D dot from the wall center; e.g. faces at s = 0.3 and 0.8 with duvarMaxS =
                // 0.5 give elemMinS = 0.3, so the element is kept.
                double s = face.Origin.Subtract(duvarMerkez).DotProduct(duvarNormal);
                elemMinS = elemMinS.HasValue ? Math.Min(elemMinS.Value, s) : s;

                // Parallel in either direction; faces failing this still contributed to elemMinS
                // above.
                if (Math.Abs(normFace.DotProduct(duvarFaceNormal)) < 0.999) continue;

                Reference? fRef;
                try { fRef = face.Reference; }
                catch { fRef = null; }

                if (fRef == null) continue;
                // The stored offset uses duvarFaceNormal and DotProductXY from the origin, not the
                // wall-center distance used for the filter.
                faceAdaylari.Add(new OffsetReference(GeometryUtils.DotProductXY(face.Origin, duvarFaceNormal), fRef));
            }

            // An element is dropped whole: either all its parallel-face candidates are added, or
            // none of them.
            if (faceAdaylari.Count == 0 || !elemMinS.HasValue)
                continue;

            if (elemMinS.Value > duvarMaxS)
                continue;

            hits.AddRange(faceAdaylari);
        }

        return hits;
    }

    /// <summary>
    /// Bounds come from the endpoints of every edge curve in every loop, so a curved edge's bulge
    /// between its endpoints is not counted.
    /// </summary>
    private static (double MinS, double MaxS, double MinZ, double MaxZ)? GetFaceBounds(
        PlanarFace face,
        XYZ wallNormal)
    {
        double? minS = null, maxS = null, minZ = null, maxZ = null;

        EdgeArrayArray edgeLoops;
        try { edgeLoops = face.EdgeLoops; }
        catch { return null; }

        foreach (EdgeArray loop in edgeLoops)
        {
            foreach (Edge edge in loop)
            {
                Curve curve;
                try { curve = edge.AsCurve(); }
                catch { continue; }

                for (int i = 0; i < 2; i++)
                {
                    XYZ p;
                    try { p = curve.GetEndPoint(i); }
                    catch { continue; }

                    double s = GeometryUtils.DotProductXY(p, wallNormal);
                    minS = minS.HasValue ? Math.Min(minS.Value, s) : s;
                    maxS = maxS.HasValue ? Math.Max(maxS.Value, s) : s;
                    minZ = minZ.HasValue ? Math.Min(minZ.Value, p.Z) : p.Z;
                    maxZ = maxZ.HasValue ? Math.Max(maxZ.Value, p.Z) : p.Z;
                }
            }
        }

        // minS, maxS, minZ and maxZ are always set together, so one check covers all four; a face
        // with no readable endpoints gives null.
        if (!minS.HasValue) return null;
        return (minS.Value, maxS!.Value, minZ!.Value, maxZ!.Value);
    }

    /// <summary>
    /// Keeps faces parallel to the wall face whose edge extent along duvarNormal covers duvarS and
    /// whose Z extent covers duvarZ.
    /// </summary>
    public static List<OffsetReference> FindFacesInBounds(
        Element elem,
        XYZ duvarFaceNormal,
        XYZ duvarNormal,
        double duvarS,
        double duvarZ)
    {
        var hits = new List<OffsetReference>();
        GeometryElement? geomElem = GetGeometry(elem);
        if (geomElem == null) return hits;

        // This tolerance widens both the offset (S) range and the Z range.
        double tolerans = UnitConverter.FromCentimeters(0.5);

        foreach (var face in EnumeratePlanarFaces(geomElem))
        {
            XYZ normFace;
            try { normFace = face.FaceNormal; }
            catch { continue; }

            if (Math.Abs(normFace.Z) > 0.05) continue;
            if (Math.Abs(normFace.DotProduct(duvarFaceNormal)) < 0.999) continue;

            // Extents are measured along duvarNormal, while the returned offset below is measured
            // along duvarFaceNormal.
            var sinirlar = GetFaceBounds(face, duvarNormal);
            if (sinirlar == null) continue;

            var (minS, maxS, minZ, maxZ) = sinirlar.Value;

            // With 0.5 cm tolerance, a face spanning S from 1.00 to 2.00 still accepts duvarS =
            // 2.00 + 0.5 cm but rejects anything beyond.
            if (duvarS < minS - tolerans || duvarS > maxS + tolerans) continue;
            if (duvarZ < minZ - tolerans || duvarZ > maxZ + tolerans) continue;

            Reference? fRef;
            try { fRef = face.Reference; }
            catch { fRef = null; }

            if (fRef == null) continue;

            double s = GeometryUtils.DotProductXY(face.Origin, duvarFaceNormal);
            hits.Add(new OffsetReference(s, fRef));
        }

        return hits;
    }

    /// <summary>
    /// esik is a threshold on the signed dot, so only faces whose normals point along duvarNormal
    /// pass; esik = 0.99 allows about 8 degrees.
    /// </summary>
    public static List<OffsetReference> FindFacesBehindPlane(Element elem, XYZ duvarNormal, double esik)
    {
        var hits = new List<OffsetReference>();
        GeometryElement? geomElem = GetGeometry(elem);
        if (geomElem == null) return hits;

        foreach (var face in EnumeratePlanarFaces(geomElem))
        {
            XYZ normFace;
            try { normFace = face.FaceNormal; }
            catch { continue; }

            if (Math.Abs(normFace.Z) > 0.05) continue;
            if (normFace.DotProduct(duvarNormal) < esik) continue;

            Reference? fRef;
            try { fRef = face.Reference; }
            catch { fRef = null; }

            if (fRef == null) continue;

            double s = GeometryUtils.DotProductXY(face.Origin, duvarNormal);
            hits.Add(new OffsetReference(s, fRef));
        }

        return hits;
    }

    /// <summary>
    /// Sorts the caller's list in place, then keeps a hit only if its offset differs from the last
    /// kept one by at least toleransS.
    /// </summary>
    public static List<OffsetReference> RemoveNearDuplicates(List<OffsetReference> hits, double toleransS)
    {
        // Sorting is required because each hit is compared only with its predecessor in the kept
        // list.
        hits.Sort((a, b) => a.Offset.CompareTo(b.Offset));

        var kalanlar = new List<OffsetReference>();
        foreach (var h in hits)
        {
            // Compared with the last kept hit, not the last seen one: with tolerance 1, offsets 0,
            // 0.6 and 1.2 keep 0 and 1.2 and drop 0.6.
            if (kalanlar.Count > 0 &&
                Math.Abs(h.Offset - kalanlar[kalanlar.Count - 1].Offset) < toleransS)
                continue;

            kalanlar.Add(h);
        }

        return kalanlar;
    }
}
