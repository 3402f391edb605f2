/*
 * MiFormsDatabase subclass for users, adding only constructors that pass a name, and optionally a
 * file, to the base.
 */
namespace TalroVel.MiForms.Storage.Database
{
	/// <summary>
	/// A database of users.
	/// </summary>
	public class UserDatabase : MiFormsDatabase
	{
		private UserDatabase()
		{
		}

		public UserDatabase(string strName) : base(strName)
		{
		}

		public UserDatabase(string strName, string strFile) : base(strName, strFile)
		{
		}
	}
}
