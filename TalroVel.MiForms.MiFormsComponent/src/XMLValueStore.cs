/*
 * Keeps name/value preferences in memory. They are loaded from an XML file when the store is
 * constructed and the whole set is rewritten on each Set while AutoCommit is on, or on Commit
 * otherwise. Reading takes the timestamp and version attributes from the header element and a
 * name/value pair from every other element. Writing emits the header with a fresh timestamp and
 * one entry element per key. Typed getters parse the stored strings and fall back to a default
 * when a key is missing or empty.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Xml;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Stores name/value preferences in an XML file.
	/// </summary>
	public class XMLValueStore
	{
		string _strFile = "";
		string _strVersion = "";
		DateTime _Timestamp;
		/// <summary>
		/// Values read from the file are added rather than replaced, so a name that repeats there
		/// comes back from Get as its values joined by commas.
		/// </summary>
		NameValueCollection _Prefs = new NameValueCollection();
		string _strHeader = "prefs";
		string _strEntry = "pref";
		bool _bAutoCommit = true;

		public bool AutoCommit
		{
			get
			{
				return _bAutoCommit;
			}
			set
			{
				_bAutoCommit = value;
			}
		}
		public XMLValueStore(string strFile)
		{
			_strFile = strFile;
			ReadPrefsFile();
		}
		public XMLValueStore(string strFile, string strHeader, string strEntry)
		{
			_strFile = strFile;
			_strHeader = strHeader;
			_strEntry = strEntry;
			ReadPrefsFile();
		}
		void ReadPrefsFile()
		{
			// The collection is cleared first, so a missing or unreadable file leaves the store
			// empty.
			_Prefs.Clear();
			if (File.Exists(_strFile))
			{
				XmlTextReader atr;
				FileStream fs = null;
				try
				{
					fs = new FileStream(_strFile, FileMode.Open, FileAccess.Read, FileShare.Read, 128*1024);
					atr = new XmlTextReader(fs);
					// With no resolver, the reader does not fetch external DTDs or entities the
					// file refers to.
					atr.XmlResolver = null;
				}
				catch (Exception ex)
				{
					Globals.LogException(ex, "Error reading prefs file");
					return;
				}
				try
				{
					while (atr.Read())
					{
						if (atr.NodeType == XmlNodeType.Element)
						{
							// Any element not named like the header is treated as an entry,
							// whatever its name.
							if (atr.Name == _strHeader)
							{
								for (int i = 0; i < atr.AttributeCount; i++)
								{
									atr.MoveToAttribute(i);
									if (atr.Name == "timestamp")
									{
										_Timestamp = DateTimeUtils.UnixTimestampToDateTime(atr.Value);
									}
									else if (atr.Name == "version")
									{
										_strVersion = atr.Value;
									}
								}
							}
							else
							{
								string strName = "", strValue = "";
								for (int i = 0; i < atr.AttributeCount; i++)
								{
									atr.MoveToAttribute(i);
									if (atr.Name == "name")
										strName = atr.Value;
									else if (atr.Name == "value")
									{
										strValue = atr.Value;
										// A pair is kept only when the name attribute comes before
										// the value attribute. For example, value="1" name="a" is
										// dropped.
										if (!String.IsNullOrEmpty(strName))
											this._Prefs.Add(strName, strValue);
									}
								}
							}
						}
					}
				}
				catch (Exception e)
				{
					// A parse error part way through keeps the entries read before it.
					Globals.LogException(e, "Error reading prefs file");
				}
				finally
				{
					atr.Close();
					fs.Close();
				}
			}
		}

		void WritePrefsFile()
		{
			string strPrefs = "";
			// The timestamp is reset on every write, so it records the last save.
			_Timestamp = new DateTime(DateTime.Now.Ticks);
			StringWriter sw = new StringWriter();
			try
			{
				XmlTextWriter atw = new XmlTextWriter(sw);
				atw.Formatting = Formatting.Indented;
				atw.WriteStartElement(_strHeader);
				atw.WriteAttributeString("timestamp", DateTimeUtils.DateTimeToUnixTimestamp(this._Timestamp).ToString());
				foreach (String sName in this._Prefs.Keys)
				{
					atw.WriteStartElement(_strEntry);
					atw.WriteAttributeString("name", sName);
					atw.WriteAttributeString("value", this._Prefs[sName]);
					atw.WriteEndElement();
					
				}
				atw.WriteEndElement();
				strPrefs = sw.ToString();
			}
			catch (Exception e)
			{
				Globals.LogException(e, "Error writing prefs file");
				return;
			}
			{
				StreamWriter sr;
				try
				{
					// Creates the target folder if needed, so the first save can succeed.
					Directory.CreateDirectory(Path.GetDirectoryName(this._strFile));
					sr = null;
					// write to new file
					sr = File.CreateText(this._strFile + ".new");
					sr.WriteLine(strPrefs);
					sr.Close();
					File.Delete(this._strFile);
					File.Move(this._strFile + ".new", this._strFile);
				}
				catch (Exception e)
				{
					Globals.LogException(e, "Error writing prefs file");
					if(sw != null)
						sw.Close();
				}
			}
		}

		public void Set(string strName, object strValue)
		{
			// DateTime and Double values go through the Culture helpers. Every other type uses
			// ToString.
			if (strValue is DateTime)
				this._Prefs.Set(strName, Culture.DateTimeToString((DateTime)strValue));
			else if (strValue is Double)
				this._Prefs.Set(strName, Culture.DoubleToString((Double)strValue));
			else
				this._Prefs.Set(strName, strValue.ToString());
			if (this._bAutoCommit)
				WritePrefsFile();
		}

		public void Commit() {
			WritePrefsFile();
		}

		public string Get(string strName)
		{
			string strValue = this._Prefs.Get(strName);
			if (strValue == null)
				strValue = "";
			return strValue;
		}
		public string Get(string strName, string strDefaultValue)
		{
			string strValue = this.Get(strName);
			if (String.IsNullOrEmpty(strValue))
				strValue = strDefaultValue;
			return strValue;
		}
		public int GetNumber(string strName, int nDefaultValue)
		{
			string strValue;
			int nRetValue = 0;
			// The default travels as a string through Get. A stored value that does not parse,
			// such as "abc", yields 0 rather than the default.
			strValue = this.Get(strName, nDefaultValue.ToString());
			if (!String.IsNullOrEmpty(strValue))
			{
				try
				{
					nRetValue = Convert.ToInt32(strValue);
				}
				catch
				{
				}
			}
			return nRetValue;
		}
		public int GetNumber(string strName)
		{
			return GetNumber(strName, 0);
		}
		public bool GetBool(string strName, bool bDefaultValue)
		{
			string strValue = this.Get(strName);
			// This compares exactly against "True" and "False", so a stored "true" returns the
			// default.
			if (strValue == true.ToString())
				return true;
			else if (strValue == false.ToString())
				return false;
			return bDefaultValue;
		}
		public bool GetBool(string strName)
		{
			return GetBool(strName, false);
		}

		public DateTime GetDate(string strName, DateTime defaultValue)
		{
			string dtString = Get(strName);
			// A missing or empty entry returns the default. Anything else is handed to
			// Culture.ParseDate.
			if (!String.IsNullOrEmpty(dtString))
				return Culture.ParseDate(dtString);
			return defaultValue;
		}

		public DateTime GetDate(string strName)
		{
			return GetDate(strName, DateTime.MinValue);
		}
	}
}
