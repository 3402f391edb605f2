/*
 * Loads a form whose picklist draws from a client CSV file with TTL 60, and fills it. The test
 * then ages the cached record's download time, changes the CSV and fills again. The refresh must
 * update the one existing cache record instead of adding another, and its Data holds the new CSV
 * content as Base64-encoded UTF-8.
 */
using System;
using System.IO;
using TalroVel.MiForms;
using TalroVel.MiForms.Client.Dialogs;
using TalroVel.MiForms.Storage.Database;
using Xunit;
using Globals = TalroVel.MiForms.Client.Globals;

namespace TalroVel.Tests.Client
{
	// A form's picklists filled from a client CSV file and cached, as FrmMain fills them on opening a form.
	[Collection("Client windows")]
	public class PopulatePicklistsTests : ClientFolder
	{
		[Fact]
		public void PopulatePicklists_AfterItsTTL_RefreshesThePicklistsOneCacheRecord()
		{
			File.WriteAllLines(_Dir + "who.csv", new[] { "NAME", "Ann" });
			Form form = new Form();
			Assert.True(form.Load("<MI-FORM FORM_ID=\"F7\" REVISION=\"3\"><PAGE SEQ_NUM=\"1\" SIZE=\"2,1\"><PICKLIST NAME=\"Who\" TTL=\"60\">" +
				"<DATAPATH NAME=\"who\" TYPE=\"CSV\" SCOPE=\"CLIENT\" DATABASENAME=\"" + _Dir + "who.csv\" INCLUDE_CSV_HEADERS=\"YES\">" +
				"<DATAMAP MI_FIELD=\"Who\" CUST_FIELD=\"NAME\" /></DATAPATH></PICKLIST></PAGE></MI-FORM>"));
			Assert.True(new FrmPopulatePicklists { Form = form }.PopulatePicklists());
			PicklistRecord cached = (PicklistRecord)Globals.PicklistDatabase.GetRecord(0);
			// Local-time ticks from two minutes earlier make the second fill see the record as
			// expired.
			cached.LastDownloadTime = DateTime.Now.AddMinutes(-2).Ticks;
			File.WriteAllLines(_Dir + "who.csv", new[] { "NAME", "Bob" });

			Assert.True(new FrmPopulatePicklists { Form = form }.PopulatePicklists());

			Assert.Equal(1, Globals.PicklistDatabase.NumRecords);
			// cached still refers to the record that the database holds, so it shows the refreshed
			// data.
			Assert.Contains("Bob", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(cached.Data)));
		}
	}
}
