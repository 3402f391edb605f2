/*
 * Reads rows from an ODBC data source into a list of string lists, optionally running under
 * another Windows account. ImportFromODBC first logs on and impersonates when an impersonation
 * username is set, opens the connection, builds a SELECT from the data maps, then converts every
 * returned row. The impersonation context is kept in a field so stopImpersonation can undo it on
 * each exit path after the logon.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Odbc;

using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Principal;

namespace TalroVel.MiForms.DataPaths
{
	public class ODBCImporter : Importer
	{
        /// <summary>
        /// Set by startImpersonation and read by stopImpersonation; it stays null when no logon
        /// happened.
        /// </summary>
        private WindowsImpersonationContext wic;

		public ODBCImporter()
		{
		}

        public ArrayList ImportFromODBC(TalroVel.MiForms.Form xForm, ODBCDataPath xDataPath)
		{
            // Check for valid impersonation user.
            if (! String.IsNullOrEmpty (xDataPath.ImpersonationUsername))
            {
                string username = xDataPath.ImpersonationUsername;
                string domain = xDataPath.ImpersonationDomain;
                string password = xDataPath.ImpersonationPassword;

                // A failed logon logs a message and fails the import (null), so it never runs
                // under the current account.
                if (! startImpersonation (username, domain, password))
                {
                    Console.WriteLine ("Impersonation failed.");
                    return null;
                }
            }

			ArrayList xResult = null;

				// Read data from database and output it to file.
				OdbcConnection odbcConn = new OdbcConnection("DSN=" + xDataPath.DatabaseName + ";UID=" + xDataPath.Username + ";PWD=" + xDataPath.Password + ";");

                // The finally below is not yet in effect, so this catch must undo impersonation
                // itself.
                try
                {
                    odbcConn.Open();
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    // Release impersonation, if active.
                    stopImpersonation();

                    return null;
                }

                try
                {
				    string sSQL = "SELECT ";
				    foreach(DataMap dm in xDataPath.DataMaps)
				    {
					    sSQL += "\"" + dm.CustField + "\",";
				    }
				    // Drops the trailing comma: maps A and B give SELECT "A","B", which becomes
				    // SELECT "A","B".
				    sSQL = sSQL.Substring(0,sSQL.Length-1);
				    sSQL += " FROM \"" + xDataPath.Table + "\"";
				    // Where and OrderBy text is appended exactly as stored, with no quoting.
				    if (!String.IsNullOrEmpty(xDataPath.Where))
				    {
					    sSQL += " WHERE " + xDataPath.Where;
				    }
				    if (!String.IsNullOrEmpty(xDataPath.OrderBy))
				    {
					    sSQL += " ORDER BY " + xDataPath.OrderBy;
				    }

				    OdbcDataAdapter odbcAdapter = new OdbcDataAdapter(sSQL, odbcConn);
				    DataSet dataSet = new DataSet();
				    odbcAdapter.Fill(dataSet);

				    // Created before any rows are read, so a query with no rows returns an empty
				    // list while null always means failure.
				    xResult = new ArrayList();

				    if (dataSet.Tables.Count > 0)
				    {
					    DataTable dataTable = dataSet.Tables[0];
					    foreach(DataRow dataRow in dataTable.Rows)
					    {
						    ArrayList xLine = new ArrayList();
						    foreach(object dcValue in dataRow.ItemArray)
						    {
							    // Null columns become "", so callers cannot tell them apart from
							    // empty strings.
							    if (dcValue is System.DBNull)
							    {
								    xLine.Add("");
							    }
							    else
							    {
								    // Each value keeps its column position, matching the order of
								    // DataMaps in the SELECT.
								    xLine.Add(dcValue.ToString());
							    }
						    }
						    xResult.Add(xLine);
					    }
				    }

				    odbcConn.Close();
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    // The finally still runs after this return, so impersonation is released here
                    // too.
                    odbcConn.Close();
                    return null;
                }
                finally
                {
                    // Release impersonation, if active.
                    stopImpersonation();
                }

            return xResult;
		}

        /// <summary>
        /// Start impersonation, if not done.
        /// </summary>
        /// <param name="username">Windows username to impersonate</param>
        /// <param name="domain">Account's domain</param>
        /// <param name="password">Password</param>
        private bool startImpersonation (string username, string domain, string password)
        {
            IntPtr token = new IntPtr(0);
             
            // logon with user and get token. 
            bool logon = LogonUser(username, domain, password, 2, 0, ref token);
 
            // impersonate 
            if (logon == true)
            {
                    WindowsIdentity newID = new WindowsIdentity(token);
                    // The current thread acts as the logged-on account until wic.Undo is called.
                    wic = newID.Impersonate();
            }

            return logon;
        }

        /// <summary>
        /// Stop impersonation, if done.
        /// </summary>
        private bool stopImpersonation ()
        {
            // Close impersonation context.
            try
            {
                // When no impersonation was started, wic is null, the call throws and the catch
                // returns false instead of propagating.
                wic.Undo();
                return true;
            }
            catch
            {
                return false;
            }
        }

        [DllImport("advapi32.dll", SetLastError=true)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, 
            int dwLogonProvider, ref IntPtr phToken);
	}
}
