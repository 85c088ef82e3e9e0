/*
 * Builds Revit geometry joins between model elements and settles which element cuts which. Three
 * entry points find partners in different ways: a per-category intersection query, a bounding-box
 * prefilter over walls and floors from EnumerateWallsAndFloors followed by an optional
 * intersection test, and a wall-only intersection query. Each returns a count, and each catches
 * failures for individual pairs; two of them can also report those failures as localized warning
 * lines. FixJoinOrder, DeleteSmallElements and the IsCurtainWall, IsSteelStructuralMember and
 * IsJoinCandidate predicates help callers choose and clean up the elements. JoinGeometry,
 * SwitchJoinOrder and Delete change the document, so these calls need an open transaction.
 */
using System.Collections.Generic;
using System.Globalization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using TelbeMex.Core.Yerellestirme;

namespace WallDimensioning
{
    /// <summary>
    /// Elemanları çakıştıkları elemanlarla JoinGeometry ile birleştirir ve kesme sırasını ayarlar.
    /// </summary>
    public static class ElementJoiner
    {
        /// <summary>
        /// These are the categories JoinElementWithCategories searches, in this order, when the
        /// caller passes no list of its own.
        /// </summary>
        public static readonly BuiltInCategory[] DefaultCategories =
        {
            BuiltInCategory.OST_StructuralColumns,
            BuiltInCategory.OST_StructuralFraming,
            BuiltInCategory.OST_Walls,
            BuiltInCategory.OST_Floors,
        };

        /// <summary>Verilen elemanla çakışan elemanlarla join kurar.</summary>
        public static int JoinElementWithCategories(
            Document doc,
            Element element,
            string haricKod = null,
            IEnumerable<BuiltInCategory> kategoriler = null,
            System.Collections.Generic.ISet<long> egriDuvarIdleri = null)
        {
            // A null element yields 0, and so does an element for which Revit cannot build an
            // intersection filter.
            if (element == null) return 0;

            ElementIntersectsElementFilter kesisimFiltresi;
            try
            {
                kesisimFiltresi = new ElementIntersectsElementFilter(element);
            }
            catch
            {
                return 0;
            }

            int sayi = 0;
            // Each category is queried separately, so a failing query only skips that category
            // instead of ending the whole method.
            foreach (BuiltInCategory cat in kategoriler ?? DefaultCategories)
            {
                System.Collections.Generic.IList<Element> kesisenler;
                try
                {
                    kesisenler = new FilteredElementCollector(doc)
                        .OfCategory(cat)
                        .WhereElementIsNotElementType()
                        .WherePasses(kesisimFiltresi)
                        .ToElements();
                }
                catch
                {
                    continue;
                }

                foreach (Element diger in kesisenler)
                {
                    // Partners whose type name starts with haricKod are left alone. A null or
                    // empty haricKod turns this exclusion off.
                    if (!string.IsNullOrEmpty(haricKod) && RevitElementLookup.StartsWithIgnoreCase(ElementHelpers.GetTypeName(doc, diger), haricKod))
                        continue;
                    // Walls that IsCurvedWall reports are never joined here. Their id values are
                    // only added to egriDuvarIdleri when the caller supplied a set.
                    if (BoundaryCurveReport.IsCurvedWall(diger))
                    {
                        egriDuvarIdleri?.Add(ElementHelpers.GetIdValue(diger.Id));
                        continue;
                    }
                    try
                    {
                        // The join is skipped when the pair is already joined, but the cut order
                        // is still checked, so a rerun only corrects order. Afterwards diger is
                        // the cutting element and element is the cut one.
                        if (!JoinGeometryUtils.AreElementsJoined(doc, element, diger))
                            JoinGeometryUtils.JoinGeometry(doc, element, diger);
                        if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, diger, element))
                            JoinGeometryUtils.SwitchJoinOrder(doc, diger, element);
                        // The count includes pairs that were already joined, not only new joins. A
                        // pair whose join or switch throws is skipped silently and not counted.
                        sayi++;
                    }
                    catch { }
                }
            }

            return sayi;
        }

        /// <summary>
        /// Verilen elemanlar için eksik join'leri kurar. Kırılgan FilteredElementCollector
        /// yerine BoundingBox ön filtresi kullanır.
        /// </summary>
        public static int JoinOverlappingElements(
            Document doc,
            System.Collections.Generic.IEnumerable<Element> elementler,
            string haricKod,
            System.Collections.Generic.IList<string> uyarilar = null)
        {
            // Partners are gathered once, with their bounding boxes, so every input element is
            // compared against the same list. Elements without a bounding box can never be
            // partners.
            var hedefler = new System.Collections.Generic.List<(Element Eleman, BoundingBoxXYZ Bb)>();
            // Only walls and floors whose type name starts with haricKod come out of
            // EnumerateWallsAndFloors.
            foreach (Element hedef in EnumerateWallsAndFloors(doc, haricKod))
            {
                BoundingBoxXYZ kutu = hedef.get_BoundingBox(null);
                if (kutu != null) hedefler.Add((hedef, kutu));
            }
            // The 3 cm tolerance widens each box comparison. Boxes 2 cm apart on an axis still
            // pass, while a 4 cm gap on any single axis rejects the pair.
            double tolerans = UnitConverter.FromCentimeters(3.0);
            int sayi = 0;
            foreach (Element element in elementler)
            {
                if (element == null) continue;
                BoundingBoxXYZ bb = element.get_BoundingBox(null);
                if (bb == null) continue;

                ElementIntersectsElementFilter kesisimFiltresi;
                try
                {
                    kesisimFiltresi = new ElementIntersectsElementFilter(element);
                }
                catch
                {
                    // Without a filter, the pair is decided by the bounding-box test alone.
                    kesisimFiltresi = null;
                }

                foreach (var item in hedefler)
                {
                    Element eleman = item.Eleman;
                    BoundingBoxXYZ digerKutu = item.Bb;
                    if (element.Id == eleman.Id) continue;
                    // This is an axis-aligned box test on X, Y and Z. The first axis with a gap
                    // larger than the tolerance rejects the candidate before the geometric filter
                    // runs.
                    if (bb.Max.X < digerKutu.Min.X - tolerans || bb.Min.X > digerKutu.Max.X + tolerans) continue;
                    if (bb.Max.Y < digerKutu.Min.Y - tolerans || bb.Min.Y > digerKutu.Max.Y + tolerans) continue;
                    if (bb.Max.Z < digerKutu.Min.Z - tolerans || bb.Min.Z > digerKutu.Max.Z + tolerans) continue;

                    if (kesisimFiltresi != null)
                    {
                        bool gecer;
                        try
                        {
                            gecer = kesisimFiltresi.PassesFilter(eleman);
                        }
                        catch
                        {
                            // If the precise test throws, the pair is treated as intersecting and
                            // a join is still attempted.
                            gecer = true;
                        }
                        if (!gecer) continue;
                    }

                    try
                    {
                        // Only newly created joins are counted. Pairs that were already joined
                        // still go through FixJoinOrder.
                        if (!JoinGeometryUtils.AreElementsJoined(doc, element, eleman))
                        {
                            JoinGeometryUtils.JoinGeometry(doc, element, eleman);
                            sayi++;
                        }
                        FixJoinOrder(doc, element, eleman);
                    }
                    catch (System.Exception ex)
                    {
                        // The list is capped at 40 entries, counting whatever it held on entry.
                        // Only failures where the combined type names contain KIRIS after
                        // upper-casing are reported; all others are dropped silently.
                        if (uyarilar != null && uyarilar.Count < 40)
                        {
                            string ad1 = ElementHelpers.GetTypeName(doc, element);
                            string ad2 = ElementHelpers.GetTypeName(doc, eleman);
                            // The localized template receives, in order: the first type name, its
                            // id value, the second type name, its id value and the exception
                            // message.
                            if ((ad1 + ad2).ToUpperInvariant().Contains("KIRIS"))
                                uyarilar.Add(string.Format(CultureInfo.InvariantCulture,
                                    Dil.S("Uyari_JoinOlmadi"), ad1, ElementHelpers.GetIdValue(element.Id), ad2, ElementHelpers.GetIdValue(eleman.Id), ex.Message));
                        }
                    }
                }
            }

            return sayi;
        }

        /// <summary>
        /// Sets the cut order only when exactly one of the two elements has a wall key; the element
        /// without the key becomes the cutting element. Example: if birinci has a key and ikinci
        /// does not, ikinci cuts birinci. When both or neither have keys, or the key lookup throws,
        /// the existing order is kept.
        /// </summary>
        private static void FixJoinOrder(Document doc, Element birinci, Element ikinci)
        {
            bool birinciAnahtarli, ikinciAnahtarli;
            try
            {
                birinciAnahtarli = WallKeys.HasWallKey(birinci);
                ikinciAnahtarli = WallKeys.HasWallKey(ikinci);
            }
            catch
            {
                return;
            }
            if (birinciAnahtarli == ikinciAnahtarli) return;

            Element kesen = birinciAnahtarli ? ikinci : birinci;
            Element kesilen = birinciAnahtarli ? birinci : ikinci;
            try
            {
                // The order is switched only when it is not already right, so repeated calls
                // change nothing further. Failures are ignored.
                if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, kesen, kesilen))
                    JoinGeometryUtils.SwitchJoinOrder(doc, kesen, kesilen);
            }
            catch { }
        }

        /// <summary>
        /// Deletes elements whose computed host area, converted to square metres, is below
        /// minAlanM2 and rewrites list in place with the rest. Null and no-longer-valid entries are
        /// dropped from list without being counted. An element whose area read or deletion throws
        /// stays in the list. Returns the number deleted.
        /// </summary>
        public static int DeleteSmallElements(
            Document doc,
            System.Collections.Generic.List<Element> list,
            double minAlanM2 = 0.001)
        {
            int silinen = 0;
            var kalanlar = new System.Collections.Generic.List<Element>(list.Count);
            foreach (Element eleman in list)
            {
                try
                {
                    if (eleman == null || !eleman.IsValidObject) continue;
                    double alanM2 = UnitConverter.ToSquareMeters(ElementHelpers.GetParameterDouble(eleman, BuiltInParameter.HOST_AREA_COMPUTED));
                    // With the default of 0.001, an area of 0.0005 m² is deleted, while exactly
                    // 0.001 m² is kept.
                    if (alanM2 < minAlanM2)
                    {
                        doc.Delete(eleman.Id);
                        silinen++;
                        continue;
                    }
                }
                catch { }
                kalanlar.Add(eleman);
            }
            // Clearing and refilling keeps the caller's list instance, so other references to it
            // see only the survivors.
            list.Clear();
            list.AddRange(kalanlar);
            return silinen;
        }

        /// <summary>
        /// Lazily yields walls first, then floors, keeping only those whose type name starts with
        /// haricKod.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<Element> EnumerateWallsAndFloors(Document doc, string haricKod)
        {
            foreach (Wall duvar in ElementHelpers.GetElementsOfType<Wall>(doc))
            {
                if (!RevitElementLookup.StartsWithIgnoreCase(ElementHelpers.GetTypeName(doc, duvar), haricKod)) continue;
                yield return duvar;
            }

            foreach (Floor doseme in ElementHelpers.GetElementsOfType<Floor>(doc))
            {
                if (!RevitElementLookup.StartsWithIgnoreCase(ElementHelpers.GetTypeName(doc, doseme), haricKod)) continue;
                yield return doseme;
            }
        }

        /// <summary>
        /// Verilen elemanlarla çakışan duvarlarla join kurar; elemanı kesen, duvarı kesilen yapar.
        /// </summary>
        public static int JoinWallsToElements(
            Document doc,
            System.Collections.Generic.IEnumerable<Element> elementler,
            string haricKod,
            System.Collections.Generic.ICollection<string> uyarilar = null)
        {
            // A null doc or element list returns 0. Elements that cannot build an intersection
            // filter, or whose wall query throws, are skipped entirely.
            if (doc == null || elementler == null) return 0;
            int sayi = 0;

            foreach (Element eleman in elementler)
            {
                if (eleman == null) continue;

                ElementIntersectsElementFilter kesisimFiltresi;
                try { kesisimFiltresi = new ElementIntersectsElementFilter(eleman); }
                catch { continue; }

                System.Collections.Generic.IList<Element> elements;
                try
                {
                    elements = new FilteredElementCollector(doc)
                        .OfClass(typeof(Wall))
                        .WhereElementIsNotElementType()
                        .WherePasses(kesisimFiltresi)
                        .ToElements();
                }
                catch { continue; }

                foreach (Element duvar in elements)
                {
                    if (!string.IsNullOrEmpty(haricKod) && RevitElementLookup.StartsWithIgnoreCase(ElementHelpers.GetTypeName(doc, duvar), haricKod))
                        continue;
                    try
                    {
                        // Walls whose location curve is not a straight Line are skipped. Walls
                        // without a LocationCurve do not match the pattern and go on to the join
                        // step.
                        if (duvar is Wall { Location: LocationCurve konum } && !(konum.Curve is Line))
                            continue;
                    }
                    catch { continue; }

                    try
                    {
                        // Pairs that are already joined are neither counted nor reordered. For new
                        // joins, eleman is made the cutting element and the wall the cut one.
                        if (JoinGeometryUtils.AreElementsJoined(doc, eleman, duvar))
                            continue;
                        JoinGeometryUtils.JoinGeometry(doc, eleman, duvar);

                        if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, eleman, duvar))
                            JoinGeometryUtils.SwitchJoinOrder(doc, eleman, duvar);

                        sayi++;
                    }
                    catch (System.Exception ex)
                    {
                        // When a collection is given, every failure is added with no cap. The
                        // template gets the element id value, the wall id value and the message.
                        if (uyarilar != null)
                            uyarilar.Add(string.Format(CultureInfo.InvariantCulture,
                                Dil.S("Uyari_KolonDuvarJoinKurulamadi"), ElementHelpers.GetIdValue(eleman.Id), ElementHelpers.GetIdValue(duvar.Id), ex.Message));
                    }
                }
            }

            return sayi;
        }

        /// <summary>
        /// Only walls whose WallType kind is Curtain count. Any other element, or a wall whose type
        /// cannot be read, gives false.
        /// </summary>
        public static bool IsCurtainWall(Element element)
        {
            if (!(element is Wall duvar))
                return false;
            try
            {
                return duvar.WallType.Kind == WallKind.Curtain;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsSteelStructuralMember(Element element)
        {
            if (element == null)
                return false;
            // Only the two category id values tested below qualify. Any other element, and a null
            // one, is not a steel member.
            long kategori = ElementHelpers.GetCategoryId(element);
            if (kategori != -2000100L && kategori != -2001330L)
            {
                return false;
            }
            try
            {
                // The result is true only for steel family instances.
                return element is FamilyInstance { StructuralMaterialType: StructuralMaterialType.Steel };
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A wall qualifies unless it is a curtain wall or its wall type name starts with haricKod;
        /// any exception while checking rejects it. Other elements must be in one of the same two
        /// categories IsSteelStructuralMember accepts and must not be steel family instances.
        /// </summary>
        public static bool IsJoinCandidate(Document doc, Element element, string haricKod)
        {
            if (element == null)
                return false;

            if (element is Wall wall)
            {
                try
                {
                    if (IsCurtainWall(wall))
                        return false;
                    if (RevitElementLookup.StartsWithIgnoreCase(ElementHelpers.GetName(wall.WallType), haricKod))
                        return false;
                }
                catch { return false; }

                return true;
            }

            long kategori = ElementHelpers.GetCategoryId(element);
            if (kategori != -2000100L && kategori != -2001330L)
            {
                return false;
            }

            // Example: a family instance in an accepted category with structural material Steel is
            // rejected. The same instance with another material, or a non-FamilyInstance element
            // in that category, is accepted.
            return !IsSteelStructuralMember(element);
        }
    }
}
