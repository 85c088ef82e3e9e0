/*
 * Fixed licensing settings: service endpoint, product identifier, purchase and support contacts,
 * vendor and channel labels, plus two switches that always report licensing enabled and test mode
 * off.
 */
namespace App.Licensing
{
	public static class LicenseConstants
	{
		public const string ApiBaseUrl = "https://api.lemonsqueezy.com/v1/licenses/";

		public const int ProductId = 0;

		public const string CheckoutUrl = "https://examplevendor.example/checkout/buy/YOUR_CHECKOUT_ID";

		public const string SupportEmail = "support@examplevendor.example";

		public const string VendorName = "examplevendor";

		public const string DirectChannel = "dogrudan";

		public const int DefaultIndex = 0;

		public static bool IsLicensingEnabled()
		{
			return true;
		}

		public static bool IsTestMode()
		{
			return false;
		}
	}
}
