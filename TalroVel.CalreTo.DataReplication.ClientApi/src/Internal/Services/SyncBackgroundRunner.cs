using TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using System;
using System.Threading;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services
{
    /// <summary>
    /// Polls on a one-shot timer that is re-armed after each run, so runs never overlap.
    /// </summary>
    public class SyncBackgroundRunner : IDisposable
    {
        private readonly Config Config;
        private readonly DBMS DBMS;
        private readonly SyncService SyncService;
        private readonly Timer Timer;

        private UpdateContext UpdateContext;
        private volatile bool Stopped;

        public SyncBackgroundRunner(Config config, DBMS dbms, SyncService syncService)
        {
            Config = config;
            DBMS = dbms;
            SyncService = syncService;

            Timer = new Timer(update, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }

        public void Run(UpdateContext context)
        {
            UpdateContext = context;
            Stopped = false;
            // First run fires after one second.
            Timer.Change(new TimeSpan(0, 0, 1), Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            Stopped = true;
            Timer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Timer callback; it is async void, so an exception thrown here is caught in this method
        /// and the timer is not re-armed.
        /// </summary>
        private async void update(object state)
        {
            try
            {
            using (MetaDataDb db = new MetaDataDb(DBMS))
            {
                DateTime? nextSyncDate = await SyncService.RunPendingUpdates(db, UpdateContext);

                // With no next sync date the wait is the maximum; otherwise it is the time until
                // that date, clamped to Min..MaxPollInterval. For example, a date 10 s ago with
                // limits of 30 s and 300 s gives a 30 s wait.
                TimeSpan interval = (nextSyncDate == null ? Config.MaxPollInterval : nextSyncDate.Value - DateTime.UtcNow);

                if (interval < Config.MinPollInterval)
                    interval = Config.MinPollInterval;
                if (interval > Config.MaxPollInterval)
                    interval = Config.MaxPollInterval;

                if (!Stopped)
                    Timer.Change(interval, Timeout.InfiniteTimeSpan);
            }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            Timer.Dispose();
        }
    }
}
