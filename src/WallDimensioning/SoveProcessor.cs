/*
 * Runs one reveal pass over a document and keeps the results for later queries. Process deletes
 * walls and floors whose key is a SOVE code, rebuilds candidates through
 * SoveGeometry.BuildSoveCandidates, and turns each strip of every selected job into a wall (jamb
 * sides) or a floor (other sides). Created elements, their count, messages and warnings build up
 * in instance fields. Calling Process again on the same instance replaces the candidates but
 * appends to these fields. The query methods filter the current candidates by their job's report
 * kind, selection or approximate flag.
 */
using Autodesk.Revit.DB;
using TelbeMex.Core.Config;
using TelbeMex.Core.Sove;
using TelbeMex.Core.Yerellestirme;
using Estimating;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace WallDimensioning
{
	public sealed class SoveProcessor
	{
		/// <summary>
		/// Written into each created element's key as the marker part passed to
		/// WallKeys.FormatSideKey.
		/// </summary>
		public const string SoveMarker = "SOVE";
		private readonly Document _doc;
		private readonly SivaAyarlari _settings;
		private int _plasterCreatedCount;
		private readonly List<Element> _sivaCreatedElements = new List<Element>();
		private readonly List<string> _warnings = new List<string>();
		private readonly List<string> _messages = new List<string>();
		/// <summary>
		/// Replaced on every Process; until the first run the queries see an empty list and return
		/// empty lists or zero.
		/// </summary>
		private List<SoveGeometry.SoveCandidate> _sivaCandidates = new List<SoveGeometry.SoveCandidate>();
		public SoveProcessor(Document doc, SivaAyarlari settings) { _doc = doc; _settings = settings; }
		public IList<Element> GetCreatedElements() { return _sivaCreatedElements; }
		public int GetCreatedCount() { return _plasterCreatedCount; }
		public IList<string> GetMessages() { return _messages; }
		public IList<string> GetWarnings() { return _warnings; }
		public List<SoveGeometry.SoveCandidate> GetCandidates() { return _sivaCandidates; }
		private void SetCandidates(List<SoveGeometry.SoveCandidate> value) { _sivaCandidates = value; }
		/// <summary>
		/// Total MetrajMetre of selected jobs; candidates without a job are skipped.
		/// </summary>
		public double SumSoveValues() { return GetCandidates().Where(static x => x.Job != null && x.Job.Selected).Sum(static x => x.Job.MetrajMetre); }

		/// <summary>
		/// Source ids of candidates whose job ReportKey equals kind, whether or not the job is
		/// selected.
		/// </summary>
		public List<long> GetMatchingIds(SoveRet kind)
		{
			return GetCandidates().Where(x => x.Job != null && x.Job.ReportKey() == kind).Select(static x => x.Job.GetSourceId()).ToList();
		}
		public List<long> GetApproximateIds() { return GetCandidates().Where(static x => x.Job != null && x.Job.Selected && x.Job.IsApproximate).Select(static x => x.Job.GetSourceId()).ToList(); }

		/// <summary>
		/// Replaces the reveal strips: removes the earlier ones, builds the candidates and places each
		/// selected job's strips, side strips as walls of wallType on the jambs, lintel and sill strips
		/// as floors of floorType, each from its plaster face into the wall and keyed
		/// "marker|room id|SOVE side" after the face's room. Messages and warnings tell the outcome.
		/// </summary>
		public void Process(WallType wallType, FloorType floorType)
		{
			// Gathers every wall and floor whose stored key is a SOVE code, so strips from a
			// previous run are removed before new ones are built; the deleted count goes into the
			// first message.
			List<ElementId> earlier = ElementHelpers.GetElementsOfType<Wall>(_doc).Cast<Element>().Concat(ElementHelpers.GetElementsOfType<Floor>(_doc))
				.Where(static e => StatusCodes.IsSoveCode(WallKeys.ReadWallKey(e))).Select(static e => e.Id).ToList();
			_messages.Add(Dil.F("Sove_EskiSilindi", ElementHelpers.DeleteElements(_doc, earlier)));
			SetCandidates(SoveGeometry.BuildSoveCandidates(_doc, _settings));
			// The floor type's compound-structure width serves as the thickness passed to
			// ResolveExtent and as CreateFloor's offset.
			double floorThickness = floorType.GetCompoundStructure().GetWidth();
			foreach (SoveGeometry.SoveJob job in GetCandidates().Where(static x => x.Job != null && x.Job.Selected).Select(static x => x.Job))
			{
				foreach (Strip strip in job.Result.Strips)
				{
					// A strip on the left face runs along the normal into the wall; there, looking in, the
					// viewer's left jamb is at the opening's far end along the wall.
					bool left = job.Input.Openings.First(f => f.Label == strip.Name).Active;
					// Only the left and right side strips become walls; every other strip becomes
					// a floor.
					bool side = strip.Side == SoveKenari.SolYan || strip.Side == SoveKenari.SagYan;
					// Floors start at Along0. A side strip whose being SolYan matches left sits at
					// Along1 minus half the wall width, and otherwise at Along0 plus half the
					// width, keeping the wall inside the opening. Example: Along0 2, Along1 3,
					// width 0.1 gives 2.95 or 2.05.
					double along = !side ? job.Along0 : (strip.Side == SoveKenari.SolYan) == left ? job.Along1 - (wallType.Width / 2) : job.Along0 + (wallType.Width / 2);
					// Shifts half the wall thickness along the normal, negative for the left face
					// and positive otherwise, to land on the plaster face. Example: Thickness 0.8
					// gives ±0.4.
					XYZ face = job.Start + (job.Direction * along) + (job.Normal * (left ? -job.Input.Thickness / 2 : job.Input.Thickness / 2));
					PlacementSpec spec = new PlacementSpec
					{
						Origin = new XYZ(face.X, face.Y, SectionMath.ResolveExtent(strip.Side, job.Bottom, job.Top, floorThickness)),
						Direction = left ? job.Normal : job.Normal.Negate(),
						Perpendicular = job.Direction,
						Length = strip.Length,
						Width = strip.Width
					};
					// Strip.Name is split on '|'; the first part and the invariant-culture number
					// in the second part become the key's text and room id.
					string[] parts = strip.Name.Split('|');
					string key = WallKeys.FormatSideKey(parts[0], long.Parse(parts[1], CultureInfo.InvariantCulture), SoveMarker, strip.Side.ToString());
					Element created = null;
					// An exception counts the same as a null result from the size guards: one
					// warning with the source id, then the next strip.
					try { created = side ? CreateWall(spec, wallType.Width / 2, wallType, key) : CreateFloor(spec, floorThickness, floorType, key); }
					catch { }
					if (created == null)
					{
						_warnings.Add(Dil.F("Sove_UretilemeyenSegment", job.GetSourceId()));
						continue;
					}
					_sivaCreatedElements.Add(created);
					_plasterCreatedCount++;
				}
			}
			_messages.Add(Dil.F("Sove_Uretildi", _plasterCreatedCount, SumSoveValues()));
			// Three report groups, the first merging two unresolved-closing kinds; a group adds a
			// warning only when it has ids, joined with ", ".
			List<(string Key, List<long> Ids)> notes = new List<(string, List<long>)>
			{
				("Sove_KapanisCozulemedi", GetMatchingIds(SoveRet.KapanisDuzlemiCozulemedi).Concat(GetMatchingIds(SoveRet.KapanisKonumuGecersiz)).ToList()),
				("Sove_KasaTamKapatiyor", GetMatchingIds(SoveRet.KasaTamKapatiyor)),
				("Sove_YaklasikOlcu", GetApproximateIds())
			};
			_warnings.AddRange(notes.Where(static n => n.Ids.Count > 0).Select(static n => Dil.F(n.Key, string.Join(", ", n.Ids))));
		}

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
		/// <summary>
		/// Returns null for a length under 0.2 cm or a width under 1 cm. The line runs from Origin
		/// along Direction at Origin's Z, and the strip width becomes the wall height. Base offset
		/// is Origin Z minus the nearest level's elevation; for example Z 10 over a level at 8
		/// gives 2.
		/// </summary>
		private Element CreateWall(PlacementSpec spec, double offset, WallType wallType, string key)
		{
			if (spec.Length < UnitConverter.FromCentimeters(0.2) || spec.Width < UnitConverter.FromCentimeters(1d)) { return null; }
			XYZ p1 = spec.Origin;
			XYZ p2 = new XYZ(p1.X + spec.Direction.X * spec.Length, p1.Y + spec.Direction.Y * spec.Length, p1.Z);
			if (p1.DistanceTo(p2) < UnitConverter.FromCentimeters(0.2)) { return null; }
			Level level = GeometryUtils.FindNearestLevel(_doc, p1.Z);
			Wall wall = Wall.Create(_doc, Line.CreateBound(p1, p2), wallType.Id, level.Id, spec.Width, p1.Z - GeometryUtils.GetLevelElevation(level), false, false);
			WallParameters.DisallowEndJoins(wall);
			WallParameters.ClearWallOffset(wall);
			WallKeys.WriteWallKey(wall, key);
			return wall;
		}
		/// <summary>
		/// Builds a rectangle of Length along Direction and Width along Perpendicular at Origin's
		/// Z, with edges origin, +perp, +perp+dir, +dir. Any edge under 0.1 cm returns null. The
		/// floor's height above the nearest level is set to Origin Z minus that level's elevation.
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
				if (corners[i].DistanceTo(corners[(i + 1) % 4]) < UnitConverter.FromCentimeters(0.1)) { return null; }
				loop.Append(Line.CreateBound(corners[i], corners[(i + 1) % 4]));
			}
			Level level = GeometryUtils.FindNearestLevel(_doc, origin.Z);
			Floor floor = Floor.Create(_doc, new List<CurveLoop> { loop }, floorType.Id, level.Id);
			ElementHelpers.SetDoubleParameter(floor, BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, origin.Z - GeometryUtils.GetLevelElevation(level));
			WallKeys.WriteWallKey(floor, key);
			return floor;
		}

		/// <summary>
		/// Perpendicular is read only by CreateFloor; CreateWall uses Origin, Direction, Length and
		/// Width.
		/// </summary>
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
