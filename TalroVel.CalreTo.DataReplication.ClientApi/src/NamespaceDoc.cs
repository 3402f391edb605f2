namespace TalroVel.CalreTo.DataReplication.ClientApi
{
    /// <summary>
    /// A class to host namespace documentation.
    /// </summary>
    /// <remarks>
    /// Do not delete this class file.
    /// </remarks>
    internal class NamespaceDoc { }
}
