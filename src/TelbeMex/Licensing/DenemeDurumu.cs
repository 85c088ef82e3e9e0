/*
 * Trial states read by LicenseManager; only Suruyor, Bitti and Kurcalandi change the reported
 * status.
 */
using App.Licensing;

namespace TelbeMex.Licensing
{
	public enum DenemeDurumu
	{
		Kapali,
		Baslamadi,
		Suruyor,
		Bitti,
		Kurcalandi
	}
}
