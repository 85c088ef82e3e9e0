/*
 * Cuts rectangular openings in a straight wall where other elements' solids pass through it.
 * CutWallOpenings merges the wall's solids and gathers solids of the given elements whose bounding
 * boxes overlap the wall's. It turns each element's overlap with the wall into a merged rectangle
 * along the wall's location line and asks the document to create an opening for each one. Creating
 * openings changes the model, so the call needs an open Revit transaction. CollectBeams and
 * CollectBeamSolids return every structural framing element, and every solid of those elements, in
 * the document.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.Revit.DB;

namespace WallDimensioning
{
    public static class WallOpeningCutter
    {
        /// <summary>
        /// Duvarin icinden gecen elemanlar icin duvarda bosluk acar. Acilan bosluk sayisini ve toplam alanini verir.
        /// </summary>
        public static (int, double) CutWallOpenings(
            Document doc,
            Wall duvar,
            IList<Element> elemanlar,
            IList<string> uyarilar)
        {
            if (doc == null || duvar == null || elemanlar == null || elemanlar.Count == 0)
                return (0, 0.0);

            // Only a straight location line is handled, because spans are measured along one
            // direction. A curved or missing line adds a warning with the wall id and cuts
            // nothing.
            var cizgi = (duvar.Location as LocationCurve)?.Curve as Line;
            if (cizgi == null)
            {
                uyarilar?.Add(string.Format(
                    CultureInfo.InvariantCulture,
                    TelbeMex.Core.Yerellestirme.Dil.S("Uyari_KirisArkasiEgri"),
                    ElementHelpers.GetIdValue(duvar.Id)));
                return (0, 0.0);
            }

            var kutu = duvar.get_BoundingBox(null);
            if (kutu == null) return (0, 0.0);

            // The wall's solids are merged into one so that each element is intersected with the
            // whole wall at once.
            var duvarSolid = SolidOperations.UnionSolids(GeometryUtils.GetSolids(duvar, false));
            if (duvarSolid == null) return (0, 0.0);

            var solidler = SolidOperations.CollectSolidsInBox(elemanlar, kutu, null);
            if (solidler.Count == 0) return (0, 0.0);

            var araliklar = SolidOperations.GetSpansAlongLine(duvarSolid, solidler, cizgi);
            if (araliklar.Count == 0) return (0, 0.0);

            XYZ baslangic = cizgi.GetEndPoint(0);
            XYZ yon = cizgi.Direction;
            int sayi = 0;
            double toplamAlan = 0.0;
            foreach (var aralik in araliklar)
            {
                try
                {
                    // Converts a span back to model coordinates: the distance along the line gives
                    // XY from the start point, and the span's BottomZ and TopZ are absolute Z.
                    var alt = new XYZ(baslangic.X + yon.X * aralik.Start, baslangic.Y + yon.Y * aralik.Start, aralik.BottomZ);
                    var ust = new XYZ(baslangic.X + yon.X * aralik.End, baslangic.Y + yon.Y * aralik.End, aralik.TopZ);
                    // Each merged span becomes one opening, from its lower corner at the start
                    // distance to its upper corner at the end distance. The returned area is the
                    // sum of the span areas.
                    doc.Create.NewOpening(duvar, alt, ust);
                    sayi++;
                    toplamAlan += aralik.Area();
                }
                catch (Exception ex)
                {
                    // A failed opening is reported with the wall id and the exception message, and
                    // the remaining spans are still tried.
                    uyarilar?.Add(string.Format(
                        CultureInfo.InvariantCulture,
                        TelbeMex.Core.Yerellestirme.Dil.S("Uyari_KirisArkasiBoslukAcilamadi"),
                        ElementHelpers.GetIdValue(duvar.Id),
                        ex.Message));
                }
            }
            return (sayi, toplamAlan);
        }

        public static List<Element> CollectBeams(Document doc)
        {
            var sonuc = new List<Element>();
            foreach (var eleman in ElementHelpers.GetElementsByCategory(doc, BuiltInCategory.OST_StructuralFraming))
                sonuc.Add(eleman);
            return sonuc;
        }

        public static List<Solid> CollectBeamSolids(Document doc)
        {
            var sonuc = new List<Solid>();
            foreach (var eleman in CollectBeams(doc))
                sonuc.AddRange(GeometryUtils.GetSolids(eleman, false));
            return sonuc;
        }
    }
}
