namespace TalroVel.CalreTo.DataReplication.ImportApi
{
	public static class Constants
	{
		/// <summary>
		/// Path segment, relative to the server's address, under which resource schemas are imported.
		/// </summary>
		public const string DataImportUriPath = "_schema";
	}
}
