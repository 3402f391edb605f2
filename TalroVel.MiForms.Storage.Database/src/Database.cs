using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Collections;
using System.Threading;
using TalroVel.MiForms;

namespace TalroVel.MiForms.Storage.Database
{
	/// <summary>
	/// Keeps records in memory in file order and writes the whole list back to one XML file on each
	/// commit. While AutoCommit is on, every add, remove or record value change triggers a commit.
	/// </summary>
	public class MiFormsDatabase
	{
		// Indicates whether the database is open or not.
		protected bool			_bOpen;

		// Indicates whether or not there was an error reading the database.
		protected bool			_bError;

		// EventHandler for Record Value Changed Events
		protected EventHandler	_RecordValueChangedEH;

		// Ignore errors during open

		protected bool _IgnoreErrors;

		//MF/Remore Storage
		protected int _AutoCommitInterval;

		protected MiFormsDatabase()
		{
			_RecordValueChangedEH = new EventHandler(Record_ValueChanged);
		}

		public MiFormsDatabase(string strName)
		{
			_strName = strName;
			_RecordValueChangedEH = new EventHandler(Record_ValueChanged);
		}

		public MiFormsDatabase(string strName, string strFile)
		{
			_strName = strName;
			_RecordValueChangedEH = new EventHandler(Record_ValueChanged);
			Open(strFile);
		}

		public MiFormsDatabase(string strName, string strFile, bool ignoreErrors)
		{
			_strName = strName;
			_RecordValueChangedEH = new EventHandler(Record_ValueChanged);
			_IgnoreErrors = ignoreErrors;
			Open(strFile);
		}

		public string File	{	get	{	return _strFile;	}	}
		public string Name	{	get	{	return _strName;	}	}
		public bool AutoCommit	{	get	{	return _bAutoCommit;	}	set	{	_bAutoCommit = value;	}	}
		public bool IsOpen	{	get	{	return _bOpen;	}	}
		public bool Error	{	get	{	return _bError;	}	}
		public string ErrorMessage	{	get	{	return _ErrorMessage;	}	}

		protected string					_strFile = "";
		protected string					_strName = "";
		protected bool					_bAutoCommit = true;
		protected string					_ErrorMessage = "";
		protected ArrayList				_Records = new ArrayList();

		private FileStream _Lock;

		protected DateTime _LastCommit = DateTime.MinValue;

		/// <summary>
		/// Turns AutoCommit off while loading, because each AddRecord would otherwise rewrite the
		/// file once per record read. On an error AutoCommit stays off.
		/// </summary>
		protected bool Read()
		{
			bool				bReaderOpen = false;
			XmlTextReader		XMLReader = null;

			try
			{
				bool bAutoCommit = _bAutoCommit;
				_bAutoCommit = false;
				
				FileStream	fFile = null;
				int iFails = 0;
				bool bFileOpened = false;
				// Opening is tried up to 5 times, 500 ms apart, so a file briefly held by another
				// writer's rename does not fail the read at once.
				while(!bFileOpened)
				{
					try
					{
						fFile = new FileStream(_strFile, FileMode.Open, FileAccess.Read, FileShare.Read, 131072);
						XMLReader = new XmlTextReader(fFile);
						// With no resolver, external DTDs and entities in the file are never
						// fetched.
						XMLReader.XmlResolver = null;
						bFileOpened = true;
					}
					catch(Exception)
					{
						iFails++;
						//If the file failed to read out 5 times, we throw the error
						if(iFails >= 5)
							throw;

						//If the file failed to read, we put the thread away for a 
						//bit be fore trying to read it again, so hopefully 
						//whatever was deleting or moving the file will have 
						//it finished by then.
						System.Threading.Thread.Sleep(500);
					}
				}


				MiFormsDatabaseRecord xRec = null;

				// Set to true once the reader exists, so the catch block only closes a reader that
				// was actually created.
				bReaderOpen = true;
				while(XMLReader.Read())
				{
					// A record is not finished when its element closes. It is added when the next
					// Type attribute starts a new one, or after the loop ends. An unknown Type
					// value leaves the previous object in xRec, so its later values land on the
					// earlier record.
					if(XMLReader.NodeType == XmlNodeType.Element && String.Compare(XMLReader.Name, "MiFormsDatabase", StringComparison.OrdinalIgnoreCase) != 0)
					{
						if(String.Compare(XMLReader.Name, "Record", StringComparison.OrdinalIgnoreCase) == 0)
						{
							for(int l=0;l<XMLReader.AttributeCount;l++)
							{
								XMLReader.MoveToAttribute (l);
								if(String.Compare(XMLReader.Name, "Type", StringComparison.OrdinalIgnoreCase) == 0)
								{
									//Add the previous record manually before starting to read
									//in the one.
									if(xRec != null)
										AddRecord(xRec);

									if(String.Compare(XMLReader.Value, "User", StringComparison.OrdinalIgnoreCase) == 0)
										xRec = new UserRecord();
									else if(String.Compare(XMLReader.Value, "Template", StringComparison.OrdinalIgnoreCase) == 0)
										xRec = new TemplateRecord();
									else if(String.Compare(XMLReader.Value, "Session", StringComparison.OrdinalIgnoreCase) == 0)
										xRec = new SessionRecord();
									else if(String.Compare(XMLReader.Value, "Picklist", StringComparison.OrdinalIgnoreCase) == 0)
										xRec = new PicklistRecord();
									else if(String.Compare(XMLReader.Value, "AgentLog", StringComparison.OrdinalIgnoreCase) == 0)
										xRec = new AgentLogRecord();		
									else if(String.Compare(XMLReader.Value, "RemoteSession", StringComparison.OrdinalIgnoreCase) == 0)
										xRec = new RemoteSessionRecord();		
									else if(String.Compare(XMLReader.Value, "SentSession", StringComparison.OrdinalIgnoreCase) == 0)
										xRec = new SentSessionRecord();	
									else if(String.Compare(XMLReader.Value, "Generic", StringComparison.OrdinalIgnoreCase) == 0)
										xRec = new MiFormsDatabaseRecord();											
								}
							}
						}
						else
						{
							// Each child element is read as property name and text value. Empty
							// elements produce no Text node and keep the property's default.
							string strName = XMLReader.Name;
							XMLReader.Read();

							if(xRec != null && XMLReader.NodeType == XmlNodeType.Text)
							{
								xRec.SetValue(strName, XMLReader.Value);
							}
						}
					}
				}

				if(xRec != null)
					AddRecord(xRec);

				XMLReader.Close();
				bReaderOpen = false;
					
				_bAutoCommit = bAutoCommit;

				return true;
			}
			catch(Exception e)
			{
				if(bReaderOpen)
					XMLReader.Close();

				_bError = true;
				_ErrorMessage = e.Message;
				// With ignoreErrors, a failed read still reports success, so Open marks the
				// database open with whatever records were loaded. Error and ErrorMessage record
				// the failure.
				if (_IgnoreErrors)
					return true;
				else
					throw;
			}
		}

		/// <summary>
		/// Drops unsaved changes (Close(false)) and reloads from the same file.
		/// </summary>
		public bool ReOpen()
		{
			Close(false);

			_Records = new ArrayList();

			return Open(File);
		}

		/// <summary>
		/// A missing file is created by an immediate empty commit. A second Open on an already open
		/// instance returns false and leaves the file unchanged.
		/// </summary>
		public bool Open(string strFile)
		{
			if(_bOpen)
				return false;

			_strFile = strFile;

			if(System.IO.File.Exists(_strFile))
			{
				if(Read())
				{
					_bOpen = true;
					return true;
				}
			}
			else
				if (Commit(true))
				{
					_bOpen = true;
					return true;
				}

			_bOpen = false;
			return false;
		}

		public bool Commit()
		{
			return Commit(false);
		}

		/// <summary>
		/// bAutoCommit marks change-driven saves. Those are skipped if a commit happened less than
		/// _AutoCommitInterval seconds ago, yet still return true, so the skipped changes wait for
		/// a later save. An explicit Commit() always writes.
		/// </summary>
		public virtual bool Commit(bool bAutoCommit)
		{
			//MF/Remote Storage - if automit, but the time interval is set, and since the last commit
			//there hasn't been enough time to fully write the file, return
			if(bAutoCommit && _AutoCommitInterval > 0)
			{
				if((DateTime.Now) < (_LastCommit.AddSeconds(_AutoCommitInterval)))
					return true;
			}

			bool bSuccess = false;
			int iFails = 0;
			DateTime date = DateTime.Now;
			// Both temporary names use the same tick count, so the backup and new file from one
			// call pair up. Example: data.xml.638000000000000000 and
			// data.xml.new.638000000000000000.
			string strOld = _strFile + "." + date.Ticks.ToString();
			string strNew = _strFile + ".new." + date.Ticks.ToString();
			while(!bSuccess)
			{
				FileStream		fFile = null;
				try
				{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_strFile));
					fFile = System.IO.File.Create(strNew, 1024000, FileOptions.WriteThrough);
					XmlTextWriter	XMLWriter = new XmlTextWriter(fFile, null);
					XMLWriter.Formatting = Formatting.Indented;
					XMLWriter.WriteStartElement("MiFormsDatabase");
					XMLWriter.WriteAttributeString("Name", _strName);
					
					for(int n=0;n<_Records.Count;n++)
					{
						MiFormsDatabaseRecord xRec = (MiFormsDatabaseRecord)_Records[n];
						xRec.Commit(ref XMLWriter);
					}

					XMLWriter.WriteEndElement();
					XMLWriter.Close();
					fFile.Close();

					// The new file is written completely before the old one is renamed away, so a
					// failure part-way leaves the previous file in place.
					if (System.IO.File.Exists(_strFile))
					{
						if (System.IO.File.Exists(strOld))
							System.IO.File.Delete(strOld);
						
						System.IO.File.Move(_strFile, strOld);
					}

					System.IO.File.Move(strNew, _strFile);
					bSuccess = true;
				}
				catch
				{
					if(fFile != null)
						fFile.Close();

					//If the file failed to write out 5 times, we throw the error
					if(iFails == 5)
						throw;

					//If the file failed to write, we put the thread away for a 
					//bit be fore trying to write it again, so hopefully 
					//whatever was deleting or moving the file will have 
					//it finished by then.
					System.Threading.Thread.Sleep(1000);
					// Up to 6 attempts in all, 1 s apart, before the exception escapes.
					iFails++;
				}
			}

			// It works.  Might as well delete the old one.
			if (bSuccess)
			{
				//MF/Remote Storage
				_LastCommit = DateTime.Now;

				try
				{
					if (System.IO.File.Exists(strOld))
						System.IO.File.Delete(strOld);
				}
				catch
				{
				}
			}
			return bSuccess;
		}

		/// <summary>
		/// Blocks, polling every 100 ms, until this process holds the .lock file open with no
		/// sharing. Other processes calling GetLock wait until ReleaseLock closes it. A second call
		/// from the same instance returns at once.
		/// </summary>
		public void GetLock()
		{
			if (!System.IO.File.Exists(File + ".lock"))
				System.IO.File.WriteAllText(File + ".lock", DateTime.Now.ToString());

			while (_Lock == null)
			{
				try
				{
					_Lock = System.IO.File.Open(File + ".lock", FileMode.Open, FileAccess.Read, FileShare.None);
				}
				catch
				{
					Thread.Sleep(100);
				}
			}
		}

		public void ReleaseLock()
		{
			if (_Lock != null)
			{
				_Lock.Close();
				_Lock = null;
			}
		}


		public bool Close()
		{
			return Close(true);
		}

		/// <summary>
		/// Close(true) on a closed database skips commit but still clears records. After a
		/// successful commit the database is closed with an empty record list, so it can be opened
		/// again. Closed records no longer trigger commits.
		/// </summary>
		public bool Close(bool bCommit)
		{
			if(bCommit && _bOpen)
			{
				bool bSuccess = Commit();
				if(bSuccess)
					Close(false);
				return bSuccess;
			}
			else
			{
				foreach(MiFormsDatabaseRecord xRec in _Records)
					xRec.ValueChanged -= _RecordValueChangedEH;
				_Records.Clear();
				_bOpen = false;
				return true;
			}
		}

		public void RemoveRecord(MiFormsDatabaseRecord xRec)
		{
			if (_Records.Contains(xRec))
			{
				xRec.ValueChanged -= _RecordValueChangedEH;
				_Records.Remove(xRec);

				if(_bAutoCommit)
					Commit(true);
			}
		}

		/// <summary>
		/// Throws ArgumentException-family errors if start or count fall outside the list, before
		/// any commit.
		/// </summary>
		public void RemoveRecords(int start, int count)
		{
			foreach(MiFormsDatabaseRecord xRec in _Records.GetRange(start, count))
				xRec.ValueChanged -= _RecordValueChangedEH;
			_Records.RemoveRange(start, count);

			if(_bAutoCommit)
				Commit(true);
		}

		/// <summary>
		/// Subscribes to the record's changes, so property setters on this record trigger
		/// autocommit.
		/// </summary>
		public void AddRecord(MiFormsDatabaseRecord xRec)
		{
			xRec.ValueChanged += _RecordValueChangedEH;
			_Records.Add(xRec);

			if(_bAutoCommit)
				Commit(true);
		}

		public int NumRecords
		{
			get
			{
				return _Records.Count;
			}
		}
		
		/// <summary>
		/// Negative indexes are not checked and will throw.
		/// </summary>
		public MiFormsDatabaseRecord GetRecord(int nRec)
		{
			if(nRec < _Records.Count) 	
				return((MiFormsDatabaseRecord)_Records[nRec]);
			else
				return null;
		}


		private void Record_ValueChanged(object sender, System.EventArgs e)
		{
			if(AutoCommit)
				Commit(true);
		}
	}

	public class MiFormsDatabaseRecord
	{
		internal virtual event EventHandler	ValueChanged;
		
		protected string _strType = "Generic";

		/// <summary>
		/// Writes every public property by reflection, each as a child element named after the
		/// property, so a property rename changes the file format. Values round-trip through
		/// SetValue. DateTime is written as month first with a 24-hour clock, and doubles and
		/// floats go through Culture so decimal commas never appear.
		/// </summary>
		internal void Commit(ref XmlTextWriter xXMLWriter)
		{
			//Write the record
			xXMLWriter.WriteStartElement("Record");

			//Write the type
			xXMLWriter.WriteAttributeString("Type", _strType);

			foreach(PropertyInfo pi in this.GetType().GetProperties())
			{
				if(pi != null)
				{
					object Value = pi.GetValue(this, null);

					xXMLWriter.WriteStartElement(pi.Name);

					if(pi.PropertyType == typeof(string))
					{
						xXMLWriter.WriteString((string)Value);
					}
					else if(pi.PropertyType == typeof(bool))
					{
						if((bool)Value)
							xXMLWriter.WriteString("True");
						else
							xXMLWriter.WriteString("False");
					}
					else if(pi.PropertyType == typeof(DateTime))
					{
						xXMLWriter.WriteString(((DateTime)Value).ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
					}
					else if(pi.PropertyType == typeof(AgentLogRecord.LogPriority))
					{
						switch((AgentLogRecord.LogPriority)Value)
						{
							case AgentLogRecord.LogPriority.Low:
								xXMLWriter.WriteString ("Low");
								break;
							case AgentLogRecord.LogPriority.High:
								xXMLWriter.WriteString ("High");
								break;
							case AgentLogRecord.LogPriority.Normal:
								xXMLWriter.WriteString("Normal");
								break;
						}
					}
					else
					{
						// Use the culture-free double conversion to avoid commas in doubles and floats
						if (pi.PropertyType == typeof(double))
							xXMLWriter.WriteString(Culture.DoubleToString((double)Value));
						else if (pi.PropertyType == typeof(float))
							xXMLWriter.WriteString(Culture.FloatToString((float)Value));
						else
							xXMLWriter.WriteString(Value.ToString());
					}

					xXMLWriter.WriteEndElement();
				}
			}

			xXMLWriter.WriteEndElement();
		}

		/// <summary>
		/// Names with no matching property, and read-only ones such as MessageXMLFormatted, are
		/// ignored. Types not listed are never restored from the file. Any priority
		/// other than High or Normal, case-insensitive, reads as Low.
		/// </summary>
		internal void SetValue(string strName, string strValue)
		{
			PropertyInfo pi = this.GetType().GetProperty(strName);
			if(pi == null || !pi.CanWrite)
				return;

			if(pi.PropertyType == typeof(double))
				pi.SetValue(this, Culture.ConvertToDouble(strValue), null);
			else if(pi.PropertyType == typeof(float))
				pi.SetValue(this, Convert.ToSingle(strValue, System.Globalization.CultureInfo.InvariantCulture), null);
			else if(pi.PropertyType == typeof(string))
				pi.SetValue(this, strValue, null);
			else if(pi.PropertyType == typeof(bool))
				pi.SetValue(this, Convert.ToBoolean(strValue), null);
			else if(pi.PropertyType == typeof(int))
				pi.SetValue(this, Convert.ToInt32(strValue), null);
			else if(pi.PropertyType == typeof(long))
				pi.SetValue (this, Convert.ToInt64(strValue), null);
			else if(pi.PropertyType == typeof(DateTime))
				pi.SetValue(this, Culture.ParseDate(strValue), null);
			else if(pi.PropertyType == typeof(AgentLogRecord.LogPriority))
			{
				if(string.Compare (strValue, "High", true) == 0)
					pi.SetValue (this, AgentLogRecord.LogPriority.High, null);
				else if(string.Compare (strValue, "Normal", true) == 0)
					pi.SetValue(this, AgentLogRecord.LogPriority.Normal, null);
				else
					pi.SetValue(this, AgentLogRecord.LogPriority.Low, null);
			}
		}

		protected void TriggerEvent()
		{
			if(ValueChanged != null)
				ValueChanged(this, null);
		}
	}
}
