/*
 * Reads doors, windows and wall openings hosted in a wall and copies them as rectangular openings
 * into another wall. TransferOpenings gathers door and window bounds through GetInsertBounds and
 * Opening elements through FindWallInserts. It keeps those whose centre projects onto the given
 * boundary line and cuts them into the new wall. FindWallInserts measures each Opening, optionally
 * drops ones lying inside given solids (IsInsideSolids), and flags whether it sits on the wall's
 * base and whether it touches a wall end (IsAtWallEdge). BuildLocationKey turns an opening
 * position into a rounded text key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;

namespace WallDimensioning;

public static class WallOpeningReader
{
	private static readonly BuiltInParameter[] WidthParameters = new BuiltInParameter[2]
	{
		BuiltInParameter.GENERIC_WIDTH,
		BuiltInParameter.FAMILY_WIDTH_PARAM
	};

	private static readonly BuiltInParameter[] HeightParameters = new BuiltInParameter[2]
	{
		BuiltInParameter.GENERIC_HEIGHT,
		BuiltInParameter.FAMILY_HEIGHT_PARAM
	};

	/// <summary>
	/// Reads width and height from the instance first and falls back to its type when the result is
	/// not positive. Returns null if either value is still missing, the level is absent, or reading
	/// the level elevation throws. Otherwise it returns width and the bottom and top elevations.
	/// </summary>
	private static (double W, double Alt, double Ust)? GetInsertBounds(Document doc, FamilyInstance ist)
	{
		FamilySymbol symbol = ist.Symbol;
		double genislik = ElementHelpers.GetPositiveDouble(ist, WidthParameters);
		if (genislik <= 0.0)
		{
			genislik = ElementHelpers.GetPositiveDouble(symbol, WidthParameters);
		}
		double yukseklik = ElementHelpers.GetPositiveDouble(ist, HeightParameters);
		if (yukseklik <= 0.0)
		{
			yukseklik = ElementHelpers.GetPositiveDouble(symbol, HeightParameters);
		}
		if (genislik <= 0.0 || yukseklik <= 0.0)
		{
			return null;
		}
		double alt;
		try
		{
			if (!(doc.GetElement(ist.LevelId) is Level level))
			{
				return null;
			}
			alt = GeometryUtils.GetLevelElevation(level);
		}
		catch
		{
			return null;
		}
		alt += ElementHelpers.GetPositiveDouble(ist, new BuiltInParameter[1] { (BuiltInParameter)(-1001361) });
		return (genislik, alt, alt + yukseklik);
	}

	/// <summary>
	/// Kaynak duvarın bu mahal kenarına düşen kapı, pencere ve boşluklarını yeni sıva duvarında boşluk
	/// olarak açar; (açılan, açılamayan) sayısını verir. Bir açıklık, merkezi sınır çizgisinin bu
	/// mahale düşen parçasına izdüştüğünde bu kenardadır; yeni duvarda aynı genişlik ve kotlarla açılır.
	/// </summary>
	public static (int, int) TransferOpenings(Document document, Wall sourceWall, Wall newWall, Curve boundaryCurve, IList<string> warnings)
	{
		int copied = 0, skipped = 0;
		// Only a straight boundary and a straight new wall are handled; anything else returns (0,
		// 0).
		if (!(boundaryCurve is Line sinir) || !((newWall?.Location as LocationCurve)?.Curve is Line yeni))
		{
			return (copied, skipped);
		}
		var acikliklar = new List<(XYZ Merkez, double W, double Alt, double Ust)>();
		try
		{
			// With all flags false, only hosted inserts such as doors and windows are returned. A
			// failure keeps whatever was collected before it.
			foreach (ElementId id in sourceWall.FindInserts(false, false, false, false))
			{
				Element eleman = document.GetElement(id);
				long kategori = ElementHelpers.GetCategoryId(eleman);
				if (eleman is FamilyInstance ist && (kategori == (long)BuiltInCategory.OST_Doors || kategori == (long)BuiltInCategory.OST_Windows)
					&& ist.Location is LocationPoint konum && GetInsertBounds(document, ist) is (double w, double alt, double ust))
				{
					acikliklar.Add((konum.Point, w, alt, ust));
				}
			}
		}
		catch
		{
		}
		foreach (InsertInfo bosluk in FindWallInserts(document, sourceWall))
		{
			// InsertInfo stores a centre elevation, so bottom and top are centre minus and plus
			// half the height.
			acikliklar.Add((bosluk.Location, bosluk.Width, bosluk.CenterElevation - bosluk.Height / 2.0, bosluk.CenterElevation + bosluk.Height / 2.0));
		}
		foreach (var (merkez, w, alt, ust) in acikliklar)
		{
			// Distances along a line are taken in plan, so the insert's own Z does not matter.
			double boy = GeometryUtils.DotProductXY(merkez - sinir.GetEndPoint(0), sinir.Direction);
			// An opening whose plan projection falls outside the boundary segment belongs to
			// another room edge. For a 5-unit boundary, a projection at 6 is skipped; this does
			// not count toward skipped.
			if (boy < 0.0 || boy > sinir.Length)
			{
				continue;
			}
			XYZ baslangic = yeni.GetEndPoint(0);
			XYZ yon = yeni.Direction;
			// s is the centre's plan distance from the new wall's start; the corners lie at s ±
			// w/2. For s = 3 and w = 1 they are 2.5 and 3.5 along the wall, at heights alt and
			// ust.
			double s = GeometryUtils.DotProductXY(merkez - baslangic, yon);
			try
			{
				document.Create.NewOpening(newWall, new XYZ(baslangic.X + yon.X * (s - w / 2.0), baslangic.Y + yon.Y * (s - w / 2.0), alt), new XYZ(baslangic.X + yon.X * (s + w / 2.0), baslangic.Y + yon.Y * (s + w / 2.0), ust));
				copied++;
			}
			catch (Exception ex)
			{
				// A failed opening is counted and reported with the new wall's id, and the loop
				// goes on.
				skipped++;
				warnings?.Add(TelbeMex.Core.Yerellestirme.Dil.F("Uyari_BoslukAcilamadi", ElementHelpers.GetIdValue(newWall.Id), ex.Message));
			}
		}
		return (copied, skipped);
	}

	public static List<InsertInfo> FindWallInserts(Document doc, Wall duvar, IList<Solid> griSolidler = null)
	{
		List<InsertInfo> list = new List<InsertInfo>();
		ICollection<ElementId> ekler;
		try
		{
			// Includes rectangular openings and shared embedded inserts; if the query throws, the
			// result is an empty list.
			ekler = duvar.FindInserts(true, false, false, true);
		}
		catch
		{
			return list;
		}
		BoundingBoxXYZ duvarKutusu = duvar.get_BoundingBox(null);
		// Null when the wall has no bounding box, which leaves every opening marked as not on
		// level.
		double? duvarAltZ = duvarKutusu?.Min.Z;
		foreach (ElementId item in ekler)
		{
			if (!(doc.GetElement(item) is Opening opening))
			{
				continue;
			}
			double genislik = 0.0;
			double yukseklik = 0.0;
			double altZ = 0.0;
			XYZ planMerkez = null;
			XYZ merkez = null;
			try
			{
				IList<XYZ> boundaryRect = opening.BoundaryRect;
				if (boundaryRect != null && boundaryRect.Count >= 2)
				{
					XYZ kose1 = boundaryRect[0];
					XYZ kose2 = boundaryRect[1];
					// Width is the plan distance between the first two corners. For corners
					// (0,0,1) and (3,4,3): width 5, height 2, bottom 1, plan centre (1.5,2).
					genislik = Math.Sqrt((kose2.X - kose1.X) * (kose2.X - kose1.X) + (kose2.Y - kose1.Y) * (kose2.Y - kose1.Y));
					yukseklik = Math.Abs(kose2.Z - kose1.Z);
					altZ = Math.Min(kose1.Z, kose2.Z);
					planMerkez = new XYZ((kose1.X + kose2.X) / 2.0, (kose1.Y + kose2.Y) / 2.0, 0.0);
					merkez = new XYZ((kose1.X + kose2.X) / 2.0, (kose1.Y + kose2.Y) / 2.0, (kose1.Z + kose2.Z) / 2.0);
				}
			}
			catch
			{
			}
			if (genislik <= 0.0 || yukseklik <= 0.0)
			{
				BoundingBoxXYZ kutu = opening.get_BoundingBox(null);
				if (kutu == null)
				{
					continue;
				}
				// Falls back to the bounding box and takes the larger plan extent as width: a 2 ×
				// 0.5 box gives width 2.
				genislik = Math.Max(kutu.Max.X - kutu.Min.X, kutu.Max.Y - kutu.Min.Y);
				yukseklik = kutu.Max.Z - kutu.Min.Z;
				altZ = kutu.Min.Z;
				planMerkez = new XYZ((kutu.Min.X + kutu.Max.X) / 2.0, (kutu.Min.Y + kutu.Max.Y) / 2.0, 0.0);
				merkez = new XYZ(planMerkez.X, planMerkez.Y, (kutu.Min.Z + kutu.Max.Z) / 2.0);
				if (genislik <= 0.0 || yukseklik <= 0.0)
				{
					continue;
				}
			}
			// An opening is kept when no solids are given or its centre is not inside them.
			if (griSolidler == null || griSolidler.Count <= 0 || !IsInsideSolids(duvar, griSolidler, merkez))
			{
				bool kotta = duvarAltZ.HasValue && Math.Abs(altZ - duvarAltZ.Value) < UnitConverter.FromCentimeters(2.0);
				// On level means the bottom is within 2 cm of the wall's bottom, and then the
				// bottom edge is left out of the perimeter. For height 2 and width 1 this gives 5
				// instead of 6.
				double cevre = 2.0 * yukseklik + (kotta ? genislik : (2.0 * genislik));
				list.Add(new InsertInfo
				{
					Width = genislik,
					Height = yukseklik,
					Area = genislik * yukseklik,
					Perimeter = cevre,
					IsOnLevel = kotta,
					Location = planMerkez,
					CenterElevation = altZ + yukseklik / 2.0,
					TouchesWallEnd = IsAtWallEdge(duvar, duvarKutusu, planMerkez, altZ, altZ + yukseklik)
				});
			}
		}
		return list;
	}

	/// <summary>
	/// True when the opening's bottom or top is within 2 cm of the wall box, or its plan centre
	/// projects within 2 cm of either end of the wall curve. Any failure yields false.
	/// </summary>
	private static bool IsAtWallEdge(Wall duvar, BoundingBoxXYZ hostBb, XYZ acilanMerkez, double acilanZmin, double acilanZmax)
	{
		double tolerans = UnitConverter.FromCentimeters(2.0);
		if (hostBb != null)
		{
			if (Math.Abs(acilanZmin - hostBb.Min.Z) < tolerans)
			{
				return true;
			}
			if (Math.Abs(acilanZmax - hostBb.Max.Z) < tolerans)
			{
				return true;
			}
		}
		if (duvar == null || acilanMerkez == null)
		{
			return false;
		}
		try
		{
			Curve curve = (duvar.Location as LocationCurve)?.Curve;
			if (curve == null)
			{
				return false;
			}
			double length = curve.Length;
			if (length <= 0.0)
			{
				return false;
			}
			// Projects at the curve's own height so that only the plan position counts.
			IntersectionResult intersectionResult = curve.Project(new XYZ(acilanMerkez.X, acilanMerkez.Y, curve.GetEndPoint(0).Z));
			if (intersectionResult == null)
			{
				return false;
			}
			double boy = curve.ComputeNormalizedParameter(intersectionResult.Parameter) * length;
			return boy <= tolerans || boy >= length - tolerans;
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// Tests the centre, then points half a wall thickness to either side along the wall's
	/// orientation, so an opening on a solid's face still counts. Without a usable orientation or
	/// thickness, only the centre is tested.
	/// </summary>
	private static bool IsInsideSolids(Wall duvar, IList<Solid> griSolidler, XYZ acilanMerkez)
	{
		if (acilanMerkez == null)
		{
			return false;
		}
		if (SolidOperations.IntersectsAnySolid(griSolidler, acilanMerkez))
		{
			return true;
		}
		XYZ normal;
		double yariKalinlik;
		try
		{
			normal = duvar?.Orientation;
			yariKalinlik = (duvar?.Width ?? 0.0) / 2.0;
		}
		catch
		{
			return false;
		}
		if (normal == null || yariKalinlik <= 0.0)
		{
			return false;
		}
		try
		{
			normal = normal.Normalize();
		}
		catch
		{
			return false;
		}
		if (normal.IsZeroLength())
		{
			return false;
		}
		if (!SolidOperations.IntersectsAnySolid(griSolidler, acilanMerkez + normal * yariKalinlik))
		{
			return SolidOperations.IntersectsAnySolid(griSolidler, acilanMerkez - normal * yariKalinlik);
		}
		return true;
	}

	/// <summary>
	/// Builds "wallId:along:height", with both distances rounded to 5 cm steps. A centre 117 cm
	/// along the wall gives 23, so openings within about 2.5 cm of each other share a key. Returns
	/// null for non-line walls or on failure.
	/// </summary>
	public static string BuildLocationKey(Wall duvar, double acilanY, XYZ acilanMerkez)
	{
		if (duvar == null || acilanMerkez == null)
		{
			return null;
		}
		try
		{
			if ((duvar.Location as LocationCurve)?.Curve is not Line line)
			{
				return null;
			}
			XYZ endPoint = line.GetEndPoint(0);
			XYZ yon = line.Direction;
			double boy = (acilanMerkez.X - endPoint.X) * yon.X + (acilanMerkez.Y - endPoint.Y) * yon.Y;
			double adim = UnitConverter.FromCentimeters(5.0);
			return string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}", ElementHelpers.GetIdValue(duvar.Id), (int)Math.Round(boy / adim), (int)Math.Round(acilanY / adim));
		}
		catch
		{
			return null;
		}
	}

	/// <summary>
	/// Filled by FindWallInserts. Location is the plan centre with Z 0, and CenterElevation carries
	/// the height.
	/// </summary>
	public sealed class InsertInfo
	{
		public double Width;

		public double Height;

		public double Area;

		public double Perimeter;

		public double CenterElevation;

		public bool IsOnLevel;

		public XYZ Location;

		public bool TouchesWallEnd;
	}
}
