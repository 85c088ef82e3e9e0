using Autodesk.Revit.DB;
using TelbeMex.Core.Config;
using TelbeMex.Core.Sove;
using System.Collections.Generic;
using System.Linq;

namespace WallDimensioning
{
	public sealed class SoveProcessor
	{
		public const string SoveMarker = "SOVE";
		private readonly Document _doc;
		private readonly SivaAyarlari _settings;
		private int _plasterCreatedCount;
		private readonly List<Element> _sivaCreatedElements = new List<Element>();
		private readonly List<string> _warnings = new List<string>();
		private readonly List<string> _messages = new List<string>();
		private List<SoveGeometry.SoveCandidate> _sivaCandidates = new List<SoveGeometry.SoveCandidate>();
		public SoveProcessor(Document doc, SivaAyarlari settings) { _doc = doc; _settings = settings; }
		public IList<Element> GetCreatedElements() { return _sivaCreatedElements; }
		public int GetCreatedCount() { return _plasterCreatedCount; }
		public IList<string> GetMessages() { return _messages; }
		public IList<string> GetWarnings() { return _warnings; }
		public List<SoveGeometry.SoveCandidate> GetCandidates() { return _sivaCandidates; }
		private void SetCandidates(List<SoveGeometry.SoveCandidate> value) { _sivaCandidates = value; }
		/// <summary>
		/// Only candidates with a job that is selected contribute; the sum is in the jobs' metre
		/// quantity.
		/// </summary>
		public double SumSoveValues() { return GetCandidates().Where(static x => x.Job != null && x.Job.Selected).Sum(static x => x.Job.MetrajMetre); }

		public List<long> GetMatchingIds(SoveRet kind)
		{
			// Includes selected and unselected jobs alike; only the report kind filters.
			return GetCandidates().Where(x => x.Job != null && x.Job.ReportKey() == kind).Select(static x => x.Job.RuleId()).ToList();
		}
		public List<long> GetFilteredIds() { return GetCandidates().Where(static x => x.Job != null && x.Job.Selected && x.Job.IsRadiator).Select(static x => x.Job.RuleId()).ToList(); }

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
		private Element CreateWall(PlacementSpec spec, double offset, WallType wallType, string key)
		{
			// Placements shorter than 0.2 cm or thinner than 1 cm create nothing and return null,
			// so callers must handle a null result.
			if (spec.Length < UnitConverter.FromCentimeters(0.2) || spec.Width < UnitConverter.FromCentimeters(1d)) { return null; }
			XYZ p1 = spec.Origin;
			XYZ p2 = new XYZ(p1.X + spec.Direction.X * spec.Length, p1.Y + spec.Direction.Y * spec.Length, p1.Z);
			// Checked again on the built endpoints because Direction need not be unit length, so
			// the actual segment can be shorter than Length.
			if (p1.DistanceTo(p2) < UnitConverter.FromCentimeters(0.2)) { return null; }
			Level level = GeometryUtils.FindNearestLevel(_doc, p1.Z);
			// Base offset is the origin height above the nearest level, so the wall sits at the
			// spec's Z even when that level is not exactly at it.
			Wall wall = Wall.Create(_doc, Line.CreateBound(p1, p2), wallType.Id, level.Id, spec.Width, p1.Z - GeometryUtils.GetLevelElevation(level), false, false);
			// End joins are turned off so the thin finish wall does not join and reshape the host
			// or neighbouring walls.
			WallParameters.DisallowEndJoins(wall);
			WallParameters.ClearWallOffset(wall);
			// The key lets BuildSoveCandidates map this element back to its base wall.
			WallKeys.WriteWallKey(wall, key);
			return wall;
		}
		/// <summary>
		/// Builds a rectangle from Origin, Width along Perpendicular and Length along Direction,
		/// all at the origin's Z.
		/// </summary>
		private Element CreateFloor(PlacementSpec spec, double offset, FloorType floorType, string key)
		{
			if (spec.Length < UnitConverter.FromCentimeters(0.2) || spec.Width < UnitConverter.FromCentimeters(1d)) { return null; }
			XYZ dir = spec.Direction;
			XYZ perp = spec.Perpendicular;
			XYZ origin = spec.Origin;
			XYZ[] corners =
			{
				origin,
				new XYZ(origin.X + perp.X * spec.Width, origin.Y + perp.Y * spec.Width, origin.Z),
				new XYZ(origin.X + perp.X * spec.Width + dir.X * spec.Length, origin.Y + perp.Y * spec.Width + dir.Y * spec.Length, origin.Z),
				new XYZ(origin.X + dir.X * spec.Length, origin.Y + dir.Y * spec.Length, origin.Z)
			};
			CurveLoop loop = new CurveLoop();
			for (int i = 0; i < 4; i++)
			{
				// Any edge under 0.1 cm aborts the floor, since a degenerate edge would make the
				// loop invalid.
				if (corners[i].DistanceTo(corners[(i + 1) % 4]) < UnitConverter.FromCentimeters(0.1)) { return null; }
				loop.Append(Line.CreateBound(corners[i], corners[(i + 1) % 4]));
			}
			Level level = GeometryUtils.FindNearestLevel(_doc, origin.Z);
			Floor floor = Floor.Create(_doc, new List<CurveLoop> { loop }, floorType.Id, level.Id);
			// Floor.Create places the slab on the level, so the height offset is set afterwards to
			// lift it to origin.Z.
			ElementHelpers.SetDoubleParameter(floor, BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, origin.Z - GeometryUtils.GetLevelElevation(level));
			WallKeys.WriteWallKey(floor, key);
			return floor;
		}

		private sealed class PlacementSpec
		{
			public XYZ Origin;
			public XYZ Direction;
			public XYZ Perpendicular;
			public double Length;
			public double Width;
		}
	}
}
