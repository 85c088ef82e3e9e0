/*
 * Detects clocks set backwards by keeping a high-water mark, the latest time seen, which only
 * moves forward. A rollback is reported only when now is more than the 6-hour grace period before
 * the mark. With a mark at 12:00, 06:30 passes but 05:59 is flagged.
 */
using System;

namespace App.Licensing
{
	public static class LicenseTimeRules
	{
		public static bool IsClockRolledBack(DateTimeOffset? highWaterMark, DateTimeOffset now)
		{
			return highWaterMark != null && now < highWaterMark.Value - LicenseTimeRules.gracePeriod;
		}

		public static DateTimeOffset? UpdateHighWaterMark(DateTimeOffset? highWaterMark, DateTimeOffset now)
		{
			// A missing mark takes now; an earlier or equal now leaves the mark unchanged.
			if (highWaterMark != null)
			{
				DateTimeOffset dateTimeOffset = highWaterMark.GetValueOrDefault();
				if (!(now > dateTimeOffset))
				{
					return highWaterMark;
				}
			}
			return new DateTimeOffset?(now);
		}

		public static bool IsClockRolledBack(LicenseState state, DateTimeOffset now)
		{
			// A null state never counts as rolled back.
			return state != null && LicenseTimeRules.IsClockRolledBack(state.GetLastSeenAt(), now);
		}

		public static void UpdateLastSeen(LicenseState state, DateTimeOffset now)
		{
			if (state == null)
			{
				return;
			}
			state.SetLastSeenAt(LicenseTimeRules.UpdateHighWaterMark(state.GetLastSeenAt(), now));
		}

		public static void UpdateTrialTime(TrialRecord record, DateTimeOffset now)
		{
			if (record == null)
			{
				return;
			}
			record.LastSeen = LicenseTimeRules.UpdateHighWaterMark(record.LastSeen, now);
		}

		public static readonly TimeSpan gracePeriod = TimeSpan.FromHours(6.0);
	}
}
