/*
 * Unregisters one fixed application name through the Anoto registration class and shows any
 * exception in a message box.
 */
using System;
using System.Windows.Forms;
using ANOTOMAESTROREGISTRATION;

namespace UnRegister
{
	class AnotoPluginUnregistrar
	{
		[STAThread]
		static void Main(string[] args)
		{
			try
			{
				ANOTOMAESTROREGISTRATION.RegistrationManager2Class MyRegistration = new RegistrationManager2Class();
				MyRegistration.UnregisterApplication("MiFormsAnotoPlugin.DataCopy");
			}
			catch (Exception SE)
			{
				// Main still ends normally after showing the message, so the error is reported
				// only here.
				MessageBox.Show("Error Unregistering Application: \n" + SE.Message);
			}
		}
	}
}
