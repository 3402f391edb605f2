/*
 * Holds shared HTTP header names that client and server must spell identically.
 */
namespace TalroVel.CalreTo.DataReplication.Messages
{
  public class CustomHeaders
  {
    public const string RESUME = "X-Resume";

    public const string SYNC_DATE = "X-Sync-Date";

    public const string SYNC_FROM_DATE = "X-Sync-From-Date";

    public const string RANGE_SPECIFIER = "rows";

    /// <summary>
    /// Carries an AuthToken serialized as JSON, which ReadKeyIdFromRequest parses to find the key
    /// id.
    /// </summary>
    public const string AUTH_HEADER = "X-Auth-Token";

    public const string MEMAUTH_HEADER = "X-Auth-MEMToken";

    public const string AUTH_MESSAGE = "X-Auth-Message";

    public const string DEVICE_ID = "X-Device-Id";
  }
}
