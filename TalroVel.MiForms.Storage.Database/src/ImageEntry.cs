namespace TalroVel.MiForms.Storage.Database
{
	/// <summary>
	/// One page background image of a template, as TemplateRecord packs it in its image list.
	/// </summary>
	public class ImageEntry
	{
		public int		Page;
		public double	Resolution;
		public int		Width;
		public int		Height;
		public bool		Original;
		public string	FileName = "";
	}
}
