/*
 * Persists a LicenseState as JSON encrypted with ProtectedData for the current user in
 * license.dat. The file lives under an override directory or a TelbeMex folder in local
 * application data. Load, Save and Delete log errors instead of throwing. Load reports every
 * failure as null, the same as a missing file.
 */
using System;
using Estimating;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace App.Licensing
{
	public static class LicenseStorage
	{
		public static string GetOverrideDirectory()
		{
			return overrideDirectory;
		}

		public static void SetOverrideDirectory(string value)
		{
			overrideDirectory = value;
		}

		public static string GetDataDirectory()
		{
			return GetOverrideDirectory() ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TelbeMex");
		}

		public static string GetLicenseFilePath()
		{
			return Path.Combine(LicenseStorage.GetDataDirectory(), "license.dat");
		}

		public static LicenseState Load()
		{
			LicenseState result;
			try
			{
				if (!File.Exists(LicenseStorage.GetLicenseFilePath()))
				{
					result = null;
				}
				else
				{
					// CurrentUser scope means only the same user account can decrypt. A file from
					// another account, a corrupt file or a changed entropy value throws here and
					// ends up as null.
					byte[] array = ProtectedData.Unprotect(File.ReadAllBytes(LicenseStorage.GetLicenseFilePath()), LicenseStorage.entropy, DataProtectionScope.CurrentUser);
					result = LicenseState.FromDictionary(Json.Parse(Encoding.UTF8.GetString(array)));
				}
			}
			catch (Exception ex)
			{
				Logger.WriteError("", ex);
				result = null;
			}
			return result;
		}

		public static bool Save(LicenseState state)
		{
			if (state == null)
			{
				return false;
			}
			bool result;
			try
			{
				// Creates the folder when needed; the write replaces any existing file.
				Directory.CreateDirectory(LicenseStorage.GetDataDirectory());
				string json = Json.Serialize(state.ToDictionary());
				byte[] array = ProtectedData.Protect(Encoding.UTF8.GetBytes(json), LicenseStorage.entropy, DataProtectionScope.CurrentUser);
				File.WriteAllBytes(LicenseStorage.GetLicenseFilePath(), array);
				result = true;
			}
			catch (Exception ex)
			{
				Logger.WriteError("", ex);
				result = false;
			}
			return result;
		}

		public static void Delete()
		{
			try
			{
				if (File.Exists(LicenseStorage.GetLicenseFilePath()))
				{
					File.Delete(LicenseStorage.GetLicenseFilePath());
				}
			}
			catch (Exception ex)
			{
				Logger.WriteError("", ex);
			}
		}

		private static string overrideDirectory;

		/// <summary>
		/// Save and Load must use the same bytes; changing them makes existing license files
		/// unreadable.
		/// </summary>
		private static readonly byte[] entropy = Encoding.UTF8.GetBytes("TelbeMex/lisans/v1");
	}
}
