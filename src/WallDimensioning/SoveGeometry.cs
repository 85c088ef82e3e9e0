/*
 * Collects walls whose type name starts with settings.TipOnEki and groups them under the id of the
 * wall that WallKeys.FindWallFromKey resolves for each. It then passes every door and window
 * instance, with that map, to BuildCandidateFor and keeps the non-null results. The helpers walk
 * an instance's fine-detail geometry, nested instances included, and keep only positive-volume
 * solids styled with an opening-cut category. GetProjectionRange projects those solids' mesh
 * vertices onto an axis.
 */
using Autodesk.Revit.DB;
using TelbeMex.Core.Config;
using System.Collections.Generic;

namespace WallDimensioning
{
	public static partial class SoveGeometry
	{
		/// <summary>
		/// Graphics-style categories that mark a solid as the cut an opening makes; IsOpeningSolid
		/// accepts a solid only when its style category matches one of these.
		/// </summary>
		private static readonly BuiltInCategory[] OpeningCategories = { BuiltInCategory.OST_DoorsOpeningCut, BuiltInCategory.OST_WindowsOpeningCut };

		public static List<SoveCandidate> BuildSoveCandidates(Document doc, SivaAyarlari settings)
		{
			List<SoveCandidate> list = new List<SoveCandidate>();
			// A null document or null settings yield an empty list rather than an exception.
			if (doc == null || settings == null) { return list; }
			// Keyed by the element id value of the resolved base wall; a prefixed wall whose key
			// resolves to no wall is left out of the map.
			Dictionary<long, List<Wall>> typeWalls = new Dictionary<long, List<Wall>>();
			foreach (Wall w in ElementHelpers.GetElementsOfType<Wall>(doc))
			{
				if (RevitElementLookup.StartsWithIgnoreCase(ElementHelpers.GetTypeName(doc, w), settings.TipOnEki))
				{
					Wall baseWall = WallKeys.FindWallFromKey(doc, w);
					if (baseWall != null)
					{
						long key = ElementHelpers.GetIdValue(baseWall.Id);
						List<Wall> walls;
						// The list is created on the first hit, so several prefixed walls that
						// resolve to one base wall share one entry.
						if (!typeWalls.TryGetValue(key, out walls)) { typeWalls[key] = walls = new List<Wall>(); }
						walls.Add(w);
					}
				}
			}
			foreach (FamilyInstance fi in EnumerateDoorsAndWindows(doc))
			{
				SoveCandidate c = BuildCandidateFor(doc, settings, fi, typeWalls);
				if (c != null) { list.Add(c); }
			}
			return list;
		}
		/// <summary>
		/// Lazily yields doors first, then windows; elements in those categories that are not
		/// FamilyInstance are skipped.
		/// </summary>
		private static IEnumerable<FamilyInstance> EnumerateDoorsAndWindows(Document doc)
		{
			BuiltInCategory[] cats = { BuiltInCategory.OST_Doors, BuiltInCategory.OST_Windows };
			foreach (BuiltInCategory bic in cats)
			{
				foreach (Element el in ElementHelpers.GetElementsByCategory(doc, bic))
				{
					FamilyInstance fi = el as FamilyInstance;
					if (fi != null) { yield return fi; }
				}
			}
		}
		/// <summary>
		/// Signed plan distance from point to the midpoint (normalized parameter 0.5) of the wall's
		/// location curve, measured along direction, with Z ignored. Example: midpoint (3,1), point
		/// (1,0), direction (1,0) gives 2. Returns null when there is no curve or evaluation
		/// throws.
		/// </summary>
		private static double? ProjectedDistance(Wall wall, XYZ direction, XYZ point)
		{
			try
			{
				Curve curve = (wall.Location as LocationCurve)?.Curve;
				if (curve == null) { return null; }
				XYZ mid = curve.Evaluate(0.5, true);
				return ((mid.X - point.X) * direction.X) + ((mid.Y - point.Y) * direction.Y);
			}
			catch { return null; }
		}
		private static bool IsDoor(FamilyInstance fi)
		{
			// If reading the category throws, the instance is treated as a door.
			try { return fi.Category != null && ElementHelpers.GetIdValue(fi.Category.Id) == (long)BuiltInCategory.OST_Doors; }
			catch { return true; }
		}
		/// <summary>
		/// Projects every mesh vertex of the opening solids onto the axis through start (a plan axis,
		/// or BasisZ for heights).
		/// Example: ax (1,0), start x=2, vertices at x=2.5 and 4.0 give (0.5, 2.0). Returns null
		/// when no vertex was seen, so a zero range is never confused with missing geometry.
		/// </summary>
		private static (double min, double max)? GetProjectionRange(Document doc, FamilyInstance fi, XYZ ax, XYZ start)
		{
			double min = double.MaxValue;
			double max = double.MinValue;
			bool touched = false;
			foreach (Solid solid in GetFamilySolids(doc, fi))
			{
				foreach (Face face in solid.Faces)
				{
					Mesh mesh;
					// A face that fails to triangulate is skipped, so the range comes from the
					// remaining faces.
					try { mesh = face.Triangulate(); }
					catch { continue; }
					if (mesh == null) { continue; }
					for (int t = 0; t < mesh.NumTriangles; t++)
					{
						MeshTriangle tri = mesh.get_Triangle(t);
						for (int c = 0; c < 3; c++)
						{
							XYZ p = tri.get_Vertex(c);
							// A full 3D dot product, so with BasisZ this is the height above
							// start.Z. Vertices shared by triangles are visited repeatedly, which
							// does not change min or max.
							double value = ((p.X - start.X) * ax.X) + ((p.Y - start.Y) * ax.Y) + ((p.Z - start.Z) * ax.Z);
							if (value < min) { min = value; }
							if (value > max) { max = value; }
							touched = true;
						}
					}
				}
			}
			return touched ? (min, max) : ((double, double)?)null;
		}
		private static IEnumerable<Solid> GetFamilySolids(Document doc, FamilyInstance fi)
		{
			GeometryElement geometry = null;
			try
			{
				Options options = new Options();
				// Geometry is read at Fine detail; if reading fails or returns null, the sequence
				// is empty.
				options.DetailLevel = ViewDetailLevel.Fine;
				geometry = fi.get_Geometry(options);
			}
			catch { }
			if (geometry == null) { yield break; }
			foreach (Solid solid in GetGeometrySolids(doc, geometry))
			{
				yield return solid;
			}
		}
		private static IEnumerable<Solid> GetGeometrySolids(Document doc, GeometryElement root)
		{
			foreach (GeometryObject obj in root)
			{
				Solid solid = obj as Solid;
				if (solid != null)
				{
					// The volume threshold drops empty or degenerate solids before the category
					// test.
					if (solid.Volume > 1e-9 && IsOpeningSolid(doc, solid)) { yield return solid; }
					continue;
				}
				GeometryInstance instance = obj as GeometryInstance;
				if (instance == null) { continue; }
				GeometryElement nested = null;
				// GetInstanceGeometry gives the nested geometry in model coordinates; an instance
				// that throws or returns null is skipped, and recursion continues into deeper
				// instances.
				try { nested = instance.GetInstanceGeometry(); }
				catch { }
				if (nested == null) { continue; }
				foreach (Solid inner in GetGeometrySolids(doc, nested))
				{
					yield return inner;
				}
			}
		}
		private static bool IsOpeningSolid(Document doc, Solid solid)
		{
			try
			{
				// The category comes from the solid's graphics style; a missing style, a missing
				// category or any exception counts as not an opening.
				Category owner = (doc.GetElement(solid.GraphicsStyleId) as GraphicsStyle)?.GraphicsStyleCategory;
				if (owner == null) { return false; }
				long id = ElementHelpers.GetIdValue(owner.Id);
				foreach (BuiltInCategory allowed in OpeningCategories)
				{
					if (id == (long)allowed) { return true; }
				}
				return false;
			}
			catch { return false; }
		}

		public sealed partial class SoveCandidate
		{
			public Element SourceElement;
			public Wall SourceWall;
			public Dictionary<string, Wall> WallsByKey = new Dictionary<string, Wall>();
		}
	}
}
