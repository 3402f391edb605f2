/*
 * Two JSON output kinds, numbered 0 and 10, with 1 to 9 left unused.
 */
namespace TalroVel.MiForms.JSON
{
    public enum JSONType
    {
        Full = 0,
        MiApps_Client = 10
    }
}
