/*
 * Kinds of cached payload; CacheFileManager picks each cache file's extension from this value.
 */
namespace TalroVel.CalreTo.DataReplication.ClientApi.Interfaces
{
    public enum DataType : long
    {
        Database = 0L,
        Json = 100L,
        File = 200L
    }
}
