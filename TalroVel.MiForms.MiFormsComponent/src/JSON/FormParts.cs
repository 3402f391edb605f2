using System;
using System.Collections.Generic;

namespace TalroVel.MiForms.JSON
{
    public class Credentials
    {
        public string CustomerID { get; set; }
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PasswordHash { get; set; }
        public string DeviceID { get; set; }
    }

    /// <summary>
    /// E-mails the outputs of the data paths named by its attachments. TargetDate is written by
    /// Utils.DateToString and is null when unset.
    /// </summary>
    public class EmailExport
    {
        public string To { get; set; }
        public string CC { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string TargetDate { get; set; }
        public List<EmailExportAttachment> Attachments { get; set; }
    }

    public class ImageLibraryItem
    {
        public string Guid { get; set; }
        public string Content { get; set; }
    }
}
