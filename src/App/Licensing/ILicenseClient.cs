/*
 * Asynchronous contract for activating, validating and deactivating a license key and listing
 * known licenses.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Licensing
{
	public interface ILicenseClient
	{
		Task<LicenseResult> Activate(string licenseKey);

		Task<LicenseResult> Validate();

		Task Deactivate();

		Task<IReadOnlyList<LicenseInfo>> GetLicenses();
	}
}
