/*
 * Snapshot of a device's license: key, activation instance, device fingerprint, three optional
 * timestamps, device count and limit, and a validity flag. ToDictionary and FromDictionary convert
 * it to and from the string-keyed form that LicenseStorage serializes as JSON. The two methods
 * must use the same keys and types. A renamed key reads back as its default value.
 */
using System;
using Estimating;
using System.Collections.Generic;
using System.Globalization;

namespace App.Licensing
{
	public sealed class LicenseState
	{
		public string GetLicenseKey()
		{
			return licenseKey;
		}

		public void SetLicenseKey(string value)
		{
			licenseKey = value;
		}

		public string GetInstanceId()
		{
			return instanceId;
		}

		public void SetInstanceId(string value)
		{
			instanceId = value;
		}

		public string GetDeviceFingerprint()
		{
			return deviceFingerprint;
		}

		public void SetDeviceFingerprint(string value)
		{
			deviceFingerprint = value;
		}

		public DateTimeOffset? GetLastValidatedAt()
		{
			return lastValidatedAt;
		}

		public void SetLastValidatedAt(DateTimeOffset? value)
		{
			lastValidatedAt = value;
		}

		public DateTimeOffset? GetLastSeenAt()
		{
			return lastSeenAt;
		}

		public void SetLastSeenAt(DateTimeOffset? value)
		{
			lastSeenAt = value;
		}

		public DateTimeOffset? GetExpiresAt()
		{
			return expiresAt;
		}

		public void SetExpiresAt(DateTimeOffset? value)
		{
			expiresAt = value;
		}

		public int GetDeviceCount()
		{
			return deviceCount;
		}

		public void SetDeviceCount(int value)
		{
			deviceCount = value;
		}

		public int GetDeviceLimit()
		{
			return deviceLimit;
		}

		public void SetDeviceLimit(int value)
		{
			deviceLimit = value;
		}

		public bool GetIsValid()
		{
			return isValid;
		}

		public void SetIsValid(bool value)
		{
			isValid = value;
		}

		public Dictionary<string, object> ToDictionary()
		{
			// Null strings are written as empty strings, so a round trip never yields a null key,
			// instance or fingerprint.
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{
					"lisans",
					this.GetLicenseKey() ?? ""
				},
				{
					"aktivasyon",
					this.GetInstanceId() ?? ""
				},
				{
					"parmak",
					this.GetDeviceFingerprint() ?? ""
				}
			};
			Dictionary<string, object> dictionary2 = dictionary;
			string key = "sonDogrulama";
			DateTimeOffset? dateTimeOffset = this.GetLastValidatedAt();
			// Each timestamp is converted to UTC and written in the round-trip "o" format, ending
			// in Z; an absent timestamp is stored as null. ParseDate reads either form back.
			dictionary2.Add(key, (dateTimeOffset != null) ? dateTimeOffset.GetValueOrDefault().UtcDateTime.ToString("o", CultureInfo.InvariantCulture) : null);
			Dictionary<string, object> dictionary3 = dictionary;
			string key2 = "sonGorulen";
			dateTimeOffset = this.GetLastSeenAt();
			dictionary3.Add(key2, (dateTimeOffset != null) ? dateTimeOffset.GetValueOrDefault().UtcDateTime.ToString("o", CultureInfo.InvariantCulture) : null);
			Dictionary<string, object> dictionary4 = dictionary;
			string key3 = "bitis";
			dateTimeOffset = this.GetExpiresAt();
			dictionary4.Add(key3, (dateTimeOffset != null) ? dateTimeOffset.GetValueOrDefault().UtcDateTime.ToString("o", CultureInfo.InvariantCulture) : null);
			// Counts and validity are stored as raw values. FromDictionary reads numbers back as
			// doubles and truncates them: 3.0 becomes 3.
			dictionary.Add("cihazAdet", this.GetDeviceCount());
			dictionary.Add("cihazLimit", this.GetDeviceLimit());
			dictionary.Add("gecerli", this.GetIsValid());
			return dictionary;
		}

		public static LicenseState FromDictionary(object source)
		{
			LicenseState state = new LicenseState();
			// A missing or null string falls back to "", matching what ToDictionary writes for
			// nulls.
			state.SetLicenseKey(Json.GetString(source, "lisans", "") ?? "");
			state.SetInstanceId(Json.GetString(source, "aktivasyon", "") ?? "");
			state.SetDeviceFingerprint(Json.GetString(source, "parmak", "") ?? "");
			state.SetLastValidatedAt(ParseDate(Json.GetString(source, "sonDogrulama", null)));
			state.SetLastSeenAt(ParseDate(Json.GetString(source, "sonGorulen", null)));
			state.SetExpiresAt(ParseDate(Json.GetString(source, "bitis", null)));
			// A missing count or limit becomes 0, and a missing validity flag becomes false.
			state.SetDeviceCount((int)(Json.GetDouble(source, "cihazAdet") ?? 0));
			state.SetDeviceLimit((int)(Json.GetDouble(source, "cihazLimit") ?? 0));
			state.SetIsValid(Json.GetBool(source, "gecerli") ?? false);
			return state;
		}

		private static DateTimeOffset? ParseDate(string text)
		{
			// Null, empty or unparseable text all give null instead of throwing, so one bad field
			// does not fail the whole load.
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			DateTimeOffset value;
			// Text without an offset is taken as UTC, and the result is normalized to a zero
			// offset.
			if (DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out value))
			{
				return new DateTimeOffset?(value);
			}
			return null;
		}

		private string licenseKey = "";

		private string instanceId = "";

		private string deviceFingerprint = "";

		private DateTimeOffset? lastValidatedAt;

		private DateTimeOffset? lastSeenAt;

		private DateTimeOffset? expiresAt;

		private int deviceCount;

		private int deviceLimit;

		private bool isValid;
	}
}
