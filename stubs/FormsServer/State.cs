// Stand-in for the forms server's storage (the real server can't be had): the state of the replacement, kept as
// plain XML files and folders in the data folder it is given. Layout (names as written by the server itself):
//   users.xml       <Users AllowPasswordChanges=><User Customer= Name= Password= EncryptedPassword= Groups="g,h"
//                     FirstName= MiddleName= LastName= Email= /></Users>
//   templates.xml   <Templates><Template FormID= Name= Description= Revision= Resolution= Customer= Users="a,b" Queue=>
//                     <RelatedFile ID= FileName= UploadDate= /></Template></Templates>
//   templates/<FormID>/<Revision>/template.xml, page<N>.png     the template text and its page background images
//   templates/<FormID>/files/<FileName>                         related files
//   sessions.xml, sessions/<ID>.xml                             uploaded sessions (written by the server)
//   pod.xml         <POD Enabled=><Allocation FormID= FormRevision= PreviousSessionID= AllowPODInkMerging=>
//                     <Page Number= Pattern= /><Field Name= Value= /></Allocation>
//                     <Dock Name= Pen= Machine= InkFile=><Pattern>..</Pattern></Dock></POD>
//   client/<version>.<ext>                                      a client for ClientUpdate (the newest one counts)
//   agentconfig.xml                                             the agents' configuration (an agent.xml), dated by its file time
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace FormsServer
{
	[XmlRoot("Users")]
	public class UserList
	{
		/// <summary>Whether users may change their passwords (on unless the file says false).</summary>
		[XmlAttribute] public bool AllowPasswordChanges = true;
		[XmlElement("User")]
		public List<User> Items = new List<User>();
	}

	public class User
	{
		[XmlAttribute] public string Customer = "";
		[XmlAttribute] public string Name = "";
		[XmlAttribute] public string Password = "";
		/// <summary>A changed password, kept in the form ServerCredentials.EncryptedPassword carries it; when set, Password no longer counts.</summary>
		[XmlAttribute] public string EncryptedPassword = "";
		/// <summary>Comma-separated names of the groups whose queues the user sees.</summary>
		[XmlAttribute] public string Groups = "";
		[XmlAttribute] public string FirstName = "";
		[XmlAttribute] public string MiddleName = "";
		[XmlAttribute] public string LastName = "";
		[XmlAttribute] public string Email = "";
	}

	[XmlRoot("Templates")]
	public class TemplateList
	{
		[XmlElement("Template")]
		public List<Template> Items = new List<Template>();
	}

	public class Template
	{
		[XmlAttribute] public string FormID = "";
		[XmlAttribute] public string Name = "";
		[XmlAttribute] public string Description = "";
		/// <summary>The current revision; older ones stay downloadable while their folder exists.</summary>
		[XmlAttribute] public int Revision = 1;
		[XmlAttribute] public double Resolution = 300;
		[XmlAttribute] public string Customer = "";
		/// <summary>Comma-separated user names; empty lets every user of the customer have it.</summary>
		[XmlAttribute] public string Users = "";
		/// <summary>The queue (a user or a group name) that uploaded sessions of this template go into; empty: none.</summary>
		[XmlAttribute] public string Queue = "";
		[XmlElement("RelatedFile")]
		public List<RelatedFile> RelatedFiles = new List<RelatedFile>();
	}

	public class RelatedFile
	{
		[XmlAttribute] public int ID;
		[XmlAttribute] public string FileName = "";
		[XmlAttribute] public DateTime UploadDate;
	}

	[XmlRoot("Sessions")]
	public class SessionList
	{
		[XmlElement("Session")]
		public List<Session> Items = new List<Session>();
	}

	public class Session
	{
		/// <summary>The session's own ID, as the client keeps it (the SESSION_ID of its last SESSION_DATA).</summary>
		[XmlAttribute] public string ID = "";
		[XmlAttribute] public string Customer = "";
		[XmlAttribute] public string Owner = "";
		[XmlAttribute] public string FormID = "";
		[XmlAttribute] public string FormName = "";
		[XmlAttribute] public int FormRevision;
		[XmlAttribute] public string Descriptor = "";
		[XmlAttribute] public string Queue = "";
		[XmlAttribute] public bool Confirmed;
		[XmlAttribute] public string LockUser = "";
		[XmlAttribute] public DateTime LockDate;
	}

	[XmlRoot("POD")]
	public class PodState
	{
		[XmlAttribute] public bool Enabled;
		[XmlElement("Allocation")]
		public List<Allocation> Allocations = new List<Allocation>();
		/// <summary>Docks in the order they were made; a pattern's queue is this order.</summary>
		[XmlElement("Dock")]
		public List<Dock> Docks = new List<Dock>();
	}

	public class Allocation
	{
		[XmlAttribute] public string FormID = "";
		[XmlAttribute] public int FormRevision;
		[XmlAttribute] public int PreviousSessionID = -1;
		[XmlAttribute] public bool AllowPODInkMerging = true;
		[XmlElement("Page")]
		public List<PagePattern> Pages = new List<PagePattern>();
		[XmlElement("Field")]
		public List<FieldValue> Fields = new List<FieldValue>();
	}

	public class PagePattern
	{
		[XmlAttribute] public int Number;
		[XmlAttribute] public string Pattern = "";
	}

	public class FieldValue
	{
		[XmlAttribute] public string Name = "";
		[XmlAttribute] public string Value = "";
	}

	public class Dock
	{
		[XmlAttribute] public string Name = "";
		[XmlAttribute] public string Pen = "";
		[XmlAttribute] public string Machine = "";
		[XmlAttribute] public string InkFile = "";
		[XmlElement("Pattern")]
		public List<string> Patterns = new List<string>();
	}

	/// <summary>
	/// Reads and writes the files above. Every request reads them afresh, so hand edits count at once.
	/// </summary>
	public class State
	{
		private string _Folder;

		public State(string folder)
		{
			_Folder = folder;
			Directory.CreateDirectory(Path.Combine(folder, "sessions"));
		}

		public string Folder { get { return _Folder; } }

		public string PathOf(params string[] parts)
		{
			string p = _Folder;
			foreach (string s in parts)
			{
				p = Path.Combine(p, s);
			}
			return p;
		}

		public T Load<T>(string file) where T : new()
		{
			string p = PathOf(file);
			if (!File.Exists(p))
			{
				return new T();
			}
			using (FileStream fs = File.OpenRead(p))
			{
				return (T)new XmlSerializer(typeof(T)).Deserialize(fs);
			}
		}

		public void Save<T>(string file, T value)
		{
			string p = PathOf(file);
			using (FileStream fs = File.Create(p + ".new"))
			{
				new XmlSerializer(typeof(T)).Serialize(fs, value);
			}
			if (File.Exists(p))
			{
				File.Delete(p);
			}
			File.Move(p + ".new", p);
		}
	}
}
