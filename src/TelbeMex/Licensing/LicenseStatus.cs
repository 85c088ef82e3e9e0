/*
 * License outcomes; LicenseManager adds Deneme, DenemeBitti and SaatKurcalandi from the trial
 * check.
 */
namespace TelbeMex.Licensing
{
	public enum LicenseStatus
	{
		Gecerli,
		CevrimdisiPay,
		Aktifsiz,
		Gecersiz,
		SuresiDoldu,
		CihazLimitiAsildi,
		CevrimdisiPaySuresiDoldu,
		SaatKurcalandi,
		BaskaCihaz,
		Deneme,
		DenemeBitti
	}
}
