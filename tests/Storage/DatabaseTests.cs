/*
 * These tests cover the XML-backed MiForms databases: users, sessions, agent log, picklists,
 * remote and sent sessions, templates and a generic database. Each test writes through one
 * database object and reads back through a fresh object opened on the same file, so only what
 * reached the file is checked. The cases covered are round trips of every field kind, dates under
 * non-default cultures, locking between two objects, close and remove, a failing commit and a
 * damaged file. Each test instance gets its own temp folder, which Dispose deletes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using TalroVel.MiForms.Storage.Database;
using Xunit;

namespace TalroVel.Tests.Storage
{
	public class DatabaseTests : IDisposable
	{
		readonly string _Dir = Path.Combine(Path.GetTempPath(), "db-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// A fixed timestamp with whole seconds, so that exact equality after a reload is a fair
		/// test.
		/// </summary>
		static readonly DateTime When = new DateTime(2026, 3, 4, 5, 6, 7);

		public DatabaseTests() { Directory.CreateDirectory(_Dir); }
		public void Dispose() { Directory.Delete(_Dir, true); }

		string File(string name) => Path.Combine(_Dir, name);

		[Fact]
		public void EachKind_KeepsItsRecordsThroughCommitAndReopen()
		{
			// The users and sessions are read back without a Commit, so the test expects AddRecord
			// to write the file itself. The agent log is committed explicitly.
			var users = new UserDatabase("User", File("users.xml"));
			users.AddRecord(new UserRecord { UserName = "ann", Password = "pw", ServerUser = true, IconNum = 3, Email = "a@b", Hidden = true, LastLogin = When });
			var sessions = new SessionDatabase("Session", File("outbox.xml"));
			// ServerDownloadTime is larger than int.MaxValue, so it checks that the full long
			// value is kept.
			sessions.AddRecord(new SessionRecord { SessionID = "s1", FormRevision = 7, OutboxAttempts = 2, SaveDate = When, HasValidationErrors = true, ServerDownloadTime = 1234567890123 });
			var log = new AgentLogDatabase("AgentLog", File("agentlog.xml"));
			// The message contains < and &, which must survive XML escaping.
			log.AddRecord(new AgentLogRecord { Date = When, Priority = AgentLogRecord.LogPriority.High, EventType = "Upload", Success = true, Message = "a<b & c" });
			log.Commit();
			var picks = new PicklistDatabase("Picklist", File("picklists.xml"));
			var remote = new RemoteSessionDatabase("RemoteSession", File("remote.xml"));
			var sent = new SentSessionDatabase("SentSession", File("sent.xml"));

			var u = (UserRecord)new UserDatabase("User", File("users.xml")).GetRecord(0);
			Assert.Equal(("ann", "pw", true, 3, "a@b", true, When), (u.UserName, u.Password, u.ServerUser, u.IconNum, u.Email, u.Hidden, u.LastLogin));
			var s = (SessionRecord)new SessionDatabase("Session", File("outbox.xml")).GetRecord(0);
			Assert.Equal(("s1", 7, 2, When, true, 1234567890123L), (s.SessionID, s.FormRevision, s.OutboxAttempts, s.SaveDate, s.HasValidationErrors, s.ServerDownloadTime));
			var l = (AgentLogRecord)new AgentLogDatabase("AgentLog", File("agentlog.xml")).GetRecord(0);
			Assert.Equal((When, AgentLogRecord.LogPriority.High, "Upload", true, "a<b & c"), (l.Date, l.Priority, l.EventType, l.Success, l.Message));
			Assert.Equal(0, new PicklistDatabase("Picklist", File("picklists.xml")).NumRecords);
			// Opening the remote and sent databases is enough to create their files, even with no
			// records.
			Assert.True(System.IO.File.Exists(File("remote.xml")) && System.IO.File.Exists(File("sent.xml")));
		}

		[Theory]
		[InlineData("fi-FI")]
		[InlineData("th-TH")]
		public void RecordDates_ReloadTheSame_UnderAnyCulture(string culture)
		{
			var was = Thread.CurrentThread.CurrentCulture;
			// th-TH defaults to the Thai Buddhist calendar and fi-FI uses different date
			// separators. Dates written or parsed with the current culture would not reload as the
			// same value.
			Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(culture);
			try
			{
				new UserDatabase("User", File("users.xml")).AddRecord(new UserRecord { UserName = "ann", LastLogin = When });
				Assert.Equal(When, ((UserRecord)new UserDatabase("User", File("users.xml")).GetRecord(0)).LastLogin);
			}
			finally
			{
				// The thread culture is restored, so later tests on this thread are not affected.
				Thread.CurrentThread.CurrentCulture = was;
			}
		}

		[Fact]
		public void TemplateRecord_KeepsImageListAndRelatedFiles()
		{
			var db = new TemplateDatabase("Template", File("template.xml"));
			var rec = new TemplateRecord { FormID = "F1", FormRevision = 4 };
			// Resolution 150.5 checks that the fractional part is kept.
			rec.SetImageList(new ArrayList { new ImageEntry { Page = 1, Resolution = 150.5, Width = 1275, Height = 1650, Original = true, FileName = "p1.png" } });
			rec.SetRelatedFileList(new List<RelatedFileEntry> { new RelatedFileEntry { ID = 9, UploadDate = When, FileName = "logo.png" } });
			db.AddRecord(rec);

			var back = (TemplateRecord)new TemplateDatabase("Template", File("template.xml")).GetRecord(0);
			var img = (ImageEntry)back.GetImageList()[0];
			Assert.Equal((1, 150.5, 1275, 1650, true, "p1.png"), (img.Page, img.Resolution, img.Width, img.Height, img.Original, img.FileName));
			var rel = back.GetRelatedFileList()[0];
			Assert.Equal((9, When, "logo.png"), (rel.ID, rel.UploadDate, rel.FileName));
			Assert.Equal(4, back.FormRevision);
		}

		[Fact]
		public void Lock_KeepsSecondWriterOutUntilReleased()
		{
			var first = new SessionDatabase("Session", File("session.xml"));
			var second = new SessionDatabase("Session", File("session.xml"));
			first.GetLock();
			var got = new ManualResetEventSlim();
			var t = new Thread(() => { second.GetLock(); got.Set(); });
			t.Start();
			// The second GetLock must still be waiting after 500 ms, which shows the first lock
			// blocks it.
			Assert.False(got.Wait(500));
			first.ReleaseLock();
			// Once the lock is released, the waiting thread has to get it within 5 s.
			Assert.True(got.Wait(5000));
			second.ReleaseLock();
		}

		[Fact]
		public void ClosedOrRemovedRecords_NoLongerCommit_AndDatabaseReopens()
		{
			var db = new UserDatabase("User", File("users.xml"));
			var ann = new UserRecord { UserName = "ann" };
			var bob = new UserRecord { UserName = "bob" };
			db.AddRecord(ann);
			db.AddRecord(bob);
			// Only bob is left in the database when it is closed.
			db.RemoveRecord(ann);
			Assert.True(db.Close());
			System.IO.File.Delete(File("users.xml"));
			ann.UserName = "ann2";
			bob.UserName = "bob2";
			// Changing both records after Close and deleting the file must not bring the file
			// back, so closed records no longer write.
			Assert.False(System.IO.File.Exists(File("users.xml")));
			Assert.Equal(0, db.NumRecords);
			// A closed database can be opened again on the same path and then reopened.
			Assert.True(db.Open(File("users.xml")));
			Assert.True(db.ReOpen());
		}

		/// <summary>
		/// Extra is typed object, which is what makes AddRecord throw in the next test.
		/// </summary>
		class LooseRecord : MiFormsDatabaseRecord { public object Extra { get; set; } }

		[Fact]
		public void FailedCommit_LeavesNoNewFileOpen()
		{
			var db = new MiFormsDatabase("Generic", File("generic.xml"));
			Assert.ThrowsAny<Exception>(() => db.AddRecord(new LooseRecord()));
			foreach (var f in Directory.GetFiles(_Dir, "generic.xml.new.*"))
				System.IO.File.Open(f, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
		}

		[Fact]
		public void DamagedFile_IsReportedOnOpen()
		{
			// The agent-log XML is cut off in the middle of a closing tag.
			System.IO.File.WriteAllText(File("agentlog.xml"), "<MiFormsDatabase Name=\"AgentLog\"><Record Type=\"AgentLog\"><Message>x</Mess");
			Assert.ThrowsAny<Exception>(() => new SessionDatabase("Session", File("agentlog.xml")));
			// The write-only agent log does not throw on the damaged file. It reports the problem
			// through Error and ErrorMessage and keeps the file name.
			var log = new AgentLogDatabaseWriteOnly(File("agentlog.xml"));
			Assert.True(log.Error);
			Assert.NotEqual("", log.ErrorMessage);
			Assert.Equal(File("agentlog.xml"), log.FileName);
		}
	}
}
