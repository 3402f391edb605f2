/*
 * Holds plain data with no logic. SessionInfo carries an untyped list of XML items, processed and
 * temporary flags, an ink file path, a locked machine name and a pattern flag, all starting as
 * empty or false. SessionInfoList wraps a list of SessionInfo objects. Setters store values as
 * given, so either list can be replaced or set to null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TalroVel.MiForms
{
	public class SessionInfo
	{
		public SessionInfo()
		{

		}
		
		/// <summary>
		/// ArrayList is untyped, so its items are whatever callers add and must be cast when read.
		/// </summary>
		private ArrayList _XMLList = new System.Collections.ArrayList();
		public System.Collections.ArrayList XMLList
		{
			get{return(_XMLList);}
			set{_XMLList=value;}
		}
		private bool _Processed = false;
		public bool Processed
		{
			get{return(_Processed);}
			set{_Processed = value;}
		}
		private bool _Temporary = false;
		public bool Temporary
		{
			get{return(_Temporary);}
			set{_Temporary = value;}
		}
		private string _AnotoInkFile = "";
		public String AnotoInkFile
		{
			get{return(_AnotoInkFile);}
			set{_AnotoInkFile = value;}
		}
		private string _LockedMachine = "";
		public String LockedMachine
		{
			get{return(_LockedMachine);}
			set{_LockedMachine = value;}
		}
		private bool _Use_NonPOD_Pattern = false;
		public bool UseNonPODPattern
		{
			get { return _Use_NonPOD_Pattern; }
			set { _Use_NonPOD_Pattern = value; }
		}
	}
	public class SessionInfoList
	{
		private  List<SessionInfo> _SessionInfoMap = new List<SessionInfo>();
		public List<SessionInfo> SessionInfoMap
		{
			get { return _SessionInfoMap; }
			set { _SessionInfoMap = value; }
		}
	}
}
