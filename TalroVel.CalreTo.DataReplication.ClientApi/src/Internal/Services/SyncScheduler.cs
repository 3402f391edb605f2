/*
 * Decides which caches are due for a sync, using each cache's poll interval in minutes and its
 * PendingSyncDate. A cache without a poll value is never scheduled. SelectSyncCandidates returns
 * the caches due now, earliest due date first, and NextSync reports the earliest due date across
 * all polled caches.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services
{
    public class SyncScheduler
    {
        /// <summary>
        /// A cache with no PendingSyncDate is always selected, and its due date is
        /// DateTime.MinValue plus the poll, so it sorts first. Example: pending 10:00 with poll 15
        /// gives a due time of 10:15, which is selected once now reaches 10:15.
        /// </summary>
        public IEnumerable<Cache> SelectSyncCandidates(IEnumerable<Cache> caches, UpdateContext info)
        {
            var now = DateTimeOffset.Now;
            return caches
                .Where(c => c.Poll.HasValue)
                .Select(c => new { c, lastSync = c.PendingSyncDate ?? DateTime.MinValue })
                .Select(a => new { a.c, dueDate = a.lastSync.AddMinutes(a.c.Poll.Value) })
                .Where(a => !a.c.PendingSyncDate.HasValue || a.dueDate <= now)
                .OrderBy(a => a.dueDate)
                .Select(a => a.c);
        }

        public DateTime? NextSync(IEnumerable<Cache> caches)
        {
            var dates = caches
                .Where(c => c.Poll.HasValue)
                .Select(c => new { c, lastSync = c.PendingSyncDate ?? DateTime.MinValue })
                .Select(a => new { a.c, dueDate = a.lastSync.AddMinutes(a.c.Poll.Value) })
                .OrderBy(a => a.dueDate)
                .Select(a => a.dueDate);

            // Returns null when no cache has a poll value; the date may be in the past when a
            // cache is already overdue.
            return dates.Any() ? (DateTime?)dates.Min() : null;
        }

    }
}
