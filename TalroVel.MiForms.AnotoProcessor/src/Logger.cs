/*
 * Appends timestamped lines to a text file and turns exceptions into a message listing the current
 * call stack before appending it. The constructor creates the log folder and stores the path. A
 * null or empty path leaves the name empty, and then both logging methods return without writing.
 * LogException builds its text and hands it to LogMessage, which opens, writes and closes the file
 * on every call.
 */
using System;
using System.IO;

namespace TalroVel.MiForms
{
    public class Logger
    {
        internal string _strLogFileName = "";
        public Logger(string strFileName) {
            if (!string.IsNullOrEmpty(strFileName)) {
                string strDir = Path.GetDirectoryName(strFileName);
                if (!string.IsNullOrEmpty(strDir)) Directory.CreateDirectory(strDir);
                _strLogFileName = strFileName;
            }
        }

        public string LogFile
        {
            get { return _strLogFileName; }
        }

	public void LogMessage(string strMessage)
	{
		if (string.IsNullOrEmpty(_strLogFileName))
			return;
		string str = String.Empty;
		// The timestamp is local time, formatted by the current culture's default date and time
		// pattern.
		str = new DateTime(DateTime.Now.Ticks).ToString();
		str += " -- ";
		str += strMessage;
		TextWriter txtWriter;
		if (File.Exists(_strLogFileName))
		{
			txtWriter = File.AppendText(_strLogFileName);
		}
		else
		{
			txtWriter = File.CreateText(_strLogFileName);
		}
		txtWriter.WriteLine(str);
		txtWriter.Close();
	}

	public void LogException(Exception ex)
	{
		if (string.IsNullOrEmpty(_strLogFileName))
			return;
		////Do not pass the exception, because if you do you lose the original frame info
		System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(true);
		string strMessage = "";
		strMessage = ex.GetType().ToString() + ": " + ex.Message + "\n";
		// Starting at 1 skips frame 0, which is LogException itself.
		for (int iStack = 1; iStack < st.FrameCount; iStack++)
		{
			////ignore this frame
			System.Diagnostics.StackFrame sf = st.GetFrame(iStack);
			string strFileName = sf.GetFileName();
			// GetFileName returns null when no symbol information is available; otherwise only the
			// text after the last backslash is kept.
			if (strFileName != null)
				strFileName = strFileName.Substring(strFileName.LastIndexOf("\\") + 1);
			else
				strFileName = "NoFile";
			strMessage += "  " + sf.GetMethod() + " in " + strFileName + " at line " + sf.GetFileLineNumber() + "\r\n";
		}
		if (!System.Diagnostics.Debugger.IsAttached)
		{
			// Use Console to write this
			Console.WriteLine(ex.Message);
		}
		LogMessage(strMessage);
	}
    }
}
