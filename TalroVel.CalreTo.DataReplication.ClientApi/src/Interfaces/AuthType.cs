/*
 * Lists the authentication modes, stored as longs, that a cache can be registered with.
 */
namespace TalroVel.CalreTo.DataReplication.ClientApi.Interfaces
{
    public enum AuthType : long
    {
        None = 0L,
        TalroVel = 100L,

        MEMPassThrough = 999L
    }
}
