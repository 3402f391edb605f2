/*
 * Holds the persisted state of one replicated resource: its session link, location, data type,
 * data file and auth settings, plus child lists of responses, registrations and table schemas. The
 * derived properties compute sync status from Responses. The committed variants only count
 * processed responses, while the Pending variants also count unprocessed ones. The constructor
 * creates every list, so these queries work on a fresh instance without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models
{
    public class Cache
    {
        public Cache()
        {
            Responses = new List<Response>();
            Registrations = new List<Registration>();
            Tables = new List<DbTable>();
        }

        public long Id { get; set; }
        public Agent Session { get; set; }
        public long SessionId { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public DataType DataType { get; set; }
        public string DataFile { get; set; }
        public AuthType AuthType { get; set; }
        public string AuthUser { get; set; }
        public string AuthPass { get; set; }
        public string AuthEncryptedPass { get; set; }

        public List<Response> Responses { get; set; }
        public List<Registration> Registrations { get; set; }
        public List<DbTable> Tables { get; set; }

        /// <summary>
        /// With no session BaseUrl, Url must itself be absolute or Uri throws. Otherwise Url is
        /// resolved relative to BaseUrl, where a base without a trailing slash has its last path
        /// segment replaced rather than extended.
        /// </summary>
        public Uri AbsoluteUrl
        {
            get
            {
                return Session?.BaseUrl == null
                    ? new Uri(Url, UriKind.Absolute)
                    : new Uri(new Uri(Session.BaseUrl, UriKind.Absolute), Url);
            }
        }

        /// <summary>
        /// Takes the LastModifiedDate of the newest processed update, so the result is null both
        /// when there is no such response and when that response carries no date.
        /// </summary>
        public DateTime? LastModifiedDate => Responses.Where(r => r.Status.IsProcessed() && r.Status.IsUpdate())
            .OrderByDescending(r => r.Date)
            .Select(r => r.LastModifiedDate)
            .FirstOrDefault();

        /// <summary>
        /// Same as LastModifiedDate but includes updates that are not yet processed.
        /// </summary>
        public DateTime? PendingLastModifiedDate => Responses.Where(r => r.Status.IsUpdate())
            .OrderByDescending(r => r.Date)
            .Select(r => r.LastModifiedDate)
            .FirstOrDefault();

        /// <summary>
        /// Not-modified responses count here as well as updates.
        /// </summary>
        public DateTime? SyncDate
        {
            get
            {
                IEnumerable<DateTime> syncDates = Responses
                    .Where(r => r.Status.IsProcessed() && (r.Status.IsUpdate() || r.Status.IsNotModifed()))
                    .OrderByDescending(r => r.Date)
                    .Select(r => r.SyncDate);

                // SyncDate on Response is a non-nullable DateTime, so without this check an empty
                // sequence would give DateTime.MinValue rather than null.
                if (!syncDates.Any())
                    return null;

                return syncDates.First();
            }
        }

        /// <summary>
        /// Pending counterpart of SyncDate that ignores whether the response has been processed.
        /// </summary>
        public DateTime? PendingSyncDate
        {
            get
            {
                IEnumerable<DateTime> syncDates = Responses
                    .Where(r => r.Status.IsUpdate() || r.Status.IsNotModifed())
                    .OrderByDescending(r => r.Date)
                    .Select(r => r.SyncDate);

                if (!syncDates.Any())
                    return null;

                return syncDates.First();
            }
        }

        /// <summary>
        /// Uses the shortest poll interval across registrations that set one, for example values
        /// 60, none and 30 give 30, and returns null when no registration sets a poll.
        /// </summary>
        public long? Poll
        {
            get
            {
                IEnumerable<long?> polls = Registrations.Where(r => r.Poll.HasValue)
                    .Select(r => r.Poll);

                if (!polls.Any())
                    return null;

                return polls.Min();
            }
        }
    }
}
