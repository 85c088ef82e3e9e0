/*
 * Mutable record describing one license returned by ILicenseClient.GetLicenses: its key,
 * activation instance, optional expiry and an active flag.
 */
using System;

namespace App.Licensing
{
	public sealed class LicenseInfo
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

		public DateTimeOffset? GetExpiresAt()
		{
			return expiresAt;
		}

		public void SetExpiresAt(DateTimeOffset? value)
		{
			expiresAt = value;
		}

		public bool GetIsActive()
		{
			return isActive;
		}

		public void SetIsActive(bool value)
		{
			isActive = value;
		}

		/// <summary>
		/// Key and instance start as empty strings rather than null, but the setters accept null; a
		/// null expiry means none is known.
		/// </summary>
		private string licenseKey = "";

		private string instanceId = "";

		private DateTimeOffset? expiresAt;

		private bool isActive;
	}
}
