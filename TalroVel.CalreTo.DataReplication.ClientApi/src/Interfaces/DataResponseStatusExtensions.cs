using System;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Interfaces
{
    /// <summary>
    /// Extension methods on the <see cref="DataResponseStatus"/> enumeration.
    /// Provides several tests for immediate categories by range of the type
    /// of result returned by <see cref="IDataManager.Get(Uri, IRegistration, bool)"/>.
    /// </summary>
    public static class DataResponseStatusExtensions
    {
        /// <summary>
        /// Is the result a pending (not yet available) result.
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static bool IsPending(this DataResponseStatus status)
            => (long)status < 1000;

        /// <summary>
        /// Is this a processed (result returned) status.
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static bool IsProcessed(this DataResponseStatus status)
            => 1000 <= (long)status && (long)status < 2000;

        /// <summary>
        /// Is this an error? Error's are treated as processed for all other purposes.
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static bool IsError(this DataResponseStatus status)
            => (long)status >= 2000;

        /// <summary>
        /// Is this an success result (not a modifed check).
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static bool IsUpdate(this DataResponseStatus status)
            => status == DataResponseStatus.PendingUpdate ||
                status == DataResponseStatus.Create ||
                status == DataResponseStatus.FullUpdate ||
                status == DataResponseStatus.IncrementalUpdate;

        /// <summary>
        /// Is this a not modified result.
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static bool IsNotModifed(this DataResponseStatus status)
            => status == DataResponseStatus.PendingNotModified ||
                status == DataResponseStatus.NotModified;

        /// <summary>
        /// Is this an incomplete result.
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static bool IsIncomplete(this DataResponseStatus status)
            => status == DataResponseStatus.PendingIncomplete ||
                status == DataResponseStatus.ProcessedIncomplete;
    }
}
