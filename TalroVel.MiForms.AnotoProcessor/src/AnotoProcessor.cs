using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Net;

using Microsoft.Win32;

using TalroVel.MiForms.POD;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Anoto Ink File Processor
	/// </summary>
	[Serializable()] 
	public class AnotoProcessor : MarshalByRefObject
	{
		private Logger _Logger = new Logger("");
		private Hashtable _PODPrefills = new Hashtable();

		// temporary files holding previous POD sessions, keyed by session id
		private Hashtable _PODSessions = new Hashtable();
        
        public string LogFile
        {
            get
            {
                return _Logger._strLogFileName;
            }
            set
            {
                _Logger = new Logger(value);
            }
        }

		#region MISC

		// POD as datasource
		private bool _UsePOD;
		public bool UsePOD
		{
			get
			{
				return _UsePOD;
			}
			set
			{
				_UsePOD = value;
			}
		}

		// the configured POD to use if POD is enabled
		private PODWebserviceInterfaceEx _POD;
		public PODWebserviceInterfaceEx POD
		{
			get
			{
				return _POD;
			}
			set
			{
				_POD = value;
			}
		}

		// 'output' folder, path will be created if it doesn't exists
		private string _strPath = "";
		public string Path
		{
			get
			{
				return _strPath;
			}
			set
			{
				Configure(value);
			}
		}

		// path to the cache folder
		private string _strCachePath = "";

		// name of the compiled Anoto form map file
		private string _strMapFilename = "idmap.xml";

		// should we raise events when the cached form gets loaded
		private bool _bDisableEvents;
		public bool DisableEvents
		{
			get
			{
				return _bDisableEvents;
			}
			set
			{
				_bDisableEvents = value;
			}
		}

		// is the object configured
		private bool _bConfigured;

		// the component to use for processing
		private MiFormsComponent _Component;
		public MiFormsComponent Component
		{
			get
			{
				return _Component;
			}
			set
			{
				_Component = value;
			}
		}

		// include images in the generated session XML
		private bool _ImagesInSessions = true;
		public bool ImagesInSessions
		{
			get
			{
				return _ImagesInSessions;
			}
			set
			{
				_ImagesInSessions = value;
			}
		}

		// generate mergeable session XML
		private bool _MergeableSessions;
		public bool MergeableSessions
		{
			get
			{
				return _MergeableSessions;
			}
			set
			{
				_MergeableSessions = value;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public AnotoProcessor()
		{
		}

		/// <summary>
		/// Cleans up internal members for shutdown
		/// </summary>
		internal void Close()
		{
			_xMapping.Clear();
			_xMapping = null;

			_xNotebookModeMapping.Clear();
			_xNotebookModeMapping = null;

			_Component = null;
		}
		#endregion

		#region CONFIGURATION

		/// <summary>
		/// Sets the form location and cache cleanup intervals.
		/// Also determines the path used for site-installed forms and form id maps.
		/// </summary>
		/// <param name="strStoragePath">path for driver information</param>
		/// <returns></returns>
		internal bool Configure(string strStoragePath)
		{
			// store the storage path in an internal variable
			string strPath = strStoragePath;
			if(!strPath.EndsWith("\\")) strPath += "\\";

			// create the directory if it doesn't already exist
			try
			{
				Directory.CreateDirectory(strPath);
			}
			catch(Exception x)
			{
				_Logger.LogException(x);
				return false;
			}

			// make sure the directory is writable
			try
			{
				string strTestFile = strPath + DateTime.Now.Ticks.ToString();
				TextWriter xTestWriter = File.CreateText(strTestFile);
				xTestWriter.Close();
				File.Delete(strTestFile);
			}
			catch(Exception x)
			{
				_Logger.LogException(x);
				return false;
			}

			// store off the path
			_strPath = strPath;
			if(File.Exists(_strPath+_strMapFilename))
			{
				// load the form map into memory
				if(!ReadMapFile()) return false;
			}
			else
			{
				// create an empty form map
				try
				{
					TextWriter xWriter = File.CreateText(_strPath+_strMapFilename);
					xWriter.Close();
				}
				catch(Exception x)
				{
					_Logger.LogException(x);
					return false;
				}
			}

			// set the cache path and create it if it doesn't exist
			_strCachePath = _strPath + "Cache\\";
			try
			{
				Directory.CreateDirectory(_strCachePath);
			}
			catch(Exception x)
			{
				_Logger.LogException(x);
				return false;
			}

			// done - sucessfully added the path
			_bConfigured = true;
			return true;
		}

		#endregion

		#region GENERIC MAPPING

		// hashtable to store the information
		private Hashtable _xMapping = new Hashtable();

		private Hashtable _xNotebookModeMapping = new Hashtable();

		// write the mapping to disk
		private bool WriteMapFile()
		{
			try
			{
				ArrayList xKeyList = new ArrayList();
				foreach(DictionaryEntry de in _xMapping)
				{
					xKeyList.Add(de.Key);
				}
				xKeyList.Sort();

				StringWriter sw = new StringWriter();
				XmlTextWriter writer = new XmlTextWriter(sw);
				writer.Formatting = Formatting.Indented;

				// Build the xml document in memory
				writer.WriteStartElement("Anoto_Mapping");

				foreach(string k in xKeyList)
				{
					AnotoMapEntry xEntry = (AnotoMapEntry)_xMapping[k];
					
					writer.WriteStartElement("Map_Entry");
					writer.WriteStartElement("Anoto_Pattern");
					writer.WriteString(xEntry._strAnotoPattern);
					writer.WriteEndElement();
					writer.WriteStartElement("Pattern_Type");
					if(xEntry._PatternType == AnotoMapEntry.AnotoPatternType.NormalPattern)
					{
						writer.WriteString("Normal");
						writer.WriteEndElement();
						writer.WriteStartElement("Form_ID");
						writer.WriteString(xEntry._strFormID);
						writer.WriteEndElement();
						writer.WriteStartElement("Form_Version");
						writer.WriteString(xEntry._strFormVersion);
						writer.WriteEndElement();
						writer.WriteStartElement("Page");
						writer.WriteString(xEntry._nPage.ToString());
						writer.WriteEndElement();
						writer.WriteStartElement("Instance");
						writer.WriteString(xEntry._nInstance.ToString());
						writer.WriteEndElement();
						writer.WriteStartElement("Notebook_Mode");
						writer.WriteString(xEntry._bNotebook.ToString());
						writer.WriteEndElement();
						writer.WriteStartElement("Local_Non_PODPattern");
						writer.WriteString(xEntry._bLocalNonPODPattern.ToString());
						writer.WriteEndElement();
					}
					else if(xEntry._PatternType == AnotoMapEntry.AnotoPatternType.CacheClear)
					{
						writer.WriteString("Cache Clear");
						writer.WriteEndElement();
						writer.WriteStartElement("Form_ID");
						writer.WriteString(xEntry._strFormID);
						writer.WriteEndElement();
						writer.WriteStartElement("Form_Version");
						writer.WriteString(xEntry._strFormVersion);
						writer.WriteEndElement();
					}
					writer.WriteStartElement("Cache");
					writer.WriteString(xEntry._strCacheName);
					writer.WriteEndElement();
					writer.WriteEndElement();
				}
				writer.WriteEndElement();

				// Write the document to the file
				TextWriter xFileWriter = File.CreateText(_strPath+_strMapFilename);
				xFileWriter.Write(sw.ToString());

				writer.Close();
				sw.Close();
				xFileWriter.Close();
			}
			catch(Exception x)
			{
				_Logger.LogException(x);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Load the compiled map from disk
		/// </summary>
		/// <returns></returns>
		private bool ReadMapFile()
		{
			try
			{
				FileInfo xFileInfo = new FileInfo(_strPath+_strMapFilename);
				if(xFileInfo.Length == 0) return true;
                FileStream fileStream = null;
                fileStream = new FileStream(_strPath + _strMapFilename, FileMode.Open, FileAccess.Read, FileShare.Read, 1000 * 1024);
				XmlTextReader reader = new XmlTextReader(fileStream);
				reader.XmlResolver = null;
				AnotoMapEntry xTempMapEntry = null;
				while(reader.Read())
				{
					if(reader.NodeType == XmlNodeType.Element)
					{
						if(string.Compare(reader.Name,"Map_Entry",StringComparison.OrdinalIgnoreCase) == 0)
						{
							if(xTempMapEntry != null) _xMapping.Add(xTempMapEntry._strAnotoPattern,xTempMapEntry);
							xTempMapEntry = new AnotoMapEntry();
						}
						else if(string.Compare(reader.Name,"Anoto_Pattern",StringComparison.OrdinalIgnoreCase) == 0)
						{
							reader.Read();
							if(reader.NodeType == XmlNodeType.Text) xTempMapEntry._strAnotoPattern = reader.Value;
						}
						else if(string.Compare(reader.Name,"Pattern_Type",StringComparison.OrdinalIgnoreCase) == 0)
						{
							reader.Read();
							if(reader.NodeType == XmlNodeType.Text) 
							{
								if(string.Compare(reader.Value,"Normal",StringComparison.OrdinalIgnoreCase) == 0) xTempMapEntry._PatternType = AnotoMapEntry.AnotoPatternType.NormalPattern;
								else if(string.Compare(reader.Value,"Cache Clear",StringComparison.OrdinalIgnoreCase) == 0) xTempMapEntry._PatternType = AnotoMapEntry.AnotoPatternType.CacheClear;
							}
						}
						else if(string.Compare(reader.Name,"Form_ID",StringComparison.OrdinalIgnoreCase) == 0)
						{
							reader.Read();
							if(reader.NodeType == XmlNodeType.Text) xTempMapEntry._strFormID = reader.Value;
						}
						else if(string.Compare(reader.Name,"Form_Version",StringComparison.OrdinalIgnoreCase) == 0)
						{
							reader.Read();
							if(reader.NodeType == XmlNodeType.Text) xTempMapEntry._strFormVersion = reader.Value;
						}
						else if(string.Compare(reader.Name,"Page",StringComparison.OrdinalIgnoreCase) == 0)
						{
							reader.Read();
							if(reader.NodeType == XmlNodeType.Text) xTempMapEntry._nPage = Convert.ToInt32(reader.Value);
						}
						else if(string.Compare(reader.Name,"Instance",StringComparison.OrdinalIgnoreCase) == 0)
						{
							reader.Read();
							if(reader.NodeType == XmlNodeType.Text) xTempMapEntry._nInstance = Convert.ToInt64(reader.Value);
						}
						else if(string.Compare(reader.Name,"Notebook_Mode",StringComparison.OrdinalIgnoreCase) == 0)
						{
							reader.Read();
							if(reader.NodeType == XmlNodeType.Text)
							{
								if(string.Compare(reader.Value,"True",StringComparison.OrdinalIgnoreCase) == 0) xTempMapEntry._bNotebook = true;
								else xTempMapEntry._bNotebook = false;

								if(_xNotebookModeMapping.ContainsKey(xTempMapEntry._strFormID))
								{
									_xNotebookModeMapping[xTempMapEntry._strFormID] = xTempMapEntry._bNotebook;
								}
								else
								{
									_xNotebookModeMapping.Add(xTempMapEntry._strFormID,xTempMapEntry._bNotebook);
								}
							}
						}
						else if(string.Compare(reader.Name,"Cache",StringComparison.OrdinalIgnoreCase) == 0)
						{
							reader.Read();
							if(reader.NodeType == XmlNodeType.Text) xTempMapEntry._strCacheName = reader.Value;
						}
						else if(string.Compare(reader.Name,"Local_Non_PODPattern",StringComparison.OrdinalIgnoreCase) == 0)
						{
							reader.Read();
							if(reader.NodeType == XmlNodeType.Text) 
							{
								if(string.Compare(reader.Value,"True",StringComparison.OrdinalIgnoreCase) == 0) 
									xTempMapEntry._bLocalNonPODPattern = true;
								else 
									xTempMapEntry._bLocalNonPODPattern = false;
							}
						}
					}
				}
				reader.Close();
				if(xTempMapEntry != null) _xMapping.Add(xTempMapEntry._strAnotoPattern,xTempMapEntry);
			}
			catch(Exception x)
			{
				_Logger.LogException(x);
				return false;
			}
			return true;
		}
		#endregion

		#region CACHE

		#region GENERIC CACHE

		/// <summary>
		/// Returns an array of strings of the caches available
		/// </summary>
		/// <returns></returns>
		public string[] ListCaches()
		{
			return Directory.GetDirectories(_strCachePath,"*");
		}

		/// <summary>
		/// Returns the full path to the cache folder
		/// </summary>
		/// <returns></returns>
		public string GetCacheDirectory()
		{
			return _strCachePath;
		}

		/// <summary>
		/// Flushes a cache by the cache name
		/// </summary>
		/// <param name="strCacheName"></param>
		/// <returns></returns>
		public bool FlushCacheByName(string strCacheName)
		{
			string strCacheDirectory = _strCachePath + strCacheName + "\\";
			if(!Directory.Exists(strCacheDirectory)) return false;
			foreach(string strDirectory in Directory.GetDirectories(strCacheDirectory))
			{
				try
				{
					Directory.Delete(strDirectory,true);
				}
				catch(Exception x)
				{
					_Logger.LogException(x);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Flushes a cache folder by the first pattern that is found to match the cache name
		/// </summary>
		/// <param name="strPattern"></param>
		/// <returns></returns>
		public bool FlushCacheByPattern(string strPattern)
		{
			if(!_xMapping.ContainsKey(strPattern)) return false;
			AnotoMapEntry xEntry = (AnotoMapEntry)_xMapping[strPattern];
			if(xEntry._strCacheName == "") return false;
			string strCacheDirectory = _strCachePath+xEntry._strCacheName+"\\"+xEntry._strFormID+"_"+xEntry._strFormVersion+"\\"+xEntry._nInstance+"\\";
			if(!Directory.Exists(strCacheDirectory)) return false;
			string[] xFiles = Directory.GetFiles(strCacheDirectory,"*.xml");
			foreach(string strFile in xFiles)
			{
				try
				{
					File.Delete(strFile);
				}
				catch(Exception x)
				{
					_Logger.LogException(x);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Retrieves the session id of the cached session given a pattern
		/// </summary>
		/// <param name="strPattern"></param>
		/// <returns></returns>
		public string GetCachedSessionIDByPattern(string strPattern)
		{
			if(!_xMapping.ContainsKey(strPattern)) return "";
			AnotoMapEntry xEntry = (AnotoMapEntry)_xMapping[strPattern];
			if(xEntry._strCacheName == "") return "";
			string strCacheDirectory = _strCachePath+xEntry._strCacheName+"\\"+xEntry._strFormID+"_"+xEntry._strFormVersion+"\\"+xEntry._nInstance+"\\";
			if(!Directory.Exists(strCacheDirectory)) return "";
			string[] xFiles = Directory.GetFiles(strCacheDirectory,"*.xml");
			if(xFiles.Length > 0)
			{
				string strSessionID = xFiles[0].Substring(0,xFiles[0].IndexOf(".xml"));
				// GetFiles joins with the platform's separator (Mono: '/')
				strSessionID = System.IO.Path.GetFileName(strSessionID);
				return strSessionID;
			}
			return "";
		}

		#endregion

		#region ANOTO CACHE

		private bool CreateCache(string strCacheName)
		{
			try
			{
				Directory.CreateDirectory(_strCachePath+strCacheName);
			}
			catch(Exception x)
			{
				_Logger.LogException(x);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads a cached form based on pattern map information
		/// </summary>
		/// <param name="xEntry"></param>
		/// <returns></returns>
		private LoadedForm ReadCache(AnotoMapEntry xEntry)
		{
			string strCacheDirectory = _strCachePath+xEntry._strCacheName+"\\"+xEntry._strFormID+"_"+xEntry._strFormVersion+"\\"+xEntry._nInstance+"\\";
			if(!Directory.Exists(strCacheDirectory)) return null;
			string[] xFiles = Directory.GetFiles(strCacheDirectory,"*.xml");
			if(xFiles.Length > 0)
			{
				return _Component.LoadFormFromFile(xFiles[0],_bDisableEvents);
			}
			return null;
		}

		/// <summary>
		/// Deletes cached form based on pattern map information
		/// </summary>
		/// <param name="xForm"></param>
		/// <param name="strAnotoPattern"></param>
		/// <returns></returns>
		internal bool DeleteCache(LoadedForm xForm, string strAnotoPattern)
		{
			if(!_xMapping.Contains(strAnotoPattern)) return false;
			AnotoMapEntry xEntry = (AnotoMapEntry)_xMapping[strAnotoPattern];
			return DeleteCache(xForm,xEntry);
		}

		/// <summary>
		/// Deletes cached form based on pattern map information
		/// </summary>
		/// <param name="xForm"></param>
		/// <param name="xEntry"></param>
		/// <returns></returns>
		private bool DeleteCache(LoadedForm xForm, AnotoMapEntry xEntry)
		{
			string strCacheDirectory = _strCachePath+xEntry._strCacheName+"\\"+xEntry._strFormID+"_"+xEntry._strFormVersion+"\\"+xEntry._nInstance+"\\";
			if(!Directory.Exists(strCacheDirectory)) Directory.CreateDirectory(strCacheDirectory);
			try
			{
				SessionData xData = (SessionData)xForm.Form.SessionData[0];
				if(File.Exists(strCacheDirectory+xData.SessionID+".xml")) File.Delete(strCacheDirectory+xData.SessionID+".xml");
			}
			catch(Exception x)
			{
				_Logger.LogException(x);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Writes form to a cache directory based on pattern map information
		/// </summary>
		/// <param name="xForm"></param>
		/// <param name="strAnotoPattern"></param>
		/// <returns></returns>
		public bool WriteCache(LoadedForm xForm, string strAnotoPattern)
		{
			if(!_xMapping.Contains(strAnotoPattern)) return false;
			AnotoMapEntry xEntry = (AnotoMapEntry)_xMapping[strAnotoPattern];
			return WriteCache(xForm,xEntry);
		}

		/// <summary>
		/// Writes form to a cache directory based on pattern map information
		/// </summary>
		/// <param name="xForm"></param>
		/// <param name="xEntry"></param>
		/// <returns></returns>
		private bool WriteCache(LoadedForm xForm, AnotoMapEntry xEntry)
		{
			string strCacheDirectory = _strCachePath+xEntry._strCacheName+"\\"+xEntry._strFormID+"_"+xEntry._strFormVersion+"\\"+xEntry._nInstance+"\\";
			if(!Directory.Exists(strCacheDirectory)) Directory.CreateDirectory(strCacheDirectory);
			try
			{
				string strXML = "";
				xForm.Form.BuildXMLString(ref strXML);
				SessionData xData = (SessionData)xForm.Form.SessionData[0];
				TextWriter strWriter = File.CreateText(strCacheDirectory+xData.SessionID+".xml");
				strWriter.WriteLine(strXML);		
				strWriter.Close();
			}
			catch(Exception x)
			{
				_Logger.LogException(x);
				return false;
			}
			
			return true;
		}
		#endregion

		#endregion 

		#region FORM INSTALLATION
		
		/// <summary>
		/// Parses a pattern range
		/// </summary>
		/// <param name="strPatterns"></param>
		/// <returns></returns>
		private ArrayList PatternsFromRange(string strPatterns)
		{
			ArrayList xReturn = new ArrayList();

			// parse the pattern range into individual pattern
			foreach(string strPattern in strPatterns.Split(','))
			{
				// determine if we have a range by seeing if '-' exists
				int nDash = strPattern.IndexOf("-");
				if(-1 != nDash)
				{
					// determine if we have a specifier
					int nSlash = strPattern.IndexOf("/");
					string strPrefix = "";
					string strFirst = "";
					string strLast = "";
					string strIncrement = "";

					// break apart the pattern
					if(-1 != nSlash)
					{
						int nIndex = strPattern.IndexOf(".");
						nIndex = strPattern.IndexOf(".",nIndex+1);
						nIndex = strPattern.IndexOf(".",nIndex+1);
						strPrefix = strPattern.Substring(0,nIndex);

						strFirst = strPattern.Substring(nIndex+1,nDash-nIndex-1);
						strLast = strPattern.Substring(nDash+1,nSlash-nDash-1);
						strIncrement = strPattern.Substring(nSlash+1,strPattern.Length-nSlash-1);

						for(int nPattern = Convert.ToInt32(strFirst); nPattern <= Convert.ToInt32(strLast); nPattern += Convert.ToInt32(strIncrement))
						{
							string strFinal = "";
							strFinal = strPrefix+"."+nPattern.ToString();
							xReturn.Add(strFinal);
						}
					}
					else
					{
						int nIndex = strPattern.IndexOf(".");
						nIndex = strPattern.IndexOf(".",nIndex+1);
						nIndex = strPattern.IndexOf(".",nIndex+1);
						strPrefix = strPattern.Substring(0,nIndex);

						strFirst = strPattern.Substring(nIndex+1,nDash-nIndex-1);
						strLast = strPattern.Substring(nDash+1,strPattern.Length-nDash-1);

						for(int nPattern = Convert.ToInt32(strFirst); nPattern <= Convert.ToInt32(strLast); nPattern++)
						{
							string strFinal = "";
							strFinal = strPrefix+"."+nPattern.ToString();
							xReturn.Add(strFinal);
						}
					}
				}
				else
				{
					// add just the pattern
					xReturn.Add(strPattern);
				}
			}
			return xReturn;
		}

		/// <summary>
		/// Determines whether a file path resolves to a location inside the given folder
		/// </summary>
		/// <param name="strFolder"></param>
		/// <param name="strFile"></param>
		/// <returns></returns>
		private static bool IsPathInFolder(string strFolder, string strFile)
		{
			try
			{
				string strBase = System.IO.Path.GetFullPath(strFolder);
				// GetFullPath ends a folder with the platform's separator (Mono: '/')
				if(!strBase.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) strBase += System.IO.Path.DirectorySeparatorChar;
				string strFull = System.IO.Path.GetFullPath(strFile);
				return strFull.StartsWith(strBase, StringComparison.OrdinalIgnoreCase);
			}
			catch(Exception)
			{
				return false;
			}
		}
        /// <summary>
        /// Load the form at the specified location and determine if it has an 
        /// Anoto XML header.  If it does, fill in the Anoto pattern map.
        /// </summary>
        /// <param name="strTemplateLocation">mft template path or url</param>
        /// <returns></returns>
        public bool InstallForm(string strTemplateLocation)
        {
            if (!_bConfigured) return false;
            string strTempFilename = "";
            if (strTemplateLocation.StartsWith("http"))
            {
                try
                {
                    strTempFilename = _strPath + DateTime.Now.Ticks + ".mft";
                    using (WebClient xWebClient = new WebClient())
                    {
                        // Obtaining stream from webclient
                        using (Stream inputStream = xWebClient.OpenRead(strTemplateLocation))
                        {

                            // create a buffer of bytes
                            byte[] bytes = new byte[32768];
                            int bytesRead = 0;
                            using (FileStream fs = new FileStream(strTempFilename, FileMode.Create, FileAccess.Write))
                            {
                                while ((bytesRead = inputStream.Read(bytes,
                                                                        0,
                                                                        bytes.Length)) != 0)
                                {
                                    fs.Write(bytes, 0, bytesRead);
                                }
                                fs.Close();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                strTempFilename = strTemplateLocation;
            }

            Form xForm = new Form();

            TextReader xReader = File.OpenText(strTempFilename);
            if (!xForm.Load(xReader))
            {
                xReader.Close();
                return false;
            }
            xReader.Close();

            bool bReturn = InstallForm(xForm);
            xForm.Cleanup();
            return bReturn;
        }

		/// <summary>
		/// Installs a Form object
		/// </summary>
		/// <param name="xForm"></param>
		/// <returns></returns>
		public bool InstallForm(Form xForm)
		{
			AnotoInfo xAnotoInfo = xForm.AnotoInfo;
			if(xAnotoInfo != null)
			{
				// add the cache-clear maping
				if(xAnotoInfo.CacheInk && xAnotoInfo.CacheFlushPattern != "")
				{
					AnotoMapEntry xEntry = new AnotoMapEntry();
					xEntry._PatternType = AnotoMapEntry.AnotoPatternType.CacheClear;
					xEntry._strAnotoPattern = xAnotoInfo.CacheFlushPattern;
					xEntry._strCacheName = xAnotoInfo.CacheName;
					xEntry._strFormID = xForm.FormID;
					xEntry._strFormVersion = xForm.Revision.ToString()+".0";
					if(_xMapping.ContainsKey(xEntry._strAnotoPattern)) _xMapping[xEntry._strAnotoPattern] = xEntry;
					else _xMapping.Add(xEntry._strAnotoPattern,xEntry);
				}

				// create a new hash
				Hashtable xFormInstanceCountHash = new Hashtable();
				foreach(AnotoPatternMap xPatternMap in xAnotoInfo.AnotoPatternMaps)
				{
                    ArrayList patternRange = PatternsFromRange(xPatternMap.PatternRange);
                    foreach (string strAnotoPattern in patternRange)
					{
						AnotoMapEntry xEntry = new AnotoMapEntry();
						xEntry._strAnotoPattern = strAnotoPattern;
						xEntry._strFormID = xForm.FormID;
						xEntry._strFormVersion = xForm.Revision.ToString()+".0";
						xEntry._nPage = xPatternMap.PageNum;
						xEntry._strCacheName = xAnotoInfo.CacheName;
						if(xAnotoInfo.NotebookMode) xEntry._bNotebook = true;

                        string strPage = "";
                        strPage = xPatternMap.PageNum + "--" + xForm.FormID;
						if(xFormInstanceCountHash.ContainsKey(strPage))
						{
							long nInstance = (long)xFormInstanceCountHash[strPage];
							nInstance++;
                            xFormInstanceCountHash[strPage] = nInstance;
                        }
						else
						{
                            xFormInstanceCountHash.Add(strPage,(long)1);
                        }
                        xEntry._nInstance = (long)xFormInstanceCountHash[strPage];

						// create a cache directory just in case we need it
						if(xEntry._strCacheName != "")
						{
							if(!CreateCache(xEntry._strCacheName)) return false;
						}

						// add it to the hash
						if(_xMapping.ContainsKey(strAnotoPattern)) _xMapping[strAnotoPattern] = xEntry;
						else _xMapping.Add(strAnotoPattern,xEntry);
					}
				}                
			}

			// figure out where the anoto pad dir is
			string strAnoto37PadPath = "";
			string strAnoto30PadPath = "";
			string strAnoto20PadPath = "";
			string strAnoto41PadPath = "";
			RegistryKey xRegistryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Anoto\\StorageHandler",false);
			if(xRegistryKey != null) 
			{
				// 3.7 path
				strAnoto37PadPath = (string)xRegistryKey.GetValue("PadPath");
				if(strAnoto37PadPath == null) strAnoto37PadPath = "";
				else if(!strAnoto37PadPath.EndsWith("\\")) strAnoto37PadPath += "\\";

				xRegistryKey.Close();
			}
			xRegistryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Anoto\\3.0");
			if(xRegistryKey != null)
			{
				// 3.0 path
				strAnoto30PadPath = (string)xRegistryKey.GetValue("CommonPadFolder");
				if(strAnoto30PadPath == null) strAnoto30PadPath = "";
				else if(!strAnoto30PadPath.EndsWith("\\")) strAnoto30PadPath += "\\";

				xRegistryKey.Close();
			}
			xRegistryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Anoto\\4.1");
			if(xRegistryKey != null)
			{
				// 4.1 path
				strAnoto41PadPath = (string)xRegistryKey.GetValue("CommonPadFolder");
				if(strAnoto41PadPath == null) strAnoto41PadPath = "";
				else if(!strAnoto41PadPath.EndsWith("\\")) strAnoto41PadPath += "\\";

				xRegistryKey.Close();
			}
			xRegistryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Anoto\\2.0");
			if(xRegistryKey != null)
			{
				// 2.0 path
				strAnoto20PadPath = (string)xRegistryKey.GetValue("CommonPadFolder");
				if(strAnoto20PadPath == null) strAnoto20PadPath = "";
				else if(!strAnoto20PadPath.EndsWith("\\")) strAnoto20PadPath += "\\";

				xRegistryKey.Close();
			}

			// install the pads into the pad directory if there are any
			if(xAnotoInfo != null && xAnotoInfo.AnotoPadFiles != null)
			{
				foreach(AnotoPadFile xPadFile in xAnotoInfo.AnotoPadFiles)
				{
					for(int i = 0; i < 4; i++)
					{
						string strPADPath = "";
						string strIDXPath = "";
						string strPadFolder = "";
						if(i == 0)
						{
							if(strAnoto37PadPath == "") continue;
							strPadFolder = strAnoto37PadPath;
							strPADPath = strAnoto37PadPath+"Mi-Forms-"+xPadFile.PatternRange+".pad";
							strIDXPath = strAnoto37PadPath+"Mi-Forms-"+xPadFile.PatternRange+".idx";
						}
						if(i == 1)
						{
							if(strAnoto30PadPath == "") continue;
							strPadFolder = strAnoto30PadPath;
							strPADPath = strAnoto30PadPath+"Mi-Forms-"+xPadFile.PatternRange+".pad";
							strIDXPath = strAnoto30PadPath+"Mi-Forms-"+xPadFile.PatternRange+".idx";
						}
						if(i == 2)
						{
							if(strAnoto20PadPath == "") continue;
							strPadFolder = strAnoto20PadPath;
							strPADPath = strAnoto20PadPath+"Mi-Forms-"+xPadFile.PatternRange+".pad";
							strIDXPath = strAnoto20PadPath+"Mi-Forms-"+xPadFile.PatternRange+".idx";
						}
						if(i == 3)
						{
							if(strAnoto41PadPath == "") continue;
							strPadFolder = strAnoto41PadPath;
							strPADPath = strAnoto41PadPath+"Mi-Forms-"+xPadFile.PatternRange+".pad";
							strIDXPath = strAnoto41PadPath+"Mi-Forms-"+xPadFile.PatternRange+".idx";
						}

						// the pad files must stay inside the pad folder
						if(!IsPathInFolder(strPadFolder,strPADPath) || !IsPathInFolder(strPadFolder,strIDXPath)) return false;

						// get the pad information
						byte[] xBytes = Convert.FromBase64String(xPadFile.Contents);
						try
						{
							// write the .pad file
							FileStream xPadStream = new FileStream(strPADPath,System.IO.FileMode.Create);
							BinaryWriter xBinaryWriter = new BinaryWriter(xPadStream,System.Text.Encoding.ASCII);
							xBinaryWriter.Write(xBytes);
							xBinaryWriter.Close();
							xPadStream.Close();
						}
						catch(Exception e)
						{
							Console.WriteLine(e.Message);
							return false;
						}

						// get the list of patterns
						string strPatterns = "";
						foreach(string strRange in PatternsFromRange(xPadFile.PatternRange))
						{
							strPatterns += strRange+"\n";
						}

						// write the .idx file
						try
						{
							TextWriter xIndexFile = File.CreateText(strIDXPath);
							xIndexFile.Write(strPatterns);
							xIndexFile.Close();
						}
						catch(Exception e)
						{
							Console.WriteLine(e.Message);
							return false;
						}
					}
				}
			}

			// write the finished map
			if(!WriteMapFile()) return false;

			// re-read the map
			_xMapping.Clear();
			_xNotebookModeMapping.Clear();
			return ReadMapFile();
		}

		/// <summary>
		/// Removes a form from the installation
		/// </summary>
		/// <param name="strFormID"></param>
		/// <returns></returns>
		public bool UninstallForm(string strFormID)
		{
			ArrayList xKeyList = new ArrayList();
			foreach (DictionaryEntry de in _xMapping)
			{
				AnotoMapEntry xEntry = (AnotoMapEntry)de.Value;
				if(xEntry._strFormID == strFormID) xKeyList.Add(de.Key);
			}
			if(xKeyList.Count == 0) return false;
			foreach(string strKey in xKeyList) _xMapping.Remove(strKey);
			return WriteMapFile();
		}

		/// <summary>
		/// Returns an array of installed Forms
		/// </summary>
		/// <returns></returns>
		public ArrayList ListInstalledForms()
		{
			if(!_bConfigured) return null;
			ArrayList strValues = new ArrayList();
			foreach(DictionaryEntry de in _xMapping)
			{
				AnotoMapEntry xEntry = (AnotoMapEntry)_xMapping[de.Key];
				if(!strValues.Contains(xEntry._strFormID)) strValues.Add(xEntry._strFormID);
			}
			return strValues;
		}

		/// <summary>
		/// Returns an array of patterns for the Form with strFormID as its FormID
		/// </summary>
		/// <param name="strFormID"></param>
		/// <returns></returns>
		public ArrayList ListPatternsForForm(string strFormID)
		{
			if(!_bConfigured) return null;
			ArrayList strValues = new ArrayList();
			foreach(DictionaryEntry de in _xMapping)
			{
				AnotoMapEntry xEntry = (AnotoMapEntry)_xMapping[de.Key];
				if(xEntry._strFormID == strFormID) strValues.Add(xEntry._strAnotoPattern);
			}
			return strValues;
		}
        
        public ArrayList ListPatternsForFormInstance(string strFormID, string strFile)
        {
            AnotoMapEntry xEntry = null;
            TextReader xReader = null;
            string strLine = "";
            string strPattern = "";
            string[] xLineFields;
            string instance = "";
            xReader = File.OpenText(strFile);
            while ((strLine = xReader.ReadLine()) != null)
            {
                xLineFields = strLine.Split(' ');
                // find the pattern
                if (string.Compare(xLineFields[0], "PATTERN", true) == 0)
                {
                    strPattern = xLineFields[1];
                    break;
                }
            }
            xReader.Close();
            xEntry = (AnotoMapEntry)_xMapping[strPattern];
            instance = xEntry._nInstance.ToString();                

            if (!_bConfigured) return null;
            ArrayList patternList = new ArrayList();
            foreach (DictionaryEntry de in _xMapping)
            {
                AnotoMapEntry anotoMapEntry = (AnotoMapEntry)_xMapping[de.Key];
                if (anotoMapEntry._strFormID == strFormID && anotoMapEntry._nInstance.ToString() == instance) patternList.Add(anotoMapEntry._strAnotoPattern);
            }
            return patternList;
        }

		/// <summary>
		/// Returns an array of all the Form IDs in the INK file, in the order
		/// that they appeared in the ink file
		/// </summary>
		/// <param name="strInkFile"></param>
		/// <returns></returns>
		public ArrayList LookupFormIDs(string strInkFile)
		{
			if(!File.Exists(strInkFile)) return null;
			try
			{
				TextReader xReader = File.OpenText(strInkFile);
				ArrayList xArrayList = LookupFormIDsFromReader(xReader);
				xReader.Close();
				return xArrayList;
			}
			catch(Exception e)
			{
				Console.WriteLine(e.Message);
			}
			return null;
		}

		/// <summary>
		/// Returns an array of all the Form IDs in the INK file, in the order
		/// that they appeared in the ink file
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		private ArrayList LookupFormIDsFromString(string str)
		{
			try
			{
				TextReader xReader = new StringReader(str);
				ArrayList xArrayList = LookupFormIDsFromReader(xReader);
				xReader.Close();
				return xArrayList;
			}
			catch(Exception e)
			{
				Console.WriteLine(e.Message);
			}
			return null;
		}

		/// <summary>
		/// Returns an array of all the Form IDs in the INK file, in the order
		/// that they appeared in the ink file
		/// </summary>
		/// <param name="xReader"></param>
		/// <returns></returns>
		private ArrayList LookupFormIDsFromReader(TextReader xReader)
		{
			if(!_bConfigured) return null;

			// list of forms to return
			ArrayList strValues = new ArrayList();

			// read the file looking for PATTERN subtype
			string strLine = xReader.ReadLine();
			while(strLine != null)
			{
				string[] xLineFields = strLine.Split(' ');
				if(xLineFields.Length > 0)
				{
					// find the pattern
					if(string.Compare(xLineFields[0],"PATTERN",true) == 0)
					{
						if(xLineFields.Length >= 2)
						{
							// prefill the form list with the FormID
							string strPattern = xLineFields[1];
							if(!strValues.Contains(strPattern))
							{
								AnotoMapEntry xEntry = (AnotoMapEntry)_xMapping[strPattern];
								if(xEntry != null)
								{
									if(xEntry._PatternType != AnotoMapEntry.AnotoPatternType.CacheClear) // don't add the cacheclear because this is sometimes used on multi page forms
									{
										if(!strValues.Contains(xEntry._strFormID)) 										
											strValues.Add(xEntry._strFormID);
									}
								}
								else
								{
									if(_UsePOD && _POD != null)
									{
										try
										{
                                            PODServerResponse xResponse = this.POD.PODEnabled();
											if(!xResponse.Success || !xResponse.BoolData) return null;
											xResponse = _POD.GetPrefillDataForPattern(strPattern);
											if(!xResponse.Success) return null;
											PrefillData xData = xResponse.PrefillData;

											// add the session XML
											if(xData.PreviousSessionID != -1 && !_PODSessions.ContainsKey(xData.PreviousSessionID))
											{
												try
												{
													PODServerResponse xServerResponse = _POD.GetSession(xData.PreviousSessionID.ToString());
													if(xServerResponse.Success)
													{
                                                        string strXML = xServerResponse.StringData;
														string strTempFile = System.IO.Path.GetTempFileName();
														TextWriter xWriter = File.CreateText(strTempFile);
														xWriter.Write(strXML);
														xWriter.Close();
														_PODSessions.Add(xData.PreviousSessionID,strTempFile);
													}
												}
												catch(Exception) {}
											}

											// add the FormID to our list of forms to return
											if(!strValues.Contains(xData.FormID)) strValues.Add(xData.FormID);

											// add prefill entries to POD prefill table
											int nPage = 1;
											long nInstanceID = DateTime.Now.Ticks;
											foreach(PagePatternPair xPair in xData.Patterns)
											{
												AnotoMapEntry xNewEntry = new AnotoMapEntry();
												xNewEntry._bNotebook = true;
												xNewEntry._nInstance = nInstanceID;
												xNewEntry._nPage = xPair.Page;
												xNewEntry._PatternType = AnotoMapEntry.AnotoPatternType.NormalPattern;
												xNewEntry._strAnotoPattern = xPair.Pattern;
												xNewEntry._strFormID = xData.FormID;
												xNewEntry._strFormVersion = xData.FormRevision.ToString()+".0";
												xNewEntry._previousPODSession = xData.PreviousSessionID;
												xNewEntry._bLocalNonPODPattern = false;
                                                
												if(!_xMapping.ContainsKey(xPair.Pattern)) _xMapping.Add(xPair.Pattern,xNewEntry);
												else _xMapping[xPair.Pattern] = xNewEntry;

												if(!_xNotebookModeMapping.ContainsKey(xData.FormID)) _xNotebookModeMapping.Add(xData.FormID,true);
												else _xNotebookModeMapping[xData.FormID] = true;

												if(!_PODPrefills.ContainsKey(xPair.Pattern)) _PODPrefills.Add(xPair.Pattern,xData);
												else _PODPrefills[xPair.Pattern] = xData;

												nPage++;
											}
										}
										catch(Exception) {return null;}
									}
									else return null;
								}
							}
						}
					}
						// find the form
					else if(string.Compare(xLineFields[0],"FORM",true) == 0)
					{
						if(xLineFields.Length >= 2)
						{
							// prefill the form list with the FormID
							if(!strValues.Contains(xLineFields[1])) strValues.Add(xLineFields[1]);

							// this overrides all the rest, where as the pattern/formid is 
							// a looked up association
							return strValues;
						}
					}
				}
				strLine = xReader.ReadLine();
			}
			return strValues;
		}

		/// <summary>
		/// Process an INK file into a list of session XML strings
		/// </summary>
		/// <param name="strInkFile"></param>
		/// <param name="xFormIDLocationHash"></param>
		/// <param name="xfdf">if a POD form, this is the POD XFDF.</param>
		/// <returns></returns>
		public SessionInfo ProcessInkFile(string strInkFile, Hashtable xFormIDLocationHash, string xfdf)
		{
			if(!File.Exists(strInkFile))
			{
                _strLastError = "File not found: " +strInkFile;
                return null;
			}
			if(!_bConfigured)
			{
				_strLastError = "Processor is not configured";
				return null;
			}
			// look up the form ids
			ArrayList xFormList = LookupFormIDs(strInkFile);
			TextReader xReader = File.OpenText(strInkFile);
			string strDriver = strInkFile.Substring(strInkFile.LastIndexOf("\\")+1);
			SessionInfo xSessionInfo = ProcessInkInternal(xReader,xFormIDLocationHash,xFormList,xfdf,strDriver);
			xReader.Close();
			return xSessionInfo; 		
		}

		/// <summary>
		/// Process an InkString into a list of session XML strings
		/// </summary>
		/// <param name="InkString"></param>
		/// <param name="xFormIDLocationHash"></param>
		/// <param name="xfdf">if a POD form, this is the POD XFDF.</param>
		/// <param name="anotoInkFile">Full InkFile path+name</param>
		/// <returns></returns>
		public ArrayList ProcessInkString(string InkString, Hashtable xFormIDLocationHash, string xfdf, string anotoInkFile)
		{
			if(!_bConfigured)return null;
			// look up the form ids
			ArrayList xFormList = LookupFormIDsFromString(InkString);
			TextReader xReader = new StringReader(InkString);
			SessionInfo xSessionInfo = ProcessInkInternal(xReader,xFormIDLocationHash,xFormList,xfdf,anotoInkFile);
			if(xSessionInfo == null) return null;
			return xSessionInfo.XMLList;
		}

        public string LastError
        {
            get
            {
                return _strLastError;
            }
        }
        private string _strLastError = "";

        public string LastLine
        {
            get
            {
                return _strLastLine;
            }
        }
        private string _strLastLine = "";

		/// <summary>
		/// Processes an ink file, using the provided form XML as a hash table in case
		/// the sessions aren't cached
		/// </summary>
		/// <param name="xReader"></param>
		/// <param name="xFormIDLocationHash"></param>
		/// <param name="xFormList"></param>
		/// <param name="xfdf">if a POD form, this is to set the prefill</param>
		/// <param name="anotoInkFile">Full InkFile path+name</param>
		/// <returns></returns>
        //be carefull when modifying the ProcessInkInternal function because it contains all of rhe logic for the POD
		private SessionInfo ProcessInkInternal(TextReader xReader, Hashtable xFormIDLocationHash, ArrayList xFormList,string xfdf,string anotoInkFile)
		{
            SessionInfo xSessionInfo = new SessionInfo();
			bool bTemporary = false;
            bool useNonPODPattern = false;
			if(xFormList == null)
			{
				_strLastError = "Form list is null";
				return null;
			}

			foreach(string strFormID in xFormList)
			{
				if(!xFormIDLocationHash.ContainsKey(strFormID))
				{
					_strLastError = "Form ID Location Hash does not contain: "+strFormID;
					return null;
				}
			}

			// one per FormID included in the array
			ArrayList strValues = new ArrayList();
			ArrayList xLoadedForms = new ArrayList();

			// temporarily put into notebook display mode
			bool bNoDisplayMode = false;
			MiFormsComponent xDriver = _Component;
			try
			{
				// enter notebook display mode
				if(!xDriver.NoDisplayMode)
				{
					xDriver.NoDisplayMode = true;
					bNoDisplayMode = true;
				}

				string strLine = "";
				int nFileSize = 0;
				string strCurrentPattern = "";
				long nInstance = 0;
				int nPage = 0;
				bool bSessionCompleted = false;
				bool bCurrentSessionCompleted = false;
				LoadedForm xForm = null;
				Hashtable xNotebookHash = new Hashtable();

				// loop through the entire file
				Stroke xCurrentStroke = null;
				int nCurrentPointCount = 0;
				string strCurrentPen = "";
				bool bCacheCleared = false;
				while((strLine = xReader.ReadLine()) != null)
				{
                    _strLastLine = strLine;
					nFileSize += strLine.Length;
					string[] xLineFields = strLine.Split(' ');

					// find the pattern
					if(string.Compare(xLineFields[0],"PATTERN",true) == 0)
					{
                        // Check if non pod pattern
                        AnotoMapEntry xUpdatedEntry = (AnotoMapEntry)_xMapping[xLineFields[1]];
                        if (this.UsePOD)
                        {
                            if (xUpdatedEntry._bLocalNonPODPattern)
                            {
                                useNonPODPattern = true;
                                bTemporary = false;
                            }
                            else
                            {
                                var prefillData = _POD.GetPrefillDataForPattern(xLineFields[1]);
                                if (!prefillData.PrefillData.AllowPODInkMerging)
                                {
                                    bTemporary = false;
                                }
                                else
                                {
                                    // the session is only temporary while another ink file
                                    // is queued first for this pattern
                                    bTemporary = !isPatternReadyToProcess(xLineFields[1], anotoInkFile);
                                }
                            }
                        }
                        else
                        {
                            bTemporary = false;
                            useNonPODPattern = true;
                        }

						// see if we are uninstalling a cache
                        AnotoMapEntry xCurrentEntry = (AnotoMapEntry)_xMapping[strCurrentPattern];
                       
                        if(xUpdatedEntry._PatternType == AnotoMapEntry.AnotoPatternType.CacheClear)
                        {
                            bCacheCleared = true;
                            FlushCacheByName(xUpdatedEntry._strCacheName);
                            if(xCurrentEntry != null && xForm != null)
                            {
                                if(xUpdatedEntry._strCacheName == xCurrentEntry._strCacheName)
                                {
                                    string strLoadFormHash = xForm.Form.FormID+"-"+nInstance;
                                    xNotebookHash.Remove(strLoadFormHash);
                                    FlushCacheByPattern(strCurrentPattern);
                                    string strPath = (string)xFormIDLocationHash[xForm.Form.FormID];
                                    xForm = null;
                                }
                            }
                        }
						// look up the form id and location
						// that's associated with the Anoto PATTERN
						else if(xUpdatedEntry._PatternType == AnotoMapEntry.AnotoPatternType.NormalPattern)
						{
                            // Whatever happens next: (unless caches are cleared)
                            bool bCacheWasCleared = bCacheCleared;                            
                            bCacheCleared = false;  //Reset so it does not apply to others.

							bool bLoadFormLocation = false;

							// see if we have this form already loaded (page changed)
							if(xForm != null)
							{
								AnotoMapEntry xLoadedEntry = (AnotoMapEntry)_xMapping[strCurrentPattern];
								// if the current Form ID is the same, go to a new page
								if(xLoadedEntry._strFormID == xUpdatedEntry._strFormID && xLoadedEntry._nInstance == xUpdatedEntry._nInstance)
								{
									nPage = xUpdatedEntry._nPage;
									xDriver.GotoPage(xForm,xUpdatedEntry._nPage);
									strCurrentPattern = xLineFields[1];
									nInstance = xUpdatedEntry._nInstance;
								}
								// else, save the current form off and lock it.
								else
								{
									// close the currently open but incomplete form
									string strLoadFormHash2 = xForm.Form.FormID+"-"+nInstance;
									// keep the incomplete form in the notebook hash
									if(!xNotebookHash.ContainsKey(strLoadFormHash2))
									{
										xNotebookHash.Add(strLoadFormHash2,xForm);
									}
									if(!bCacheWasCleared)
									{
										if(xLoadedEntry._strCacheName != "")WriteCache(xForm,xLoadedEntry);
									}
									nPage = xUpdatedEntry._nPage;
									nInstance = xUpdatedEntry._nInstance;
									bLoadFormLocation = true;
									xForm = null;
								}
							}
							else
							{
								bLoadFormLocation = true;
							}

							// need to load the form off disk since this is either the
							// first pattern we've encountered or the currently opened
							// form is closed
							if(bLoadFormLocation)
							{
								bCurrentSessionCompleted = false;
								bool bFromNotebook = false;
								string strPath = "";
								bool bNotebook = (bool)_xNotebookModeMapping[xUpdatedEntry._strFormID];
								if(bNotebook)
								{
									string strLoadFormHash = xUpdatedEntry._strFormID+"-"+xUpdatedEntry._nInstance;
									if(xNotebookHash.ContainsKey(strLoadFormHash))
									{
										bFromNotebook = true;
										xForm = (LoadedForm)xNotebookHash[strLoadFormHash];
										SessionData xData = (SessionData)xForm.Form.SessionData[xForm.Form.SessionData.Count-1];
										if(xData.DeviceState == null)
										{
											xData.DeviceState = new DeviceState();
										}
										xData.DeviceState.PadDeviceID = strCurrentPen;
										xDriver.ActiveForm = xForm;
										xDriver.GotoPage(xForm,xUpdatedEntry._nPage);
										nPage = xUpdatedEntry._nPage;
										nInstance = xUpdatedEntry._nInstance;
										strCurrentPattern = xLineFields[1];
									}
								}
								PODServerResponse xPODResponse = null;
								string strLockedMachine = "";
                                if (UsePOD)
                                {
                                    xPODResponse = _POD.IsSessionLeading(anotoInkFile);
                                    if (xPODResponse.StringData == null || xPODResponse.StringData == "")
                                        strLockedMachine = "-";
                                    else
                                        strLockedMachine = xPODResponse.StringData;
                                }

								// remember which machine holds the session
								xSessionInfo.LockedMachine = strLockedMachine;

								if(!bFromNotebook)
								{
                                    if (xUpdatedEntry._bLocalNonPODPattern)
                                    {
                                        strPath = (string)xFormIDLocationHash[xUpdatedEntry._strFormID];
                                    }
                                    else if(xUpdatedEntry._previousPODSession != -1)
                                    {
                                        //code for auto merging
                                        var xPrefillResponse = _POD.GetPrefillDataForPattern(xLineFields[1]);
                                        var prefillData = xPrefillResponse.PrefillData;

                                        if (!prefillData.AllowPODInkMerging)
                                        {
                                            strPath = (string)xFormIDLocationHash[xUpdatedEntry._strFormID];
                                        }

                                        else if (xPODResponse.BoolData)
                                        {
                                            strPath = (string)_PODSessions[xUpdatedEntry._previousPODSession];
                                        }
                                        else
                                        {
                                            strPath = (string)xFormIDLocationHash[xUpdatedEntry._strFormID];
                                        }
                                    }
                                    else
                                    {
                                        strPath = (string)xFormIDLocationHash[xUpdatedEntry._strFormID];
                                    }
									   
									xForm = null;
									if(xUpdatedEntry._strCacheName != "")
									{
										xForm = ReadCache(xUpdatedEntry);
									}
									if(xForm == null)
									{
										if(strPath.StartsWith("http"))
										{
											xForm = xDriver.LoadFormFromURL(strPath,_bDisableEvents);
										}
										else
										{
											xForm = xDriver.LoadFormFromFile(strPath,_bDisableEvents);
										}
									}
									if(xForm == null)
									{
										_strLastError = "Null form after load: "+strPath;
										if(bNoDisplayMode) xDriver.NoDisplayMode = false;
										ResetPODState();
										return null;
									}

									// We need to do this for POD functionality.. we should probably change this to the DevicePageChanged later
									if(!_bDisableEvents) xDriver.TriggerBeforeDigitalPenInkProcessed(xForm);

									SessionData xDataValue = (SessionData)xForm.Form.SessionData[xForm.Form.SessionData.Count-1];
									if(xDataValue.DeviceState == null)
									{
										xDataValue.DeviceState = new DeviceState();
									}
									xDataValue.DeviceState.PadDeviceID = strCurrentPen;
									xDriver.ActiveForm = xForm;

									// load any prefill data from POD
									if(UsePOD && _PODPrefills.ContainsKey(xUpdatedEntry._strAnotoPattern))
									{
										PrefillData xPrefill = (PrefillData)_PODPrefills[xUpdatedEntry._strAnotoPattern];
										foreach(PrefillFieldValuePair xPair in xPrefill.FieldValues)
										{
											FormControl xControl = xForm.Form.GetFormControlByName(xPair.Field);
											if(xControl != null)
                                                xControl.Value = xPair.Value;
                                        }
									}
                                    xDriver.GotoPage(xForm,xUpdatedEntry._nPage);
									xLoadedForms.Add(xForm);
									nPage = xUpdatedEntry._nPage;
									nInstance = xUpdatedEntry._nInstance;
									strCurrentPattern = xLineFields[1];
								}
							}

							if(xForm != null)
							{
                                FormPage xPage = (FormPage)xForm.Form.Pages[nPage-1];

								// set the pattern on the current page
								xPage.AnotoPattern = strCurrentPattern;
							}
						}
					}
					else if(string.Compare(xLineFields[0],"PEN",true) == 0)
					{
						if(!bCacheCleared)
						{
							// store the PEN id
							strCurrentPen = xLineFields[1];
						}
					}
					else if(string.Compare(xLineFields[0],"STROKE",true) == 0)
					{
						if(!bCacheCleared)
						{
							xCurrentStroke = new Stroke();
							DateTime xStrokeDateTime = DateTimeUtils.UnixTimestampToDateTime(xLineFields[2]);
							xCurrentStroke.Timestamp = xStrokeDateTime;
							nCurrentPointCount = Convert.ToInt32(xLineFields[1]);
						}
					}
					else if(string.Compare(xLineFields[0],"POINT",true) == 0)
					{
						if(!bCacheCleared)
						{
							Point xCurrentPoint = new Point();
						
							// Note: we use Culture.ConvertToDouble in case we
							// are running on a non-English system
							double xAnotoX = Culture.ConvertToDouble(xLineFields[1]);
							xAnotoX /= 10000;

							double xAnotoY = Culture.ConvertToDouble(xLineFields[2]);
							xAnotoY /= 10000;

							xCurrentPoint.X = xAnotoX*10;
							xCurrentPoint.Y = xAnotoY*10;
							if(xLineFields.Length >= 4)
							{
								int nPressurePoint = Convert.ToInt32(xLineFields[3]);
                                nPressurePoint = nPressurePoint * 2;
                                if (nPressurePoint > 255) nPressurePoint = 255;
								if(nPressurePoint < 0) nPressurePoint = 0;
								xCurrentPoint.Pressure = nPressurePoint;
							}
							xCurrentStroke.Points.Add(xCurrentPoint);
							if(xCurrentStroke.Points.Count == nCurrentPointCount)
							{
								// remove the last point added -- the anoto information
								// for the end of the stroke has a last point that rests
								// very close to the last point we already added to the stroke
								xCurrentStroke.Points.Remove(xCurrentPoint);

								// see if we are cannot create a new form.  if so, we need
								// to create a new driver and save off the incomplete one
								if(_Component.CheckStrokeForFormIDHotSpot(xCurrentStroke))
								{
									if(bCurrentSessionCompleted)
									{
										// add the new form and pattern to the locked forms
										bSessionCompleted = true;
										bCurrentSessionCompleted = false;
										string strLoadFormHash2 = xForm.Form.FormID+"-"+nInstance;
										xNotebookHash.Remove(strLoadFormHash2);
                                        FlushCacheByPattern(strCurrentPattern);
										string strPath = (string)xFormIDLocationHash[xForm.Form.FormID];
										xForm = null;

										// create a new driver

										if(xForm == null)
										{
											if(strPath.StartsWith("http"))
											{
												xForm = xDriver.LoadFormFromURL(strPath,_bDisableEvents);
											}
											else
											{
												xForm = xDriver.LoadFormFromFile(strPath,_bDisableEvents);
											}
										}

										SessionData xDataValue = (SessionData)xForm.Form.SessionData[xForm.Form.SessionData.Count-1];
										if(xDataValue.DeviceState == null)
										{
											xDataValue.DeviceState = new DeviceState();
										}

										if(!_bDisableEvents) xDriver.TriggerBeforeDigitalPenInkProcessed(xForm);
										string strSessionValue = xDataValue.SessionID;
										xDataValue.DeviceState.PadDeviceID = strCurrentPen;
										xDriver.ActiveForm = xForm;

										xDriver.GotoPage(xForm,nPage);
										xLoadedForms.Add(xForm);
									}
								}
								else
								{
									// add the stroke
									_Component.AddStroke(xCurrentStroke);
									bCurrentSessionCompleted = true;
								}
							}
						}
					}
				}

                if (bSessionCompleted && !bCurrentSessionCompleted) xLoadedForms.Remove(xForm);

				// close the file
				xReader.Close();
				
				// flush the file's contents to the local driver
				// process the answers
				xDriver.FlushReco();

				// walk through all of the CTextFields & Freeforms we've loaded
				// and re-do their recognitions based on the recognition behavior
				foreach(LoadedForm xInnerForm in xLoadedForms)
				{
					if(xInnerForm.Form.CTextFieldRecognitionBehavior == CTextFieldRecognitionBehavior.DigitalPenBatched)
					{
						foreach(FormPage xPage in xInnerForm.Form.Pages)
						{
							foreach(FormControl xControl in xPage.Controls)
							{
								if(xControl is CTextField)
								{
									xDriver.RecognizeCTextField((CTextField)xControl);
								}
							}
						}
					}
					if(xInnerForm.Form.FreeformRecognitionBehavior == FreeformRecognitionBehavior.DigitalPenBatched)
					{
						foreach(FormPage xPage in xInnerForm.Form.Pages)
						{
							foreach(FormControl xControl in xPage.Controls)
							{
								if(xControl is Freeform)
								{
									xDriver.RecognizeFreeform((Freeform)xControl);
								}
							}
						}
					}
				}

				if(!bCacheCleared)
				{
					// cache the form to a file
					AnotoMapEntry xMapEntry = (AnotoMapEntry)_xMapping[strCurrentPattern];
					if(xMapEntry != null && xMapEntry._strCacheName != "") WriteCache(xForm,xMapEntry);
				}

				// trigger the 'out' event for all opened forms
				for(int nCurLoadedForm = 0; nCurLoadedForm < xLoadedForms.Count; nCurLoadedForm++)
				{
					LoadedForm xCurLoadedForm = (LoadedForm)xLoadedForms[nCurLoadedForm];
					bool bFinal = true;
					for(int nCurLoadedForm2 = nCurLoadedForm+1; nCurLoadedForm2 < xLoadedForms.Count; nCurLoadedForm2++)
					{
						LoadedForm xCurLoadedForm2 = (LoadedForm)xLoadedForms[nCurLoadedForm2];
						if(xCurLoadedForm2.Form.FormID == xCurLoadedForm.Form.FormID) bFinal = false;
					}
					xDriver.TriggerAfterDigitalPenInkProcessed(xCurLoadedForm,bFinal);
				}
				// for each form included in the ink file, build a session XML
				foreach(LoadedForm xLoaded in xLoadedForms)
				{
					string strOutXML = "";
					if(xLoaded.Form.BuildXMLString(ref strOutXML,_ImagesInSessions,_MergeableSessions)) strValues.Add(strOutXML);
					xDriver.CloseForm(xLoaded);
				}
			}
			catch(Exception e)
			{
				_Logger.LogException(e);
				if(bNoDisplayMode) xDriver.NoDisplayMode = false;
				_strLastError = "Exception: "+e.Message;
				return null;
			}
            
			ResetPODState();

			// return to continuous display mode
			if(bNoDisplayMode)
			{
				xDriver.NoDisplayMode = false;
			}
			xSessionInfo.XMLList = strValues;
			xSessionInfo.Temporary = bTemporary;
			xSessionInfo.AnotoInkFile = anotoInkFile;
            xSessionInfo.UseNonPODPattern = useNonPODPattern;            
            return xSessionInfo;
		}
        //============================================================
        //END OF ProcessInkInternal FUNCTION
        //============================================================

		/// <summary>
		/// Deletes the temporary POD session files and resets the pattern mapping and prefills
		/// for the next ink file.
		/// </summary>
		private void ResetPODState()
		{
			// kill off any temporary session files
			foreach(string strFile in _PODSessions.Values)
			{
				try
				{
					if(File.Exists(strFile)) File.Delete(strFile);
				}
				catch{}
			}

			_PODSessions.Clear();

			// clean up the mapping for next time
			_xMapping.Clear();
			ReadMapFile();
			_PODPrefills.Clear();
		}


        private bool isPatternReadyToProcess(string pattern, string anotoInkFile)
        {
            try
            {
                PODServerResponse resp = _POD.GetPatternQueueXML();

                foreach (PatternDocks d in resp.PatternDocksList)
                {
                    if (d.Pattern == pattern && d.Docks.Count > 0)
                    {
                        PODServerResponse dockResponse = _POD.GetAnotoInkFileNameByDock(d.Docks[0]);
                        if (dockResponse.StringData == anotoInkFile)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }


		/// <summary>
		/// Returns the unique ID of the Anoto Pen that created the ink file
		/// </summary>
		/// <param name="strInkFile"></param>
		/// <returns></returns>
		public string LookupPenID(string strInkFile)
		{
			try
			{
				if(!File.Exists(strInkFile)) return null;
				if(!_bConfigured) return null;

				string strPenID = "";

				TextReader xReader = File.OpenText(strInkFile);
				string strLine = xReader.ReadLine();
				bool bFound = false;
				while(strLine != null && !bFound)
				{
					string[] xLineFields = strLine.Split(' ');
					if(xLineFields.Length > 0)
					{
						// find the pen
						if(string.Compare(xLineFields[0],"PEN",true) == 0)
						{
							if(xLineFields.Length >= 2)
							{
								strPenID = xLineFields[1];
								bFound = true;
							}
						}
					}
					strLine = xReader.ReadLine();
				}
				xReader.Close();
				return strPenID;
			}
			catch(Exception e)
			{
				Console.WriteLine(e.Message);
			}
			return null;
		}
        public bool splitFurtherByInstance(string strFile)
        {
            String penID = "";
            penID = LookupPenID(strFile);
            ArrayList formIDList = LookupFormIDs(strFile);
            ArrayList patternList = ListPatternsForForm(formIDList[0].ToString());
            resplitter(strFile, penID, patternList);
            return true;
        }
        private bool resplitter(string strFile, string penID, ArrayList patternList)
        {
            try
            {
                string strLine = "";
                string newFile = "";
                string patternLine = "";
                string folder = "";
                TextReader xReader = null;
                TextWriter textWriter = null;
                AnotoMapEntry xEntry= null;
                string instance = "";
                bool exitExistingLoop = false;

                xReader = File.OpenText(strFile);
                while (exitExistingLoop || (strLine = xReader.ReadLine()) != null)
                {
                    string[] xLineFields = new string[2];
                    exitExistingLoop = false;
                    xLineFields = strLine.Split(' ');
                    if (string.Compare(xLineFields[0], "PATTERN", true) == 0)
                    {
                        patternLine = xLineFields[1];
                        xEntry = (AnotoMapEntry)_xMapping[patternLine];
                        instance = xEntry._nInstance.ToString();
                        newFile = strFile.Substring(strFile.LastIndexOf("\\") + 1).Replace(".split", "") + "(" + instance + ").resplit";
                        folder = strFile.Substring(0, strFile.LastIndexOf("\\") + 1);                        

                        if (!File.Exists(folder + newFile))
                        {
                            textWriter = new StreamWriter(folder + newFile);
                            textWriter.WriteLine("PEN " + penID);
                        }
                        else
                        {
                            if (textWriter == null) textWriter = new StreamWriter(folder + newFile, true);
                        }
                        
                        textWriter.WriteLine(strLine);
                        while ((strLine = xReader.ReadLine()) != null)
                        {
                            if (strLine.ToUpper().Contains("PATTERN"))
                            {
                                if (!(strLine.Split(' ')[1].ToUpper().Trim() == patternLine.ToUpper().Trim()))
                                {
                                    patternLine = strLine.Split(' ')[1];
                                    xEntry = (AnotoMapEntry)_xMapping[patternLine];
                                    if (xEntry._nInstance.ToString().ToUpper().Trim() == instance.ToUpper().Trim())
                                    {
                                        textWriter.WriteLine(strLine);
                                    }
                                    else
                                    {
                                        if (textWriter != null)
                                        {

                                            textWriter.Flush();
                                            textWriter.Close();
                                            textWriter = null;
                                        }
                                        exitExistingLoop = true;
                                        break;
                                    }
                                }
                                
                            }
                            else
                            {
                                textWriter.WriteLine(strLine);
                            }
                        }
                    }
                }
                xReader.Close();
                xReader = null;

                if (textWriter != null)
                {
                    textWriter.Flush();
                    textWriter.Close();
                    textWriter = null;
                }
                
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception in re-splitting splitFile: AnotoProcessor.cs - " + ex.Message);
                return false;
            }
            return true;
        }
        private bool resplit(string strFile, string penID, string pattern, string instance)
        {
            try
            {
                string strLine = "";
                string newFile = "";
                string strFolder = "";
                TextReader xReader = null;
                TextWriter textWriter = null;
                xReader = File.OpenText(strFile);
                string[] xLineFields = new string[2];
                while ((strLine = xReader.ReadLine()) != null)
                {
                    xLineFields = strLine.Split(' ');
                    if (string.Compare(xLineFields[0], "PATTERN", true) == 0 && xLineFields[1].ToUpper().Trim() == pattern.ToUpper().Trim())
                    {
                        newFile = strFile.Substring(strFile.LastIndexOf("\\") + 1).Replace(".split", "") + "(" + instance + ").resplit";
                        strFolder = strFile.Substring(0, strFile.LastIndexOf("\\") + 1);
                        if (!File.Exists(strFolder + newFile))
                        {
                            textWriter = new StreamWriter(strFolder + newFile);
                            textWriter.WriteLine("PEN " + penID);
                        }
                        else
                        {
                            if (textWriter == null) textWriter = new StreamWriter(strFolder + newFile, true);
                        }
                        textWriter.WriteLine(strLine);
                        while ((strLine = xReader.ReadLine()) != null)
                        {
                            if (strLine.ToUpper().Contains("PATTERN"))
                            {
                                if (!(strLine.Split(' ')[1].ToUpper().Trim() == pattern.ToUpper().Trim()))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                textWriter.WriteLine(strLine);
                            }
                        }
                    }
                }
                xReader.Close();
                xReader = null;

                if (textWriter != null)
                {
                    textWriter.Flush();
                    textWriter.Close();
                    textWriter = null;
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception in re-splitting splitFile: AnotoProcessor.cs - " + ex.Message);
                return false;
            }
            return true;
        }

        public Boolean isPatternNonPODAllocated(System.Collections.Generic.List<string> patternList)
        {
            foreach (string pattern in patternList)
            {
                AnotoMapEntry xPattern = (AnotoMapEntry)_xMapping[pattern];
                if (xPattern == null)
                    return false;                
                if(xPattern._bLocalNonPODPattern)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

		#endregion

		/// <summary>
		/// One entry of the Anoto pattern map
		/// </summary>
		private class AnotoMapEntry
		{
			public AnotoPatternType _PatternType;
			public int _nPage;
			public long _nInstance;
			public bool _bNotebook;
			public string _strCacheName = "";
			public string _strAnotoPattern = "";
			public string _strFormID = "";
			public string _strFormVersion = "";
			public int _previousPODSession = -1;
			public bool _bLocalNonPODPattern = true;

			public AnotoMapEntry()
			{
			}

			public enum AnotoPatternType : int
			{
				NormalPattern = 0,
				CacheClear = 1,
			}
		}
	}
}
