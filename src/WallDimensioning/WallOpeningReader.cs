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
	/// Returns width and bottom and top elevations, or null when any size or the level cannot be
	/// read. Instance parameters win over type parameters.
	/// </summary>
	private static (double W, double Alt, double Ust)? GetInsertBounds(Document doc, FamilyInstance ist)
	{
		FamilySymbol symbol = ist.Symbol;
		double num = ElementHelpers.GetPositiveDouble(ist, WidthParameters);
		if (num <= 0.0)
		{
			num = ElementHelpers.GetPositiveDouble(symbol, WidthParameters);
		}
		double num2 = ElementHelpers.GetPositiveDouble(ist, HeightParameters);
		if (num2 <= 0.0)
		{
			num2 = ElementHelpers.GetPositiveDouble(symbol, HeightParameters);
		}
		if (num <= 0.0 || num2 <= 0.0)
		{
			return null;
		}
		double num4;
		try
		{
			if (!(doc.GetElement(ist.LevelId) is Level level))
			{
				return null;
			}
			num4 = GeometryUtils.GetLevelElevation(level);
		}
		catch
		{
			return null;
		}
		// Adds the parameter's value to the level elevation; GetPositiveDouble's result for a
		// missing parameter is not shown here.
		num4 += ElementHelpers.GetPositiveDouble(ist, new BuiltInParameter[1] { (BuiltInParameter)(-1001361) });
		return (num, num4, num4 + num2);
	}

	/// <summary>
	/// Kaynak duvarın bu mahal kenarına düşen kapı, pencere ve boşluklarını yeni sıva duvarında boşluk
	/// olarak açar; (açılan, açılamayan) sayısını verir. Bir açıklık, merkezi sınır çizgisinin bu
	/// mahale düşen parçasına izdüştüğünde bu kenardadır; yeni duvarda aynı genişlik ve kotlarla açılır.
	/// </summary>
	public static (int, int) TransferOpenings(Document document, Wall sourceWall, Wall newWall, Curve boundaryCurve, IList<string> warnings)
	{
		int copied = 0, skipped = 0;
		if (!(boundaryCurve is Line sinir) || !((newWall?.Location as LocationCurve)?.Curve is Line yeni))
		{
			return (copied, skipped);
		}
		var acikliklar = new List<(XYZ Merkez, double W, double Alt, double Ust)>();
		try
		{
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
			acikliklar.Add((bosluk.Location, bosluk.Width, bosluk.CenterElevation - bosluk.Height / 2.0, bosluk.CenterElevation + bosluk.Height / 2.0));
		}
		foreach (var (merkez, w, alt, ust) in acikliklar)
		{
			// Distances along a line are taken in plan, so the insert's own Z does not matter.
			double boy = GeometryUtils.DotProductXY(merkez - sinir.GetEndPoint(0), sinir.Direction);
			if (boy < 0.0 || boy > sinir.Length)
			{
				continue;
			}
			XYZ baslangic = yeni.GetEndPoint(0);
			XYZ yon = yeni.Direction;
			double s = GeometryUtils.DotProductXY(merkez - baslangic, yon);
			try
			{
				document.Create.NewOpening(newWall, new XYZ(baslangic.X + yon.X * (s - w / 2.0), baslangic.Y + yon.Y * (s - w / 2.0), alt), new XYZ(baslangic.X + yon.X * (s + w / 2.0), baslangic.Y + yon.Y * (s + w / 2.0), ust));
				copied++;
			}
			catch (Exception ex)
			{
				skipped++;
				warnings?.Add(TelbeMex.Core.Yerellestirme.Dil.F("Uyari_BoslukAcilamadi", ElementHelpers.GetIdValue(newWall.Id), ex.Message));
			}
		}
		return (copied, skipped);
	}

	public static List<InsertInfo> FindWallInserts(Document doc, Wall duvar, IList<Solid> griSolidler = null)
	{
		List<InsertInfo> list = new List<InsertInfo>();
		ICollection<ElementId> collection;
		try
		{
			// Failure to list inserts yields an empty list rather than an exception.
			collection = duvar.FindInserts(true, false, false, true);
		}
		catch
		{
			return list;
		}
		BoundingBoxXYZ boundingBox = duvar.get_BoundingBox(null);
		double? num = boundingBox?.Min.Z;
		foreach (ElementId item in collection)
		{
			if (!(doc.GetElement(item) is Opening opening))
			{
				continue;
			}
			double num2 = 0.0;
			double num3 = 0.0;
			double z = 0.0;
			XYZ xYZ = null;
			XYZ xYZ2 = null;
			try
			{
				IList<XYZ> boundaryRect = opening.BoundaryRect;
				if (boundaryRect != null && boundaryRect.Count >= 2)
				{
					XYZ xYZ3 = boundaryRect[0];
					XYZ xYZ4 = boundaryRect[1];
					// Width is the horizontal distance between the two rectangle corners, height
					// the vertical one; e.g. corners (0,0,1) and (3,4,3) give width 5 and height
					// 2.
					num2 = Math.Sqrt((xYZ4.X - xYZ3.X) * (xYZ4.X - xYZ3.X) + (xYZ4.Y - xYZ3.Y) * (xYZ4.Y - xYZ3.Y));
					num3 = Math.Abs(xYZ4.Z - xYZ3.Z);
					z = Math.Min(xYZ3.Z, xYZ4.Z);
					xYZ = new XYZ((xYZ3.X + xYZ4.X) / 2.0, (xYZ3.Y + xYZ4.Y) / 2.0, 0.0);
					xYZ2 = new XYZ((xYZ3.X + xYZ4.X) / 2.0, (xYZ3.Y + xYZ4.Y) / 2.0, (xYZ3.Z + xYZ4.Z) / 2.0);
				}
			}
			catch
			{
			}
			// Falls back to the bounding box when the rectangle is missing or degenerate; width
			// then takes the larger plan extent, which overstates it for walls that are not
			// axis-aligned.
			if (num2 <= 0.0 || num3 <= 0.0)
			{
				BoundingBoxXYZ boundingBox2 = opening.get_BoundingBox(null);
				if (boundingBox2 == null)
				{
					continue;
				}
				num2 = Math.Max(boundingBox2.Max.X - boundingBox2.Min.X, boundingBox2.Max.Y - boundingBox2.Min.Y);
				num3 = boundingBox2.Max.Z - boundingBox2.Min.Z;
				z = boundingBox2.Min.Z;
				xYZ = new XYZ((boundingBox2.Min.X + boundingBox2.Max.X) / 2.0, (boundingBox2.Min.Y + boundingBox2.Max.Y) / 2.0, 0.0);
				xYZ2 = new XYZ(xYZ.X, xYZ.Y, (boundingBox2.Min.Z + boundingBox2.Max.Z) / 2.0);
				if (num2 <= 0.0 || num3 <= 0.0)
				{
					continue;
				}
			}
			// Openings whose centre lies in the given solids are skipped, so they are not
			// deducted.
			if (griSolidler == null || griSolidler.Count <= 0 || !IsInsideSolids(duvar, griSolidler, xYZ2))
			{
				// An opening starting within 2 cm of the wall bottom counts as on level; its
				// bottom edge then drops out of the perimeter, e.g. 1 x 2 gives 2*2+1 = 5 instead
				// of 6.
				bool flag = num.HasValue && Math.Abs(z - num.Value) < UnitConverter.FromCentimeters(2.0);
				double num4 = 2.0 * num3 + (flag ? num2 : (2.0 * num2));
				list.Add(new InsertInfo
				{
					Width = num2,
					Height = num3,
					Area = num2 * num3,
					Perimeter = num4,
					IsOnLevel = flag,
					Location = xYZ,
					CenterElevation = z + num3 / 2.0,
					TouchesWallEnd = IsAtWallEdge(duvar, boundingBox, xYZ, z, z + num3)
				});
			}
		}
		return list;
	}

	/// <summary>
	/// True when the opening's bottom or top is within 2 cm of the wall's box, or its centre
	/// projects within 2 cm of either end of the location curve.
	/// </summary>
	private static bool IsAtWallEdge(Wall duvar, BoundingBoxXYZ hostBb, XYZ acilanMerkez, double acilanZmin, double acilanZmax)
	{
		double num = UnitConverter.FromCentimeters(2.0);
		if (hostBb != null)
		{
			if (Math.Abs(acilanZmin - hostBb.Min.Z) < num)
			{
				return true;
			}
			if (Math.Abs(acilanZmax - hostBb.Max.Z) < num)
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
			IntersectionResult intersectionResult = curve.Project(new XYZ(acilanMerkez.X, acilanMerkez.Y, curve.GetEndPoint(0).Z));
			if (intersectionResult == null)
			{
				return false;
			}
			// Converts the projected parameter to a distance along the curve so the tolerance is
			// in length units.
			double num2 = curve.ComputeNormalizedParameter(intersectionResult.Parameter) * length;
			return num2 <= num || num2 >= length - num;
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// Tests the centre, then the two points half a wall width away on each face, since a solid may
	/// sit only against one face.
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
		XYZ xYZ;
		double num;
		try
		{
			xYZ = duvar?.Orientation;
			num = (duvar?.Width ?? 0.0) / 2.0;
		}
		catch
		{
			return false;
		}
		if (xYZ == null || num <= 0.0)
		{
			return false;
		}
		try
		{
			xYZ = xYZ.Normalize();
		}
		catch
		{
			return false;
		}
		if (xYZ.IsZeroLength())
		{
			return false;
		}
		if (!SolidOperations.IntersectsAnySolid(griSolidler, acilanMerkez + xYZ * num))
		{
			return SolidOperations.IntersectsAnySolid(griSolidler, acilanMerkez - xYZ * num);
		}
		return true;
	}

	/// <summary>
	/// Key is wall id, position along the wall and height, each rounded to 5 cm steps; e.g. 1.23 m
	/// along becomes 25. Only straight walls get a key; others return null.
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
			XYZ xYZ = line.Direction;
			double value = (acilanMerkez.X - endPoint.X) * xYZ.X + (acilanMerkez.Y - endPoint.Y) * xYZ.Y;
			double num = UnitConverter.FromCentimeters(5.0);
			return string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}", ElementHelpers.GetIdValue(duvar.Id), (int)Math.Round(value / num), (int)Math.Round(acilanY / num));
		}
		catch
		{
			return null;
		}
	}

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
