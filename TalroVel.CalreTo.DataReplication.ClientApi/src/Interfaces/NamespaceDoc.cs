namespace TalroVel.CalreTo.DataReplication.ClientApi.Interfaces
{
    /// <summary>
    /// This class is needed for the NDoc3 documentation add-in. Do not remove.
    /// It has no other use.
    /// </summary>
    class NamespaceDoc
    {
    }
}
