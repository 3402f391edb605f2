/*
 * Resolves label keys to localized text through one shared ResourceManager over the resources
 * embedded in this assembly under the given base name.
 */
using System;
using System.Reflection;
using System.Resources;

namespace TalroVel.MiForms.Validation
{
	/// <summary>
	/// Looks up localized validation strings.
	/// </summary>
	public class StringTable
	{
		public static String Get(String strLabel)
		{
			return _xrm.GetString(strLabel);
		}

		private static System.Resources.ResourceManager _xrm = 
			new ResourceManager("TalroVel.MiForms.FormObjects.Validation.ValStringTable",Assembly.GetExecutingAssembly());

	}
}
