// Stand-in for the pen notification host's registration COM object (Interop.ANOTOMAESTROREGISTRATION): it keeps the
// registered ProgIDs as value names under HKCU\Software\Anoto\Registrations so registering has an effect one can see.
using System;
using Microsoft.Win32;

namespace ANOTOMAESTROREGISTRATION
{
	public class RegistrationManager2Class
	{
		public const string KeyPath = @"Software\Anoto\Registrations";

		public void RegisterApplication(string progId)
		{
			using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(KeyPath))
				rk.SetValue(progId, DateTime.Now.ToString("s"));
		}

		public void UnregisterApplication(string progId)
		{
			using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(KeyPath))
			{
				if (rk.GetValue(progId) == null)
					throw new ArgumentException("Application not registered: " + progId);
				rk.DeleteValue(progId);
			}
		}

		/// <summary>The ProgIDs registered now.</summary>
		public string[] RegisteredApplications()
		{
			using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(KeyPath))
				return rk.GetValueNames();
		}
	}
}
