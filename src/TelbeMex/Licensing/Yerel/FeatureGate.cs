using App.Licensing;

namespace TelbeMex.Licensing.Yerel
{
	/// <summary>Lisans kapısı: deneme sunulur mu, komut çalışabilir mi.</summary>
	public static class FeatureGate
	{
		/// <summary>Deneme yalnız platform destekliyse ve deneme süresi tanımlıysa sunulur.</summary>
		public static bool DenemeVerildi()
		{
			return LicenseService.IsPlatformSupported() && LicenseService.GetTrialDays() > 0;
		}

		/// <summary>
		/// Komutun lisans durumu; komut yalnız IsUsable ise çalışır. Lisanslama kapalıysa her komut
		/// geçerli sayılır.
		/// </summary>
		public static LicenseResult KomutIzni()
		{
			if (!LicenseConstants.IsLicensingEnabled())
			{
				return LicenseResult.Create(LicenseStatus.Gecerli, "");
			}
			return LicenseManager.GetStatus();
		}
	}
}
