namespace System.util.collections
{
	/// <summary>
	/// Position in an IContainer; IContainer only hands it in and out.
	/// </summary>
	internal abstract class Iterator
	{
	}
}
