/*
 * Registers one fixed application identifier through a COM registration manager, showing any
 * exception's message in a message box instead of crashing.
 */
using System ;
using System.Windows.Forms ;
using ANOTOMAESTROREGISTRATION ;

namespace Register
{
	class RegistrationProgram
	{
		/// <summary>
		/// A single-threaded apartment suits both the COM object and the Windows Forms message box.
		/// </summary>
		[ STAThread ]
		static void Main(
			string[] args )
		{
			try
			{
				//使用Interop.ANOTOMAESTROREGISTRATION.dll 需要引用ANOTOMAESTROREGISTRATION
				RegistrationManager2Class manager = new RegistrationManager2Class ( ) ;
				manager.RegisterApplication ( "MiFormsAnotoPlugin.DataCopy" ) ; 
			}
			catch ( Exception expre )
			{
				MessageBox.Show ( "Error Registering Application: \n" + expre.Message ) ;
			}
		}
	}
}
