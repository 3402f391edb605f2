/*
 * Holds one signed XML license and decides whether it permits the running program or a named
 * server. BuildLicenseXML writes the fields into a LicenseDetails block and signs it. ParseLicense
 * reads such text back into the fields, and ValidateLicense then checks, in order, the parse
 * result, the signature, the server or executable, and the expiration with its grace period.
 * GetLicenseFromFile, GetLicenseFromPath and GetLicenseFromRegistry fetch the text, call
 * ParseLicense and ValidateLicense, and leave the object holding whichever license they read last.
 * Signing hashes the exact characters between the LicenseDetails tags, so the signature depends on
 * formatting as well as on values.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Net;
using Microsoft.Win32;
using System.Collections;

namespace TalroVel.MiForms
{
	#region License
	/// <summary>
	/// Every parse or load overwrites the whole state of one instance, so code that needs two
	/// licenses at once needs two instances.
	/// </summary>
	public class License
	{
		/// <summary>
		/// Appended to the details text before hashing in Sign, so text signed with any other value
		/// fails ValidateSignature.
		/// </summary>
		private string	_strSecret = "LICENSE_SIGNING_SECRET_PLACEHOLDER";
		/// <summary>
		/// Opened read-only under HKEY_LOCAL_MACHINE; its value names are server names or
		/// executable file names.
		/// </summary>
		private string _strBaseRegistryKey = "SOFTWARE\\TalroVel\\Licenses";
		private string 	_strLicensor;
		private string 	_strLicensee;
		private DateTime 	_dGranted;
		private DateTime 	_dExpiration;
		private string 	_strExecutableName;
		private string	_strServer;
		private bool	_bServerRegex;
		private bool	_bIPAddress;
		private int 	_nSeats;
		private int	_nGracePeriod;
		private bool	_bInGracePeriod;
		private string	_strSignature;
		private bool	_bValid;
		private LicenseFailure _xErrorCode;
		private int			_MaxServerUsersPerCustomer;
		private int			_MaxServerUsers;
		private int			_MaxServerCustomers;
		private LicenseLevel _Level;

		private string	_strLicense = "";

		private bool		_bExpires = true;
		private	bool		_bDemo = true;

		/// <summary>
		/// Lowercased executable file names from the Executables element; an entry of "*" lets
		/// ValidateLicense accept any executable.
		/// </summary>
		private	List<string>		_ExecutableNames = new List<string>();

		private string	_strErrorMessage = "";

		private bool			_AllowMINEVIA = false;
		private bool			_AllowForms = true;
		private bool			_AllowDataRep = false;

		/// <summary>
		/// Builds the Licenses folder under the common application data folder and tries to create
		/// it; creation errors are swallowed, so the returned path may not exist.
		/// </summary>
		public static string DefaultLicensePath()
		{
			string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			path = System.IO.Path.Combine(path, "TalroVel");
			path = System.IO.Path.Combine(path, "Licenses");

			try
			{
				System.IO.Directory.CreateDirectory(path);
			}
			catch
			{
			}

			return path;
		}

		public string	LicenseXML
		{ 
			get 
			{ 
				return _strLicense;
			}
		}

		public string Licensor
		{ 
			get 
			{ 
				return _strLicensor;
			}
		}
		/// <summary>
		/// Each internal RW property pairs with a read-only public one and lets in-assembly code
		/// set the field before BuildLicenseXML.
		/// </summary>
		internal string LicensorRW
		{ 
			get 
			{ 
				return _strLicensor;
			}
			set 
			{ 
				_strLicensor = value;
			}
		}

		public string Licensee
		{ 
			get 
			{ 
				return _strLicensee;
			}
		}
		internal string LicenseeRW
		{ 
			get 
			{ 
				return _strLicensee;
			}
			set 
			{ 
				_strLicensee = value;
			}
		}

		public DateTime Granted
		{ 
			get 
			{ 
				return _dGranted;
			}
		}
		internal DateTime GrantedRW
		{ 
			get 
			{ 
				return _dGranted;
			}
			set 
			{ 
				_dGranted = value;
			}
		}

		public bool Expires
		{ 
			get 
			{ 
				return _bExpires;
			}
		}
		internal bool ExpiresRW
		{ 
			get 
			{ 
				return _bExpires;
			}
			set 
			{ 
				_bExpires = value;
			}
		}

		public bool Demo
		{ 
			get 
			{ 
				return _bDemo;
			}
		}
		internal bool DemoRW
		{ 
			get 
			{ 
				return _bDemo;
			}
			set 
			{ 
				_bDemo = value;
			}
		}

		public DateTime Expiration
		{ 
			get 
			{ 
				return _dExpiration;
			}
		}
		internal DateTime ExpirationRW
		{ 
			get 
			{ 
				return _dExpiration;
			}
			set 
			{ 
				_dExpiration = value;
			}
		}

		public string ExecutableName
		{ 
			get 
			{ 
				return _strExecutableName;
			}
		}
		internal string ExecutableNameRW
		{ 
			get 
			{ 
				return _strExecutableName;
			}
			set 
			{ 
				_strExecutableName = value;
			}
		}

		/// <summary>
		/// ToArray hands out a new array, so callers cannot change the internal list through it.
		/// </summary>
		public string[]	ExecutableNames
		{
			get
			{
				return _ExecutableNames.ToArray();
			}
		}
		/// <summary>
		/// Returns the live list, so adding to it changes what BuildLicenseXML writes.
		/// </summary>
		internal List<string> ExecutableNamesRW
		{ 
			get 
			{
				return _ExecutableNames;
			}
		}

		public string Server
		{ 
			get 
			{ 
				return _strServer;
			}
		}
		internal string ServerRW
		{ 
			get 
			{ 
				return _strServer;
			}
			set 
			{ 
				_strServer = value;
			}
		}

		public bool ServerRegex
		{ 
			get 
			{ 
				return _bServerRegex;
			}
		}
		internal bool ServerRegexRW
		{ 
			get 
			{ 
				return _bServerRegex;
			}
			set 
			{ 
				_bServerRegex = value;
			}
		}

		public bool	IPAddress
		{ 
			get 
			{ 
				return _bIPAddress;
			}
		}
		internal bool IPAddressRW
		{ 
			get 
			{ 
				return _bIPAddress;
			}
			set 
			{ 
				_bIPAddress = value;
			}
		}

		public int Seats 
		{ 
			get 
			{ 
				return _nSeats;
			}
		}
		internal int SeatsRW
		{ 
			get 
			{ 
				return _nSeats;
			}
			set 
			{ 
				_nSeats = value;
			}
		}

		public int GracePeriod 
		{ 
			get 
			{ 
				return _nGracePeriod;
			}
		}
		internal int GracePeriodRW
		{ 
			get 
			{ 
				return _nGracePeriod;
			}
			set 
			{ 
				_nGracePeriod = value;
			}
		}

		public bool InGracePeriod 
		{ 
			get 
			{ 
				return _bInGracePeriod;
			}
		}

		public string Signature
		{ 
			get 
			{ 
				return _strSignature;
			}
			set 
			{ 
				_strSignature = value;
			}
		}

		public bool Valid
		{ 
			get 
			{ 
				return _bValid;
			}
		}

		public LicenseFailure ErrorCode
		{
			get
			{
				return _xErrorCode;
			}
		}

		public string ErrorMessage
		{
			get
			{
				return _strErrorMessage;
			}
		}

		/// <summary>
		/// The cast truncates toward zero before the +1, so 2.5 days left gives 3, and 0.4 days
		/// past the end gives 1. In grace the count runs to expiration plus GracePeriod.
		/// </summary>
		public int	DaysRemaining
		{
			get
			{
				if (_bInGracePeriod)
				{
					DateTime dEnd = _dExpiration.AddDays(_nGracePeriod);
					TimeSpan ts = dEnd.Subtract(DateTime.Now);

					return (int)ts.TotalDays + 1;
				}
				else
					return (int)_dExpiration.Subtract(DateTime.Now).TotalDays + 1;
			}
		}

		public int MaxServerUsersPerCustomer
		{
			get
			{
				return _MaxServerUsersPerCustomer;
			}
			set
			{
				_MaxServerUsersPerCustomer = value;
			}
		}
		public int MaxServerUsers
		{
			get
			{
				return _MaxServerUsers;
			}
			set
			{
				_MaxServerUsers = value;
			}
		}
		public int MaxServerCustomers
		{
			get
			{
				return _MaxServerCustomers;
			}
			set
			{
				_MaxServerCustomers = value;
			}
		}

		/// <summary>
		/// Leaves every field at its declared initial value; the fields are filled through the RW
		/// properties or ParseLicense.
		/// </summary>
		public	License() {}

		/// <summary>
		/// Parses only; callers still need ValidateLicense before trusting Valid.
		/// </summary>
		public License(string strLicense)
		{
			ParseLicense(strLicense);
		}

		/// <summary>
		/// Copies the parsed and generated fields but not Level, Valid, InGracePeriod or the error
		/// state.
		/// </summary>
		public License(License xlic)
		{
			_bDemo = xlic.Demo;
			_bExpires = xlic.Expires;
			_bIPAddress = xlic.IPAddress;
			_bServerRegex = xlic.ServerRegex;
			_dExpiration = xlic.Expiration;
			_dGranted = xlic.Granted;
			_nGracePeriod = xlic.GracePeriod;
			_nSeats = xlic.Seats;
			_strExecutableName = xlic.ExecutableName;
			// Assigns the source's list object itself, so later changes to the executable list
			// through either instance show in both.
			_ExecutableNames = xlic.ExecutableNamesRW;
			_strLicensee = xlic.Licensee;
			_strLicensor = xlic.Licensor;
			_strServer = xlic.Server;

			_MaxServerCustomers = xlic.MaxServerCustomers;
			_MaxServerUsers = xlic.MaxServerUsers;
			_MaxServerUsersPerCustomer = xlic.MaxServerUsersPerCustomer;

			_strLicense = xlic.LicenseXML;
			_strSignature = xlic.Signature;

			_AllowMINEVIA = xlic.AllowEnterpriseApps;

			_AllowForms = xlic.AllowForms;
			_AllowDataRep = xlic.AllowDataReplication;
		}

		#region License Generation
		/// <summary>
		/// Escapes the five XML special characters. Ampersand goes first: done later, the
		/// "&amp;lt;" made from "&lt;" would turn into "&amp;amp;lt;".
		/// </summary>
		private string XMLizeString(string baseString)
		{
			baseString = baseString.Replace("&", "&amp;");
			baseString = baseString.Replace("<", "&lt;");
			baseString = baseString.Replace(">", "&gt;");
			baseString = baseString.Replace("\"", "&quot;");
			baseString = baseString.Replace("'", "&apos;");

			return baseString;
		}

		/// <summary>
		/// Writes the current fields as indented lines of a LicenseDetails block, signs that block,
		/// and stores the full document in _strLicense. Only Licensor and Licensee pass through
		/// XMLizeString.
		/// </summary>
		internal 
		void BuildLicenseXML(Hashtable xAppParams)
		{
			StringBuilder sbLicenseDetails = new StringBuilder();
			StringBuilder sbLicense = new StringBuilder();

			sbLicenseDetails.Append("  <LicenseDetails>\n");

			sbLicenseDetails.Append("    <Licensor>" + XMLizeString(_strLicensor) + "</Licensor>\n");
			sbLicenseDetails.Append("    <Licensee>" + XMLizeString(_strLicensee) + "</Licensee>\n");
			sbLicenseDetails.Append("    <Seats>" + _nSeats + "</Seats>\n");
			// Quoted slashes keep the separator a literal slash whatever the culture, matching the
			// month/day/year order ParseLicenseDate reads.
			sbLicenseDetails.Append("    <Granted>" + _dGranted.ToString("MM'/'dd'/'yyyy") + "</Granted>\n");
			
			if (_bExpires)
			{
				sbLicenseDetails.Append("    <Expiration>" +  _dExpiration.ToString("MM'/'dd'/'yyyy") + "</Expiration>\n");
				sbLicenseDetails.Append("    <GracePeriod>" + _nGracePeriod.ToString() + "</GracePeriod>\n");
			}

			if (_bDemo)
				sbLicenseDetails.Append("    <Demo>true</Demo>\n");
			else
				sbLicenseDetails.Append("    <Demo>false</Demo>\n");
			
			// An empty server means an executable license; otherwise a Server element with its
			// flags and nonzero limits is written instead.
			if (_strServer == "")
			{
				sbLicenseDetails.Append("    <Executables>\n");
				foreach(string sv in _ExecutableNames)
					sbLicenseDetails.Append("      <Executable>" + sv + "</Executable>\n");
				sbLicenseDetails.Append("    </Executables>\n");
			}
			else
			{
				sbLicenseDetails.Append("    <Server");

				if (_bIPAddress)
					sbLicenseDetails.Append(" IPAddress=\"true\"");		

				if (_bServerRegex)
					sbLicenseDetails.Append(" Regex=\"true\"");

				sbLicenseDetails.Append(">" + _strServer + "</Server>\n");

				// Zero limits are left out, and ParseLicense leaves missing limits at 0, so a
				// round trip keeps them.
				if (_MaxServerCustomers != 0)
				{
					sbLicenseDetails.Append("    <MaxCustomers>");
					sbLicenseDetails.Append(_MaxServerCustomers.ToString());
					sbLicenseDetails.Append("</MaxCustomers>\n");
				}
				if (_MaxServerUsers != 0)
				{
					sbLicenseDetails.Append("    <MaxUsers>");
					sbLicenseDetails.Append(_MaxServerUsers.ToString());
					sbLicenseDetails.Append("</MaxUsers>\n");
				}
				if (_MaxServerUsersPerCustomer != 0)
				{
					sbLicenseDetails.Append("    <MaxUsersPerCustomer>");
					sbLicenseDetails.Append(_MaxServerUsersPerCustomer.ToString());
					sbLicenseDetails.Append("</MaxUsersPerCustomer>\n");
				}
			}

			// Write Application Parameters Here
			if (xAppParams != null && xAppParams.Count > 0)
			{
				sbLicenseDetails.Append("    <ApplicationParameters>\n");
				// Each key becomes an element name, so keys must be strings that are valid XML
				// names for GetApplicationParameter to find them again.
				foreach(string sKey in xAppParams.Keys)
				{
					sbLicenseDetails.Append("      <" + sKey + ">"
						+ xAppParams[sKey] + "</" + sKey + ">\n");
				}
				sbLicenseDetails.Append("    </ApplicationParameters>\n");
			}

			if (_AllowMINEVIA)
				sbLicenseDetails.Append("    <MINEVIAAllowed>1</MINEVIAAllowed>\n");
			else
				sbLicenseDetails.Append("    <MINEVIAAllowed>0</MINEVIAAllowed>\n");

			if (_AllowDataRep)
				sbLicenseDetails.Append("    <DataReplicationAllowed>1</DataReplicationAllowed>\n");
			else
				sbLicenseDetails.Append("    <DataReplicationAllowed>0</DataReplicationAllowed>\n");

			if (_AllowForms)
				sbLicenseDetails.Append("    <FormsAllowed>1</FormsAllowed>\n");
			else
				sbLicenseDetails.Append("    <FormsAllowed>0</FormsAllowed>\n");

			sbLicenseDetails.Append("  </LicenseDetails>\n");

			string strLicenseDetails = sbLicenseDetails.ToString();

			// The block passed here starts with two spaces and ends with a newline, which satisfy
			// the ".+" in Sign's patterns just as the surrounding document text does during
			// validation, so both paths hash the same inner text.
			_strSignature = Sign(strLicenseDetails, false /* use SHA1 */);

			sbLicense.Append("<?xml version=\"1.0\"?>\n<License>\n");
			sbLicense.Append(strLicenseDetails);
			sbLicense.Append("  <Signature>" + _strSignature + "</Signature>\n");
			sbLicense.Append("</License>\n");
				
			_strLicense = sbLicense.ToString();

			return;
		}
		#endregion

		/// <summary>
		/// Takes the first three digit runs as month, day and year, anywhere in the string. No
		/// match gives DateTime.MinValue; an impossible month or day makes the DateTime constructor
		/// throw, which ParseLicense records as an XML error.
		/// </summary>
		private DateTime	ParseLicenseDate(string strDate)
		{
			Match m = Regex.Match(strDate, @"(\d+)/(\d+)/(\d+)");

			if(!m.Success)
				return DateTime.MinValue;

			int m1 = int.Parse(m.Groups[1].Value);
			int m2 = int.Parse(m.Groups[2].Value);
			int m3 = int.Parse(m.Groups[3].Value);

			return new DateTime(m3, m1, m2);
		}

		/// <summary>
		/// Resets the parsed, validation and error fields before a parse. AllowForms returns to
		/// true, its default, while Level is not touched here.
		/// </summary>
		private void ClearLicenseDetails()
		{
			_bDemo = false;
			_bExpires = false;
			_bInGracePeriod = false;
			_bIPAddress = false;
			_bServerRegex = false;
			_bValid = false;
			_dExpiration = DateTime.MinValue;
			_dGranted = DateTime.MinValue;
			_ExecutableNames.Clear();
			_MaxServerCustomers = 0;
			_MaxServerUsers = 0;
			_MaxServerUsersPerCustomer = 0;
			_nGracePeriod = 0;
			_nSeats = 0;
			_strErrorMessage = "";
			_strExecutableName = "";
			_strLicense = "";
			_strLicensee = "";
			_strLicensor = "";
			_strServer = "";
			_strSignature = "";
			_xErrorCode = LicenseFailure.None;
			_AllowMINEVIA = false;
			_AllowForms = true;
			_AllowDataRep = false;
		}

		public LicenseLevel		Level
		{
			get
			{
				return _Level;
			}
		}

		public bool AllowEnterpriseApps
		{
			get
			{
				return _AllowMINEVIA;
			}
			internal set
			{
				_AllowMINEVIA = value;
			}
		}

		public bool AllowDataReplication
		{
			get
			{
				return _AllowDataRep;
			}
			internal set
			{
				_AllowDataRep = value;
			}
		}

		public bool AllowForms
		{
			get
			{
				return _AllowForms;
			}
			internal set
			{
				_AllowForms = value;
			}
		}

		/// <summary>
		/// Fills the fields from license XML. Any exception inside the try sets ErrorCode to XML,
		/// keeps whatever fields were set so far, and makes later ValidateLicense calls return
		/// false at once.
		/// </summary>
		public void ParseLicense(string strLicense)
		{
			ClearLicenseDetails();

			XmlDocument doc = new XmlDocument();
			// With no resolver, loading the text does not fetch external DTDs or entities.
			doc.XmlResolver = null;
			try
			{
				doc.LoadXml(strLicense);
				
				XmlElement root = doc.DocumentElement;

				// GetNodeValue returns "" for a missing element, so absent fields read as empty
				// strings.
				_strLicensor = GetNodeValue(root, "/License/LicenseDetails/Licensor");
				_strLicensee = GetNodeValue(root, "/License/LicenseDetails/Licensee");

				string strGranted = GetNodeValue(root, "/License/LicenseDetails/Granted");
				_dGranted = ParseLicenseDate(strGranted);

				string strExpires = GetNodeValue(root, "/License/LicenseDetails/Expiration");

				_bDemo = GetNodeValue(root, "/License/LicenseDetails/Demo") == "true";

				if(strExpires != "")
				{
					_dExpiration = ParseLicenseDate(strExpires);
					_bExpires = true;
				}
				else
				{
					_bExpires = false;
				}

				//
				// ExecutableName (pre GA only)
				//
				_strExecutableName =  GetNodeValue(root, "/License/LicenseDetails/ExecutableName");
				// Lowercased so it can be compared with the lowercased name ValidateLicense
				// builds.
				_strExecutableName = _strExecutableName.ToLower();

				//
				// Executables (post GA only)
				//
				XmlNodeList nlExes = root.SelectNodes("/License/LicenseDetails/Executables");
				_ExecutableNames.Clear();
				foreach (XmlNode xnExes in nlExes)
				{
					if (xnExes.Name == "Executables")
					{
						foreach(XmlNode xn in xnExes.ChildNodes)
						{
							_ExecutableNames.Add(xn.InnerText.ToLower());
						}
					}
				}
				
				//
				// Server (post GA only)
				//
				_strServer = GetNodeValue(root, "/License/LicenseDetails/Server");

				// Limits are read only for server licenses; a limit that Convert.ToInt32 rejects
				// is skipped and stays 0 without failing the parse.
				if (_strServer != "")
				{
					try
					{
						string	s;

						s = GetNodeValue(root, "/License/LicenseDetails/MaxCustomers");
						if (!string.IsNullOrEmpty(s))
							_MaxServerCustomers = Convert.ToInt32(s);
					}
					catch {}

					try
					{
						string s;

						s = GetNodeValue(root, "/License/LicenseDetails/MaxUsers");
						if (!string.IsNullOrEmpty(s))
							_MaxServerUsers = Convert.ToInt32(s);
					}
					catch {}

					try
					{
						string	s;

						s = GetNodeValue(root, "/License/LicenseDetails/MaxUsersPerCustomer");
						if (!string.IsNullOrEmpty(s))
							_MaxServerUsersPerCustomer = Convert.ToInt32(s);
					}
					catch {}
				}

				_bIPAddress = GetNodeValue(root, "/License/LicenseDetails/Server/@IPAddress") == "true";
				_bServerRegex = GetNodeValue(root, "/License/LicenseDetails/Server/@Regex") == "true";

				string strSeats = GetNodeValue(root, "/License/LicenseDetails/Seats");
				// Only plain digit strings count: "5" gives 5, while "-1" or " 5" give 0. A digit
				// string too large for int makes int.Parse throw, which is reported as an XML
				// error.
				Match m = Regex.Match(strSeats, @"^\d+$");
				if(m.Success)
					_nSeats = int.Parse(strSeats);
				else
					_nSeats = 0;

				string strGracePeriod = GetNodeValue(root, "/License/LicenseDetails/GracePeriod");
				Match m2 = Regex.Match(strGracePeriod, @"^\d+$");
				if(m2.Success)
					_nGracePeriod = int.Parse(strGracePeriod);
				else
					_nGracePeriod = 0;

				if (GetNodeValue(root, "/License/LicenseDetails/MINEVIAAllowed") == "1")
					_AllowMINEVIA = true;
				else
					_AllowMINEVIA = false;

				if (GetNodeValue(root, "/License/LicenseDetails/DataReplicationAllowed") == "1")
					_AllowDataRep = true;
				else
					_AllowDataRep = false;

				// Forms stay allowed unless a MiFormsAllowed element holds exactly "0".
				if (GetNodeValue(root, "/License/LicenseDetails/MiFormsAllowed") == "0")
					_AllowForms = false;

				_strSignature = GetNodeValue(root, "/License/Signature");
			}
			catch(Exception e)
			{
				_xErrorCode = LicenseFailure.XML;
				_strErrorMessage = string.Format(Globals.rm.GetString("Err_License_XML"), 
					e.Message);
			}

			// Stored even when parsing failed, since the feature level lookup below re-reads this
			// text.
			_strLicense = strLicense;

			//
			// Retrieve feature level
			//
			string strLevel = GetApplicationParameter("FeatureLevel");
			switch(strLevel)
			{
				case "1":
					_Level = LicenseLevel.Professional;
					break;

				case "2":
					_Level = LicenseLevel.Basic;
					break;

				case "3":
					_Level = LicenseLevel.Department;
					break;
			}

			return;
		}

		public bool ValidateLicense()
		{
			return ValidateLicense("", "");
		}

		public bool ValidateLicense(string strServer)
		{
			return ValidateLicense(strServer, "");
		}

		/// <summary>
		/// Re-parses _strLicense on every call. The name becomes the last XPath step, so a missing
		/// parameter, or a name that makes the XPath invalid, returns "".
		/// </summary>
		public string GetApplicationParameter(string strParam)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			try
			{
				doc.LoadXml(_strLicense);
				
				XmlElement root = doc.DocumentElement;

				return GetNodeValue(root,"/License/LicenseDetails/ApplicationParameters/" + strParam);
			}
			catch
			{
				return "";
			}
		}

		/// <summary>
		/// Returns the ApplicationParameters element from a fresh copy of the document, null when
		/// it is absent or the text does not parse.
		/// </summary>
		public XmlNode GetApplicationParameters()
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml(_strLicense);
				
				XmlElement root = doc.DocumentElement;

				XmlNode xn = root.SelectSingleNode("/License/LicenseDetails/ApplicationParameters");

				return xn;
			}
			catch
			{
				return null;
			}
		}
		/// <summary>
		/// Runs the checks in order and stops at the first failure, setting ErrorCode and
		/// ErrorMessage. A nonempty server switches from the executable check to the server check.
		/// InGracePeriod may be set on the way, and Valid is set only when all checks pass.
		/// </summary>
		public bool ValidateLicense(string strServer, string strExename)
		{
			// don't check if licensed signature file is bad
			if (_xErrorCode != LicenseFailure.None)
				return false;

			// check signature
			if (!ValidateSignature(_strLicense, _strSignature))
			{
				_xErrorCode = LicenseFailure.Signature;
				_strErrorMessage = Globals.rm.GetString("Err_License_Signature");
				return false;
			}

			// check server
			if (strServer != "")
			{
				if (_bIPAddress)
				{
					IPHostEntry iphostentry;

					try
					{
						// Resolves the given name and compares only the first returned address
						// with the licensed server value.
						iphostentry = Dns.GetHostByName(strServer);
					}
					catch
					{
						_xErrorCode = LicenseFailure.IPResolve;
						_strErrorMessage = Globals.rm.GetString("Err_License_IPResolve");
						return false;
					}

					if (iphostentry.AddressList.Length < 1)
					{
						_xErrorCode = LicenseFailure.IPResolve;
						_strErrorMessage = Globals.rm.GetString("Err_License_IPResolve");
						return false;
					}

					if (_bServerRegex)
					{
						if (!Regex.Match(iphostentry.AddressList[0].ToString(), _strServer, RegexOptions.IgnoreCase).Success)
						{
							_xErrorCode = LicenseFailure.Server;
							_strErrorMessage = Globals.rm.GetString("Err_License_Server");
							return false;
						}
					}
					else
					{
						if (iphostentry.AddressList[0].ToString() != _strServer)
						{
							_xErrorCode = LicenseFailure.Server;
							_strErrorMessage = Globals.rm.GetString("Err_License_Server");
							return false;
						}
					}
				}
				else
				{
					// skip if server = "*"
					if (_strServer != "*")
					{
						if (_bServerRegex)
						{
							if (!Regex.Match(strServer, _strServer, RegexOptions.IgnoreCase).Success)
							{
								_xErrorCode = LicenseFailure.Server;
								_strErrorMessage = Globals.rm.GetString("Err_License_Server");
								return false;
							}
						}
						else
						{
							// Exact match apart from letter case when the licensed server is not a
							// regex.
							if (string.Compare(strServer, _strServer, true) != 0)
							{
								_xErrorCode = LicenseFailure.Server;
								_strErrorMessage = Globals.rm.GetString("Err_License_Server");
								return false;
							}
						}
					}
				}
			}
			else
			{
				// only bother to check executable if it's not a server license.

				// check executablename (pre GA) and executables (post GA)
				if ((_strExecutableName != "*") && (! _ExecutableNames.Contains("*")))
				{
					if (strExename == "")
						strExename = Path.GetFileName(Application.ExecutablePath.ToString());

					strExename = strExename.ToLower();
					if ((_strExecutableName != strExename) && (!_ExecutableNames.Contains(strExename)))
					{
						_xErrorCode = LicenseFailure.Executable;
						_strErrorMessage = Globals.rm.GetString("Err_License_Executable");
						return false;
					}
				}
			}
			// check expiration
			if(_bExpires)
			{
				// Expiration is a date at midnight, so a license still passes on its expiration
				// day. With a 7-day grace period, the six days after it are in grace; on the
				// seventh, expiration plus 7 is midnight, earlier than Now, so the license has
				// expired.
				if(_dExpiration < DateTime.Today)
				{
					// handle grace period
					if(_dExpiration.AddDays(_nGracePeriod) >= DateTime.Now)
					{
						_bInGracePeriod = true;
					}
					else
					{
						_xErrorCode = LicenseFailure.Expiration;
						_strErrorMessage = Globals.rm.GetString("Err_License_Expired");
						return false;
					}
				}
			}

			_bValid = true;

			return true;
		}

		/// <summary>
		/// Cuts the text down to what lies between the LicenseDetails tags, removes line breaks but
		/// keeps indentation, appends the secret and hashes. The Signature element lies after the
		/// closing tag, so it is never part of its own hash.
		/// </summary>
		internal string Sign(string strLicense, bool useMD5)
		{
			string	text = strLicense;

			// remove everything up to, and including, <LicenseDetails>
			text = Regex.Replace(text, @".+<LicenseDetails>", "", RegexOptions.Singleline);

			// remove all </licensedetails> and beyond
			text = Regex.Replace(text, @"</LicenseDetails>.+", "", RegexOptions.Singleline);

			// remove all line breaks
			text = Regex.Replace(text, @"\r?\n", "", RegexOptions.Singleline);

			if (useMD5)
				return MD5(text + _strSecret);
			else
				return SHA1(text + _strSecret);
		}

		/// <summary>
		/// Accepts a signature made with either SHA1 or MD5, trying SHA1 first.
		/// </summary>
		private bool ValidateSignature(string strLicense, string strSignature)
		{		
			string	sign = Sign(strLicense, false /* use SHA1 */);

			if (strSignature == sign)
				return true;

			sign = Sign(strLicense, true /* use MD5 */);

			if (strSignature == sign)
				return true;

			return false;
		}

		/// <summary>
		/// Uses the inner text of the first match, or "" when nothing matches.
		/// </summary>
		private string GetNodeValue(XmlElement xe, string xpath)
		{
			XmlNodeList nl = xe.SelectNodes(xpath);

			if(nl.Count < 1)
				return "";

			return nl.Item(0).InnerText;
		}

		/// <summary>
		/// Hashes the Encoding.Default bytes of the text and writes each byte as two lowercase hex
		/// digits, padding values below 16: byte 10 becomes "0a", giving 32 characters.
		/// </summary>
		private static string MD5(string plaintext) 
		{
			byte[] b = Encoding.Default.GetBytes(plaintext);
			try
			{
				MD5CryptoServiceProvider   MD5 = new MD5CryptoServiceProvider();
				Byte[] hash = MD5.ComputeHash(b);
				string md5 = "";
				foreach (byte b2 in hash )
				{
					if (b2 < 16) md5 += "0" + b2.ToString("x");
					else md5 += b2.ToString("x");
				}
				return md5;
			}
			catch (InvalidOperationException)
			{
				return "";
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Same hex encoding as MD5 above, giving 40 characters for the 20-byte SHA1 hash.
		/// </summary>
		private static string SHA1(string plaintext) 
		{
			byte[] b = Encoding.Default.GetBytes(plaintext);
			try
			{
				SHA1CryptoServiceProvider   sha1 = new SHA1CryptoServiceProvider();
				Byte[] hash = sha1.ComputeHash(b);
				string s = "";
				foreach (byte b2 in hash )
				{
					if (b2 < 16) s += "0" + b2.ToString("x");
					else s += b2.ToString("x");
				}
				return s;
			}
			catch
			{
				throw;
			}
		}

		public bool GetLicenseFromRegistry()
		{
			return GetLicenseFromRegistry("", "");
		}

		public bool GetLicenseFromRegistry(string strServer)
		{
			return GetLicenseFromRegistry(strServer, "");
		}

		/// <summary>
		/// Reads the whole file, then parses and validates it with strProduct as the executable
		/// name. A read failure sets only ErrorMessage; an empty file returns false without
		/// parsing.
		/// </summary>
		public bool GetLicenseFromFile(string strFile, string strServer, string strProduct)
		{
			string strPlainText = "";

			try
			{
				TextReader textReader = File.OpenText(strFile);
				strPlainText = textReader.ReadToEnd();
				textReader.Close();
			}
			catch
			{
				_strErrorMessage = string.Format(Globals.rm.GetString("Err_NoLicenseFound"),
					Globals.rm.GetString("product"), strProduct);
				return false;
			}

			bool bValidLicense = false;

			if (strPlainText != "")
			{
				ParseLicense(strPlainText);
				bValidLicense = ValidateLicense(strServer, strProduct);
			}

			return bValidLicense;
		}

		/// <summary>
		/// Loads every file in the folder into this instance and keeps the valid one that never
		/// expires or expires last; among equal expirations the first one read wins. A missing
		/// folder returns false with no message.
		/// </summary>
		public bool GetLicenseFromPath(string strPath, string strServer, string strProduct)
		{
			if (Directory.Exists(strPath))
			{
				string	effectiveFile = "";
				string	beingChecked = "";
				DateTime	maxExpire = DateTime.MinValue;

				// we must go through files looking for one that is non-expiring
				// or has the latest expiration date.
				foreach (string s in Directory.GetFiles(strPath))
				{
					beingChecked = s;
					_xErrorCode = LicenseFailure.None;
					if (GetLicenseFromFile(s, strServer, strProduct))
					{
						if (Expires == false)
						{
							effectiveFile = s;
							maxExpire = DateTime.MaxValue;
						}
						else
						{
							if (Expiration > maxExpire)
							{
								effectiveFile = s;
								maxExpire = Expiration;
							}
						}
					}
				}

				if (!string.IsNullOrEmpty(effectiveFile))
				{
					// The object holds the last file read, so the chosen file is loaded again
					// unless it was that last file.
					if (string.Compare(beingChecked, effectiveFile, StringComparison.OrdinalIgnoreCase) != 0)
						GetLicenseFromFile(effectiveFile, strServer, strProduct);

					return true;
				}

				_strErrorMessage = string.Format(Globals.rm.GetString("Err_NoLicenseFound"),
					Globals.rm.GetString("product"), strProduct);
			}
			return false;
		}

		/// <summary>
		/// With neither argument, the executable's file name is the value name to look up. A
		/// missing base key returns false without an error message.
		/// </summary>
		public bool GetLicenseFromRegistry(string strServer, string strProduct)
		{
			if(strServer == "" && strProduct == "")
				strProduct = Path.GetFileName(Application.ExecutablePath.ToString());

			RegistryKey key;

			key = Registry.LocalMachine.OpenSubKey(_strBaseRegistryKey, false);
			if(key == null)
				return false;

			bool bValidLicense = false;

			string strLicense = "";
			if(strServer != "")
			{
				// A server license must be stored under a value named after the server; without it
				// the search ends here.
				strLicense = (string)key.GetValue(strServer, "");

				if(strLicense == "")
				{
					_xErrorCode = LicenseFailure.NoLicenseFound;
					_strErrorMessage = string.Format(Globals.rm.GetString("Err_NoLicenseFound"), 
						Globals.rm.GetString("server"), strServer);
					return false;
				}
			}
			else
			{
				strLicense = (string)key.GetValue(strProduct, "");
			}

			if(strLicense != "")
			{
				ParseLicense(strLicense);
				bValidLicense = ValidateLicense(strServer, strProduct);
			}

			// Is the license valid?
			if(bValidLicense)
				return true;

			// For a blanket license, try the "" string
			strLicense = (string)key.GetValue("", "");

			// Reached when the specific license is missing or fails validation; the key's unnamed
			// default value is then tried as a license for any server or product.
			if(strLicense == "")
			{
				_xErrorCode = LicenseFailure.NoLicenseFound;
				_strErrorMessage = string.Format(Globals.rm.GetString("Err_NoLicenseFound"), 
					Globals.rm.GetString("product"), strProduct);
				return false;
			}

			if(strLicense != "")
			{
				ParseLicense(strLicense);
				bValidLicense = ValidateLicense(strServer, strProduct);
			}

			return bValidLicense;
		}
	}
	#endregion
}
