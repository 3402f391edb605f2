/*
 * Runs one sync pass: reads all caches, lets the scheduler pick the candidates for this context,
 * requests each one in turn, and returns the scheduler's next sync time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services {
    public class SyncService {

        private readonly SyncScheduler Scheduler;
        private readonly Requestor Requestor;

        public SyncService(SyncScheduler scheduler, Requestor requestor) {
            Scheduler = scheduler;
            Requestor = requestor;
        }

        async public Task<DateTime?> RunPendingUpdates(MetaDataDb db, UpdateContext context) {
            IEnumerable<Cache> allCaches = db.Caches.Read();
            IEnumerable<Cache> candidates = Scheduler.SelectSyncCandidates(allCaches, context);
            foreach (var cache in candidates) {
                // Requests run one at a time, and the returned Response is not used here.
                await Requestor.PerformRequest(db, cache);
            }
            // NextSync receives all caches, not only the candidates.
            return Scheduler.NextSync(allCaches);
        }
    }
}
