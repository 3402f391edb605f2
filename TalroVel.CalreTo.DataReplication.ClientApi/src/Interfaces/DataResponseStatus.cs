/*
 * Outcome codes for a sync response, grouped by range: hundreds for pending states, 1000s for
 * success and 2000s for failure.
 */
namespace TalroVel.CalreTo.DataReplication.ClientApi.Interfaces
{
    public enum DataResponseStatus : long
    {
        // Intermediate values (hundreds)
        PendingUpdate = 0L,
        PendingNotModified = 100L,
        PendingIncomplete = 200L,

        // Success (thousands)
        Create = 1000L,
        FullUpdate = 1001L,
        IncrementalUpdate = 1002L,
        NotModified = 1100L,
        ProcessedIncomplete = 1200L,

        // Failure (thousands)
        ErrorRequestFailed = 2000L,
        /// <summary>
        /// This member takes the value after the previous one, so ErrorNotFound is 2001 and
        /// ErrorTimeout is 2002.
        /// </summary>
        ErrorNotFound,
        ErrorTimeout,
        ErrorAuthRequired = 2003L,
        /// <summary>
        /// ErrorAuthMethod is 2004 and ErrorAuthFailed is 2005.
        /// </summary>
        ErrorAuthMethod,
        ErrorAuthFailed,
        ErrorBadMessage = 2006L,
        ErrorOther = 2099L,
    }
}
