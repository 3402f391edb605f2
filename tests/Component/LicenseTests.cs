/*
 * Checks that License refuses each source when no usable licence exists: an empty folder, a
 * missing file, the registry, and a licence whose Signature does not match its details. The last
 * case must fail with LicenseFailure.Signature. Each case uses a new License, so no earlier result
 * carries over. The finally block removes the temp folder even when an assertion fails.
 */
using System;
using System.IO;
using TalroVel.MiForms;
using Xunit;

namespace TalroVel.Tests.Component
{
	public class LicenseTests
	{
		[Fact]
		public void NoLicence_IsNotValid()
		{
			string strDir = Path.Combine(Path.GetTempPath(), "lic-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(strDir);
			try
			{
				// An empty licence folder, a missing licence file and no registry entry.
				License xLicense = new License();
				Assert.False(xLicense.GetLicenseFromPath(strDir, "", "client.exe"));
				Assert.False(xLicense.Valid);
				// A failure also leaves a non-empty ErrorMessage.
				Assert.False(string.IsNullOrEmpty(xLicense.ErrorMessage));

				xLicense = new License();
				Assert.False(xLicense.GetLicenseFromFile(Path.Combine(strDir, "missing.lic"), "", "client.exe"));
				Assert.False(xLicense.Valid);

				xLicense = new License();
				Assert.False(xLicense.GetLicenseFromRegistry("", "client.exe"));
				Assert.False(xLicense.Valid);

				// A licence file whose signature does not match its details is refused.
				File.WriteAllText(Path.Combine(strDir, "forged.lic"),
					"<License><LicenseDetails><Licensor>x</Licensor><Licensee>y</Licensee>" +
					"<ExecutableName>client.exe</ExecutableName></LicenseDetails><Signature>00</Signature></License>");
				xLicense = new License();
				Assert.False(xLicense.GetLicenseFromPath(strDir, "", "client.exe"));
				Assert.False(xLicense.Valid);
				Assert.Equal(LicenseFailure.Signature, xLicense.ErrorCode);
			}
			finally
			{
				Directory.Delete(strDir, true);
			}
		}
	}
}
