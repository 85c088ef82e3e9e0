using Autodesk.Revit.DB;
using Estimating;
using TelbeMex.Core.Config;
using TelbeMex.Core.Sove;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace WallDimensioning
{
	public static partial class SoveGeometry
	{
		/// <summary>
		/// The candidate of a door or window whose host wall has plaster walls, or null. Positions
		/// across the wall are taken along the right-hand normal of its location line, from the face on
		/// the left (position 0) to the other face (the wall's thickness); a plaster wall on the left
		/// face is an active flag. Only plaster walls that run past the opening's middle face it, and
		/// only interior ones (second key part a room id): an exterior "DIS-" key belongs to the
		/// exterior job, and a strip keyed after it would resolve to the host wall again.
		/// </summary>
		private static SoveCandidate BuildCandidateFor(Document doc, SivaAyarlari settings, FamilyInstance fi, Dictionary<long, List<Wall>> typeWalls)
		{
			Wall host = fi.Host as Wall;
			List<Wall> walls;
			if (host == null || !typeWalls.TryGetValue(ElementHelpers.GetIdValue(host.Id), out walls) || !((host.Location as LocationCurve)?.Curve is Line line)) { return null; }
			SoveJob job = new SoveJob { SourceId = ElementHelpers.GetIdValue(fi.Id), Start = line.GetEndPoint(0), Direction = line.Direction, Normal = line.Direction.CrossProduct(XYZ.BasisZ) };
			SoveCandidate candidate = new SoveCandidate { SourceElement = fi, SourceWall = host, Job = job };
			var along = GetProjectionRange(doc, fi, job.Direction, job.Start);
			var across = GetProjectionRange(doc, fi, job.Normal, job.Start);
			var height = GetProjectionRange(doc, fi, XYZ.BasisZ, job.Start);
			SectionInput input = job.Input;
			foreach (Wall w in walls)
			{
				string key = WallKeys.ReadWallKey(w);
				double? side = ProjectedDistance(w, job.Normal, job.Start);
				double? middle = ProjectedDistance(w, job.Direction, job.Start);
				double length = (w.Location as LocationCurve)?.Curve?.Length ?? 0.0;
				if (side == null || middle == null || candidate.WallsByKey.ContainsKey(key) || !long.TryParse(key.Split('|').ElementAtOrDefault(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out _)
					|| (along.HasValue && System.Math.Abs(middle.Value - ((along.Value.min + along.Value.max) / 2)) > length / 2)) { continue; }
				candidate.WallsByKey[key] = w;
				input.Openings.Add(new LabeledFlag { Label = key, Active = side.Value < 0 });
			}
			input.IsSymmetric = IsDoor(fi);
			input.Thickness = host.Width;
			input.ProfileSource = along.HasValue && height.HasValue ? ProfilKaynagi.Kaba : ProfilKaynagi.Yok;
			if (input.ProfileSource == ProfilKaynagi.Kaba)
			{
				job.Along0 = along.Value.min;
				job.Along1 = along.Value.max;
				job.Bottom = job.Start.Z + height.Value.min;
				job.Top = job.Start.Z + height.Value.max;
				input.Span = job.Along1 - job.Along0;
				input.Depth = job.Top - job.Bottom;
			}
			double thickness = input.Thickness;
			double from = across.HasValue ? across.Value.min + (thickness / 2) : 0.0;
			double to = across.HasValue ? across.Value.max + (thickness / 2) : 0.0;
			double closure = UnitConverter.FromCentimeters(settings.SoveKapanisCm);
			if (!across.HasValue || to <= 0.0 || from >= thickness)
			{
				// No cut solid, or one that lies outside the wall: nothing tells where the frame is.
				input.ClosureSource = KapanisKaynagi.Cozulemedi;
			}
			else if (from > SectionCalculator.Tolerance || to < thickness - SectionCalculator.Tolerance)
			{
				// A cut that stops inside the wall is the frame: the reveals run from the faces to it.
				(input.ClosureSource, input.StartPosition, input.EndPosition) = (KapanisKaynagi.DogramaGeometrisi, from, to);
			}
			else if (closure > 0.0)
			{
				// A cut through the whole wall gives no frame plane: the setting's distance from each face.
				(input.ClosureSource, input.StartPosition, input.EndPosition) = (KapanisKaynagi.Ayar, closure, thickness - closure);
			}
			else
			{
				(input.ClosureSource, input.StartPosition, input.EndPosition) = (KapanisKaynagi.OrtaDuzlem, thickness / 2, thickness / 2);
			}
			job.Result = SectionCalculator.Calculate(input);
			return candidate;
		}

		public sealed partial class SoveCandidate
		{
			public SoveJob Job;
		}

		/// <summary>
		/// A door's or window's reveal: the section and its result, and where the opening lies (along
		/// the host's location line from its start, heights in model Z).
		/// </summary>
		public sealed class SoveJob
		{
			public SectionInput Input = new SectionInput();
			public SectionResult Result;
			public long SourceId;
			public XYZ Start;
			public XYZ Direction;
			public XYZ Normal;
			public double Along0;
			public double Along1;
			public double Bottom;
			public double Top;
			public bool Selected => Result.Result == SoveRet.Yok;
			/// <summary>Running metres of reveal: the strips' widths along the opening's edges.</summary>
			public double MetrajMetre => Result.Strips.Sum(static s => UnitConverter.ToMeters(s.Width));
			/// <summary>Approximate: measured on a nominal profile or up to the wall's mid plane.</summary>
			public bool IsApproximate => Result.UsesMidPlane;
			public SoveRet ReportKey() { return Result.Result; }
			public long GetSourceId() { return SourceId; }
		}
	}
}
