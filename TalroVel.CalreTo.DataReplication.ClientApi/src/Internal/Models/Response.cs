/*
 * Records one sync attempt for a resource: HTTP status, content size and type, timestamps and the
 * resulting DataResponseStatus. The Long and Str properties convert typed values into storable
 * forms through DALUtils and back. Fields for incremental responses remain but are marked
 * obsolete. Through the interface, StartedDate maps to SyncDate and FinishedDate to Date, the same
 * Date that Cache and DataCache sort by.
 */
using System;
using System.Net;
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models
{
    public class Response : IDataResponse
    {
        public long Id { get; set; }
        public long ResourceId { get; set; }
        public DateTime Date { get; set; }
        public HttpStatusCode HttpCode { get; set; }
        public DateTime? LastModifiedDate { get; set; }
        public long ContentLength { get; set; }
        public long ReceivedLength { get; set; }
        public string ContentType { get; set; }
        public string Content { get; set; }
        public DateTime SyncDate { get; set; }

        [Obsolete("Incremental responses are no longer supported")]
        public DateTime? SyncFromDate { get; set; }
        [Obsolete("Incremental responses are no longer supported")]
        public long FromRow { get; set; }
        /// <summary>
        /// True whenever FromRow is nonzero.
        /// </summary>
        [Obsolete("Incremental responses are no longer supported")]
        public bool IsContinuation => FromRow != 0;
        [Obsolete("Incremental responses are no longer supported")]
        public long UsableLength { get; set; }
        [Obsolete("Incremental responses are no longer supported")]
        public long ToRow { get; set; }
        public DataResponseStatus Status { get; set; }

        /// <summary>
        /// Stores the status code as a long; the setter casts through int to rebuild the enum
        /// value.
        /// </summary>
        public long HttpCodeLong
        {
            get { return (int)HttpCode; }
            set { HttpCode = (HttpStatusCode)(int)value; }
        }

        public string LastModifiedDateStr
        {
            get { return DALUtils.SerializeNullableDateTime(LastModifiedDate); }
            set { LastModifiedDate = DALUtils.DeserializeNullableDateTime(value); }
        }

        [Obsolete("Incremental responses are no longer supported")]
        public string SyncFromDateStr
        {
            get { return DALUtils.SerializeNullableDateTime(SyncFromDate); }
            set { SyncFromDate = DALUtils.DeserializeNullableDateTime(value); }
        }

        DateTime IDataResponse.StartedDate => SyncDate;
        DateTime IDataResponse.FinishedDate => Date;

        /// <summary>
        /// Always reports the Status name, and the setter discards whatever is assigned.
        /// </summary>
        public string Details { get => Status.ToString(); set { } }
    }
}
