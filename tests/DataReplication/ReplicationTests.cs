/*
 * Runs an in-process ReplicationServer on a free loopback port, uploads a Patient schema and three
 * rows through the import API, then syncs them into a local data folder through client agents. The
 * constructor fetches a certificate, encrypts the password with it, and gives the user,
 * certificate id and encrypted password to both the schema and the data API. m_Data is kept so
 * that tests can patch the server's rows later. NewAgent builds a new agent over the same m_Folder
 * each time, so agents within one test share registrations and cache files. Cache contents are
 * read back with SQL through Dapper.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using DataReplicationServer;
using Dapper;
using TalroVel.CalreTo.DataReplication.ClientApi;
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;
using TalroVel.CalreTo.DataReplication.ImportApi;
using TalroVel.CalreTo.DataReplication.Messages;
using Xunit;

namespace TalroVel.Tests.DataReplication
{
	/// <summary>
	/// 008 imports into the server stand-in, 007 syncs from it into a fresh data folder.
	/// </summary>
	public class ReplicationTests : IDisposable
	{
		const string User = "ann";
		const string Password = "s3cret";

		readonly ReplicationServer m_Server;
		readonly DataApi m_Data;
		readonly string m_Folder = Path.Combine(Path.GetTempPath(), "drs-test-" + Guid.NewGuid().ToString("N"));

		public ReplicationTests()
		{
			// Binding to port 0 lets the OS pick a free port; the listener is stopped so the
			// server can bind that number.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			m_Server = new ReplicationServer(port);
			m_Server.AddUser(User, Password);
			m_Server.Start();

			var credentials = new EncryptedCredentialsService();
			// Constructors cannot await, so .Result blocks on each async call here.
			EncryptionCertificate cert = credentials.GetEncryptionCertificate(m_Server.BaseUri).Result;
			string encrypted = credentials.EncryptPassword(Password, cert);
			var schemas = new ResourceSchemaApi(m_Server.BaseUri, User, cert.Guid, encrypted);
			m_Data = new DataApi(m_Server.BaseUri, User, cert.Guid, encrypted);

			var schema = new ResourceSchema { Tables = new[] { new TableSchema { Name = "Patient", Columns = new[] {
				new ColumnSchema { Name = "Id", Type = ColumnSchemaType.Integer, Key = true },
				new ColumnSchema { Name = "Name", Type = ColumnSchemaType.String },
				new ColumnSchema { Name = "Weight", Type = ColumnSchemaType.Float } } } } };
			// The schema is stored under patients and acme, which the agents later address as the
			// resource path acme/patients.
			Assert.True(schemas.PutResourceSchema("patients", "acme", schema).Result.IsSuccessStatusCode);
			// Reading the schema back and checking the last column confirms that the columns kept
			// their order.
			Assert.Equal("Weight", schemas.GetResourceSchema("patients", "acme").Result.Tables.Single().Columns.Last().Name);
			var rows = new Dictionary<string, IEnumerable<Dictionary<string, object>>> { { "Patient", new[] {
				Row(1, "Ann", 61.5), Row(2, "Bob", 80.0), Row(3, "Cid", 72.25) } } };
			Assert.True(m_Data.PutResourceData("patients", "acme", rows).Result.IsSuccessStatusCode);
		}

		public void Dispose()
		{
			m_Server.Dispose();
		}

		/// <summary>
		/// Weight is set only when given, so a row can be added without it, as Dee is in Patch.
		/// </summary>
		static Dictionary<string, object> Row(long id, string name, double? weight = null)
		{
			var row = new Dictionary<string, object> { { "Id", id }, { "Name", name } };
			if (weight != null)
				row["Weight"] = weight;
			return row;
		}

		IDataAgent NewAgent()
		{
			return new CalmeLor(m_Folder).CustomAgent(User, m_Server.BaseUri.ToString());
		}

		/// <summary>
		/// Joins id and name per row, ordered by Id, into one string such as 1:Ann,2:Bob,3:Cid, so
		/// a whole table is compared in one assertion.
		/// </summary>
		static string Names(IDataCache cache)
		{
			using (SQLiteConnection db = cache.GetDbConnection())
				return string.Join(",", db.Query<string>("select Id || ':' || Name from Patient order by Id"));
		}

		/// <summary>
		/// Every patch renames row 2, adds row 4 Dee and deletes the given ids; with no ids,
		/// nothing is deleted.
		/// </summary>
		async Task Patch(string name, params long[] deletes)
		{
			var change = new EntityPatchRequest {
				Updates = new[] { new Dictionary<string, object> { { "Id", 2L }, { "Name", name } } },
				Adds = new[] { Row(4, "Dee") },
				Deletes = deletes.Select(id => new Dictionary<string, object> { { "Id", id } }).ToList() };
			var reply = await m_Data.PatchResourceData("patients", "acme", new Dictionary<string, EntityPatchRequest> { { "Patient", change } });
			Assert.True(reply.IsSuccessStatusCode);
		}

		[Fact]
		public async Task DatabaseCache_SyncsFullThenIncrementalThenNotModified()
		{
			IDataAgent agent = NewAgent();
			// Registers the local cache name patients for the server path acme/patients, stored as
			// a database.
			agent.Register("patients", "acme/patients", null, DataType.Database, "", null, AuthType.TalroVel, User, Password);
			IDataCache cache = agent.Cache("patients");

			// The first sync has no local copy, so the status is Create and the whole table
			// appears.
			Assert.Equal(DataResponseStatus.Create, (await cache.Sync()).Status);
			Assert.Equal("1:Ann,2:Bob,3:Cid", Names(cache));
			using (SQLiteConnection db = cache.GetDbConnection())
				Assert.Equal(72.25, db.Query<double>("select Weight from Patient where Id = 3").Single());

			await Patch("Bobby", 3);
			// Patch("Bobby", 3) renames 2, deletes 3 and adds 4; the sync reports an incremental
			// update and the table shows all three changes.
			Assert.Equal(DataResponseStatus.IncrementalUpdate, (await cache.Sync()).Status);
			Assert.Equal("1:Ann,2:Bobby,4:Dee", Names(cache));

			// Nothing changed on the server since the last sync, so the status is NotModified and
			// the table is untouched.
			Assert.Equal(DataResponseStatus.NotModified, (await cache.Sync()).Status);
			Assert.Equal("1:Ann,2:Bobby,4:Dee", Names(cache));
		}

		[Fact]
		public async Task JsonAndFileCaches_StoreTheBody()
		{
			IDataAgent agent = NewAgent();
			agent.Register("json", "acme/patients", null, DataType.Json, "", null, AuthType.TalroVel, User, Password);
			agent.Register("file", "acme/patients", null, DataType.File, "", null, AuthType.TalroVel, User, Password);

			Assert.Equal(DataResponseStatus.Create, (await agent.Cache("json").Sync()).Status);
			Assert.Equal(DataResponseStatus.Create, (await agent.Cache("file").Sync()).Status);

			var tables = agent.Cache("json").GetJson<Dictionary<string, List<Dictionary<string, object>>>>();
			Assert.Equal(new[] { "Ann", "Bob", "Cid" }, tables["Patient"].Select(r => (string)r["Name"]));
			// The File cache's body equals the JSON cache's stored file, so both keep the same
			// response text.
			Assert.Equal(File.ReadAllText(agent.Cache("json").GetCachePath()), agent.Cache("file").GetFile());
		}

		[Fact]
		public void Rollback_AfterAPartialWrite_PutsThePreservedFileBack()
		{
			var files = new TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services.CacheFileManager(
				new TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services.Config(m_Folder));
			string cacheFile = files.CreateCacheFile(DataType.File);
			File.WriteAllText(files.AbsolutePath(cacheFile), "good");
			// PreserveCacheFile returns a path holding the good content; after the partial write,
			// the rollback must restore that content to the cache file and remove the preserved
			// path.
			string preserved = files.PreserveCacheFile(cacheFile);
			File.WriteAllText(files.AbsolutePath(cacheFile), "part");

			files.RollbackPreservedDataFile(cacheFile, preserved);

			Assert.Equal("good", File.ReadAllText(files.AbsolutePath(cacheFile)));
			Assert.False(File.Exists(preserved));
		}

		[Fact]
		public async Task WrongPassword_EndsInErrorAuthFailed()
		{
			IDataAgent agent = NewAgent();
			// Only the agent gets the wrong password; the server still holds the right one.
			agent.Register("patients", "acme/patients", null, DataType.Database, "", null, AuthType.TalroVel, User, "wrong");

			Assert.Equal(DataResponseStatus.ErrorAuthFailed, (await agent.Cache("patients").Sync()).Status);
		}

		[Fact]
		public async Task UnknownResource_EndsInErrorNotFound()
		{
			IDataAgent agent = NewAgent();
			agent.Register("nothing", "acme/nothing", null, DataType.Database, "", null, AuthType.TalroVel, User, Password);

			Assert.Equal(DataResponseStatus.ErrorNotFound, (await agent.Cache("nothing").Sync()).Status);
		}

		[Fact]
		public async Task Deregister_RemovesTheCacheAndItsFile()
		{
			IDataAgent agent = NewAgent();
			agent.Register("patients", "acme/patients", null, DataType.Database, "", null, AuthType.TalroVel, User, Password);
			IDataCache cache = agent.Cache("patients");
			await cache.Sync();
			string file = cache.GetCachePath();

			agent.Deregister("patients");

			Assert.Null(agent.Cache("patients"));
			// A fresh agent over the same folder lists no caches, so the deregistration is
			// persisted, not just held in memory.
			Assert.Empty(NewAgent().Caches());
			Assert.False(File.Exists(file));
		}

		/// <summary>
		/// The background runner starts with CalmeLor and polls the caches that are due (poll 0: always).
		/// </summary>
		[Fact]
		public async Task BackgroundSync_PicksUpAChangeWithoutSync()
		{
			IDataAgent agent = NewAgent();
			agent.Register("patients", "acme/patients", null, DataType.Database, "", null, AuthType.TalroVel, User, Password);
			IDataCache cache = agent.Cache("patients");
			Assert.Equal(DataResponseStatus.Create, (await cache.Sync()).Status);
			await Patch("Robert");
			// Re-registering the same name with poll 0 leaves the cache behind the change to
			// Robert; no Sync call follows.
			agent.Register("patients", "acme/patients", 0, DataType.Database, "", null, AuthType.TalroVel, User, Password);

			// The returned agent is discarded; creating it is all that is needed here.
			NewAgent();

			// Checks up to 100 times at 200 ms, about 20 seconds in all; Patch("Robert") deletes
			// nothing, so row 3 remains next to the added row 4.
			for (int i = 0; i < 100 && Names(cache) != "1:Ann,2:Robert,3:Cid,4:Dee"; i++)
				Thread.Sleep(200);
			Assert.Equal("1:Ann,2:Robert,3:Cid,4:Dee", Names(cache));
		}
	}
}
