/*
 * Process-wide front for licensing. It turns the asynchronous ILicenseClient calls into blocking
 * ones and caches the resulting status. When validation is not usable, GetStatus substitutes the
 * trial state from LicenseService. Activate, Deactivate, SetClient and a started trial clear the
 * cache so the next GetStatus checks again. One lock guards the client and cache fields, but
 * network calls run outside it.
 */
using System;
using Estimating;
using System.Threading.Tasks;
using TelbeMex.Core.Yerellestirme;
using TelbeMex.Licensing;

namespace App.Licensing
{
	public static class LicenseManager
	{
		public static TimeSpan GetCacheDuration()
		{
			return cacheDuration;
		}

		public static void SetCacheDuration(TimeSpan value)
		{
			cacheDuration = value;
		}

		public static ILicenseClient GetClient()
		{
			object obj = LicenseManager.syncRoot;
			// Lazily creates the default client; the lock stops concurrent first calls from
			// building two.
			lock (obj)
			{
				if (LicenseManager.client == null)
				{
					LicenseManager.client = new LicenseClient(null, "https://api.lemonsqueezy.com/v1/licenses/", LicenseConstants.ProductId);
				}
				return LicenseManager.client;
			}
		}

		public static void SetClient(ILicenseClient value)
		{
			object obj = LicenseManager.syncRoot;
			lock (obj)
			{
				LicenseManager.client = value;
				// A new client invalidates anything cached from the old one.
				LicenseManager.cachedResult = null;
				LicenseManager.cachedAt = DateTimeOffset.MinValue;
			}
		}

		public static void ClearCache()
		{
			object obj = LicenseManager.syncRoot;
			lock (obj)
			{
				LicenseManager.cachedResult = null;
				LicenseManager.cachedAt = DateTimeOffset.MinValue;
			}
		}

		public static LicenseResult GetStatus()
		{
			object obj = LicenseManager.syncRoot;
			lock (obj)
			{
				// Only usable results are served from cache, so a failing status re-validates on
				// every call. With the 4-hour default, a result cached at 10:00 is reused at 13:59
				// but not at 14:00, because the age must be strictly smaller.
				if (LicenseManager.cachedResult != null && LicenseManager.cachedResult.IsUsable && DateTimeOffset.UtcNow - LicenseManager.cachedAt < LicenseManager.GetCacheDuration())
				{
					return LicenseManager.cachedResult;
				}
			}
			LicenseResult result;
			try
			{
				// Runs outside the lock, so concurrent callers may each validate and the last to
				// finish wins the cache; Task.Run keeps the async continuations off the caller's
				// synchronization context.
				result = Task.Run<LicenseResult>(() => LicenseManager.GetClient().Validate()).GetAwaiter().GetResult();
			}
			catch (Exception ex)
			{
				Logger.WriteError("", ex);
				result = LicenseResult.Create(LicenseStatus.Gecersiz, Dil.S("Lisans_KontrolEdilemedi"));
			}
			if (!result.IsUsable)
			{
				result = LicenseManager.ApplyTrialStatus(result);
			}
			obj = LicenseManager.syncRoot;
			lock (obj)
			{
				LicenseManager.cachedResult = result;
				LicenseManager.cachedAt = DateTimeOffset.UtcNow;
			}
			Logger.AppendLine("Lisans durumu: {0} (kanal: {1})", new object[]
			{
				result.Status,
				"dogrudan"
			});
			return result;
		}

		private static LicenseResult ApplyTrialStatus(LicenseResult result)
		{
			// The original result comes back on unsupported platforms, on errors, and for trial
			// states other than the three cases below.
			if (!LicenseService.IsPlatformSupported())
			{
				return result;
			}
			int remainingDays;
			DenemeDurumu trialState;
			try
			{
				trialState = LicenseService.CheckLicense(out remainingDays);
			}
			catch (Exception ex)
			{
				Logger.WriteError("", ex);
				return result;
			}
			switch (trialState)
			{
			case DenemeDurumu.Suruyor:
				// MaxActivations carries the remaining trial days here; one day or fewer picks the
				// last-day message.
				return new LicenseResult
				{
					Status = LicenseStatus.Deneme,
					MaxActivations = remainingDays,
					Message = (remainingDays <= 1) ? Dil.S("Deneme_SonGun") : Dil.F("Deneme_Kalan", new object[]
					{
						remainingDays
					})
				};
			case DenemeDurumu.Bitti:
				return LicenseResult.Create(LicenseStatus.DenemeBitti, Dil.S("Deneme_Bitti"));
			case DenemeDurumu.Kurcalandi:
				return LicenseResult.Create(LicenseStatus.SaatKurcalandi, Dil.S("Lisans_SaatKurcalandiKisa"));
			default:
				return result;
			}
		}

		public static bool CheckTrialExpired()
		{
			bool flag;
			try
			{
				// Returns what TryStartTrial reports; true clears the cache so GetStatus sees the
				// trial, and an exception yields false.
				flag = LicenseService.TryStartTrial();
			}
			catch (Exception ex)
			{
				Logger.WriteError("", ex);
				return false;
			}
			if (flag)
			{
				LicenseManager.ClearCache();
			}
			return flag;
		}

		public static LicenseResult Activate(string licenseKey)
		{
			LicenseResult result;
			try
			{
				result = Task.Run<LicenseResult>(() => LicenseManager.GetClient().Activate(licenseKey)).GetAwaiter().GetResult();
			}
			catch (Exception ex)
			{
				Logger.WriteError("", ex);
				result = LicenseResult.Create(LicenseStatus.Gecersiz, Dil.S("Lisans_EtkinlestirmeBasarisiz"));
			}
			// Cleared even after a failed activation, so the next status check asks the client
			// again.
			LicenseManager.ClearCache();
			return result;
		}

		public static void Deactivate()
		{
			try
			{
				Task.Run(() => LicenseManager.GetClient().Deactivate()).GetAwaiter().GetResult();
			}
			catch (Exception ex)
			{
				Logger.WriteError("", ex);
			}
			LicenseManager.ClearCache();
		}

		private static TimeSpan cacheDuration = TimeSpan.FromHours(4.0);

		private static readonly object syncRoot = new object();

		private static ILicenseClient client;

		private static LicenseResult cachedResult;

		private static DateTimeOffset cachedAt = DateTimeOffset.MinValue;
	}
}
