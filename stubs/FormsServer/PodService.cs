// Stand-in for the forms server's PODInterfaceEx service (the real server can't be had): pattern allocations with
// their prefill data, the docks pens make on patterns and the pattern queue they form, kept in pod.xml.
using System;
using System.Collections.Generic;

using TalroVel.MiForms.POD;
using TalroVel.MiForms.Server;
using TalroVel.MiForms.Server.Error;

namespace FormsServer
{
	/// <summary>
	/// Each Call loads pod.xml afresh and answers PODEnabled without credentials; every other
	/// operation first authenticates through the shared ServerService and then requires POD to be
	/// enabled. Docks are matched to an ink file with case ignored. A pattern's queue order is the
	/// order of the docks in pod.xml, so the first dock naming a pattern leads on it. Only
	/// AddNewDocking and RemoveDocksOnSession write pod.xml back, and a new dock gets the lowest
	/// free "dock-N" name.
	/// </summary>
	public class PodService
	{
		private State _State;
		private ServerService _Server;

		public PodService(State state, ServerService server)
		{
			_State = state;
			_Server = server;
		}

		private static List<Dock> DocksOf(PodState pod, string inkFile)
		{
			return pod.Docks.FindAll(d => string.Compare(d.InkFile, inkFile, true) == 0);
		}

		/// <summary>
		/// The first dock of every pattern the ink file's docks hold, in queue order: the session
		/// that leads on them.
		/// </summary>
		private static Dock Leader(PodState pod, List<Dock> docks)
		{
			foreach (Dock d in docks)
			{
				foreach (string p in d.Patterns)
				{
					Dock first = pod.Docks.Find(x => x.Patterns.Contains(p));
					if (first != d)
					{
						return first;
					}
				}
			}
			return docks.Count > 0 ? docks[0] : null;
		}

		/// <summary>
		/// Answers one call, or null for an operation this replacement doesn't hold.
		/// </summary>
		public ServerResponse Call(SoapRequest req)
		{
			PodState pod = _State.Load<PodState>("pod.xml");
			PODServerResponse sr = ServerService.Ok<PODServerResponse>();
			if (req.Method == "PODEnabled")
			{
				sr.BoolData = pod.Enabled;
				return sr;
			}

			ServerResponse error;
			User user = _Server.Authenticate(req.Credentials(), out error);
			if (user == null)
			{
				PODServerResponse fail = new PODServerResponse();
				fail.Error = error.Error;
				return fail;
			}
			if (!pod.Enabled)
			{
				return ServerService.Fail<PODServerResponse>(new ExpectedError(), "POD is not enabled on this server");
			}
			string inkFile = req.Str("anotoResplitFile");
			List<Dock> docks;
			Dock dock;
			switch (req.Method)
			{
				case "GetFeatures":
					sr.ServerFeatures = new ServerFeatures();
					sr.ServerFeatures.Compression = true;
					return sr;
				case "GetPrefillDataForPattern":
					Allocation a = pod.Allocations.Find(x => x.Pages.Exists(p => p.Pattern == req.Str("pattern")));
					if (a == null)
					{
						return ServerService.Fail<PODServerResponse>(new ExpectedError(), "No allocation holds the pattern " + req.Str("pattern"));
					}
					sr.PrefillData = new PrefillData();
					sr.PrefillData.FormID = a.FormID;
					sr.PrefillData.FormRevision = a.FormRevision;
					sr.PrefillData.PreviousSessionID = a.PreviousSessionID;
					sr.PrefillData.AllowPODInkMerging = a.AllowPODInkMerging;
					foreach (PagePattern p in a.Pages)
					{
						PagePatternPair pair = new PagePatternPair();
						pair.Page = p.Number;
						pair.Pattern = p.Pattern;
						sr.PrefillData.Patterns.Add(pair);
					}
					foreach (FieldValue f in a.Fields)
					{
						PrefillFieldValuePair pair = new PrefillFieldValuePair();
						pair.Field = f.Name;
						pair.Value = f.Value;
						sr.PrefillData.FieldValues.Add(pair);
					}
					return sr;
				case "GetSession":
				case "GetSession_Compressed":
					Session s = _Server.FindSession(user, req.Str("sessionID"));
					if (s == null || !s.Confirmed)
					{
						return ServerService.Fail<PODServerResponse>(new ExpectedError(), "Unknown session " + req.Str("sessionID"));
					}
					return ServerService.Text(sr, req, _Server.SessionText(s));
				case "AddNewDocking":
					dock = new Dock();
					int n = 1;
					while (pod.Docks.Exists(d => d.Name == "dock-" + n))
					{
						n++;
					}
					dock.Name = "dock-" + n;
					dock.Pen = req.Str("penID");
					dock.Machine = req.Str("machineName");
					dock.InkFile = req.Str("anotoInkFile");
					dock.Patterns = req.Strings("patternList");
					pod.Docks.Add(dock);
					_State.Save("pod.xml", pod);
					sr.StringData = dock.Name;
					return sr;
				case "GetPatternQueueXML":
					foreach (Dock d in pod.Docks)
					{
						foreach (string p in d.Patterns)
						{
							PatternDocks pd = sr.PatternDocksList.Find(x => x.Pattern == p);
							if (pd == null)
							{
								pd = new PatternDocks();
								pd.Pattern = p;
								sr.PatternDocksList.Add(pd);
							}
							pd.Docks.Add(d.Name);
						}
					}
					return sr;
				case "GetAnotoInkFileNameByDock":
					dock = pod.Docks.Find(d => d.Name == req.Str("dockingName"));
					if (dock == null)
					{
						return ServerService.Fail<PODServerResponse>(new ExpectedError(), "Unknown dock " + req.Str("dockingName"));
					}
					sr.StringData = dock.InkFile;
					return sr;
				case "IsSessionLeading":
					docks = DocksOf(pod, inkFile);
					dock = Leader(pod, docks);
					sr.BoolData = dock == null || docks.Contains(dock);
					sr.StringData = dock == null ? "" : dock.Machine;
					return sr;
				case "GetPreviousSessionID":
					docks = DocksOf(pod, inkFile);
					Allocation prev = docks.Count == 0 ? null : pod.Allocations.Find(x => x.Pages.Exists(p => docks[0].Patterns.Contains(p.Pattern)));
					sr.IntegerData = prev == null ? -1 : prev.PreviousSessionID;
					return sr;
				case "RemoveDocksOnSession":
					sr.BoolData = pod.Docks.RemoveAll(d => string.Compare(d.InkFile, inkFile, true) == 0) > 0;
					_State.Save("pod.xml", pod);
					return sr;
			}
			return null;
		}
	}
}
