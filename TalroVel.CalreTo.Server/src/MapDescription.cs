/*
 * Map record with server ID, string ID, name, description, bundle file, online and offline URLs
 * and last-modified date; it has no serialization attributes.
 */
namespace TalroVel.CalreTo.Server
{
	public class MapDescription
	{
		public int ServerID { get; set; }
		public string ID { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string BundleFile { get; set; }
		public string OnlineUrl { get; set; }
		public string OfflineUrl { get; set; }
		public string LastModifiedDate { get; set; }
	}
}
