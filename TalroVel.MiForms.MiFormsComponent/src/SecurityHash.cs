using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Reflection;

namespace TalroVel.MiForms
{
	/// <summary>
	/// This class calculates and verifies form hashes
	/// </summary>
	internal class SecurityHash : FormObject
	{
		internal SecurityHash() 
		{
		}

		// Hash value
		private string _Hash = "NV";
		internal string Hash
		{
			get { return _Hash; }
		}

		// Static hash prepend and append
		private string _HashPrefix = "Communications is key to all relationships, whether it's in the business world or in our personal lives.";
		private string _HashSuffix = "Our Executive Team is happy to speak with you. Contact us via phone at (555) 010-0100 or email our team members.";


	private SecurityLevel _Level = SecurityLevel.Unverified;
	internal SecurityLevel Level
	{
		get { return _Level; }
	}
		// Set Validation
		internal void SetValidation(StringBuilder sb)
		{
			// First, create the file to compute the hash on
			string strTempFile = TempFileHandler.GetTempFileName(".xml");

			TextWriter tw = File.CreateText(strTempFile);
			tw.Write(_HashPrefix);
			tw.Write(sb.ToString());
			tw.Write("\r\n</MI-FORM>");
			tw.Write(_HashSuffix);
			tw.Close();

			// Now compute the hash on the file
			FileStream fs = File.Open(strTempFile, FileMode.Open, FileAccess.Read, FileShare.None);

			HashAlgorithm algorithm = (HashAlgorithm)CryptoConfig.CreateFromName("SHA1");
			// Compute SHA1 on the full file.

			byte[] hash = algorithm.ComputeHash(fs);
			_Hash = BitConverter.ToString(hash);
			_Level = SecurityLevel.Valid;
			fs.Close();

			algorithm.Clear();
			hash = null;

			// Cleanup
			File.Delete(strTempFile);
		}

		// Validation the form report
		internal SecurityLevel Validate(string strForm, bool MD5)
		{
			// Find hash within form
			int iHashStart = strForm.IndexOf("<SECURITY_HASH");
			int iHashEnd = strForm.IndexOf("/>", iHashStart);

			// Make a temp file
			string strTempFile = TempFileHandler.GetTempFileName(".xml");
			using (StreamWriter tw = File.CreateText(strTempFile))
			{
				// Write hash prefix
				tw.Write(_HashPrefix);

				// Write strForm w/o security hash to tempfile. avoid read problems with strings over 32767 in length
				int iTempStart = 0;
				int iTempEnd = 0;
				while (iTempEnd < iHashStart)
				{
					iTempEnd += 32767;				// Same as Strings.MaxTextStreamLength
					if (iTempEnd > iHashStart)		// sets up for reading entire string when it's less than MAX_TEXT_STREAM_LENGTH
						iTempEnd = iHashStart;

					tw.Write(strForm.Substring(iTempStart, iTempEnd - iTempStart));
					iTempStart += 32767;
				}
				iHashEnd = iHashEnd + 4;
				tw.Write(strForm.Substring(iHashEnd, strForm.Length - iHashEnd).Replace("\0", ""));

				// Write hash suffix
				tw.Write(_HashSuffix);		

				tw.Close();
			}

			// Create the algorithm that will calculate the hash
			// For backwards compatibility, MD5 is being
			// used on the desktop
			HashAlgorithm algorithm;
			if (MD5)
			{
				try
				{
					algorithm = (HashAlgorithm)CryptoConfig.CreateFromName("MD5");
				}
				catch (InvalidOperationException)
				{
					// FIPS compliancy mode Enabled (MD5 is not approved for government use).
					_Level = SecurityLevel.Unverified;
					return _Level;
				}
				catch (TargetInvocationException tie)
				{
					// On non-FIPS enabled systems, this exception is thrown when FIPS is enabled and the user creates an edata
					// mobile manager file.
					if (tie.InnerException != null && tie.InnerException is InvalidOperationException)
					{
						// FIPS compliancy mode Enabled (MD5 is not approved for government use).
						_Level = SecurityLevel.Unverified;
						return _Level;
					}
					else
					{
						throw;
					}
				}
			}
			else
				algorithm = (HashAlgorithm)CryptoConfig.CreateFromName("SHA1");

			// Compute the hash on the file we created
			using (FileStream fs = File.Open(strTempFile, FileMode.Open, FileAccess.Read, FileShare.None))
			{
				byte[] hash = algorithm.ComputeHash(fs);
				fs.Close();

				File.Delete(strTempFile);

				if (_Hash == BitConverter.ToString(hash))
					_Level = SecurityLevel.Valid;

				else
					_Level = Validate_OldStyle(strForm);

				algorithm.Clear();
				hash = null;
			}

			return _Level;
		}

		// Validation the form report, old style required because of MiData bug that terminated the form on the '\0'
		// string char..  MiData 1300 should include a fix that allows nulls to be transmitted in a form.
		internal SecurityLevel Validate_OldStyle(string strForm)
		{
			// Find hash within form
			int iHashStart = strForm.IndexOf("<SECURITY_HASH");
			int iHashEnd = strForm.IndexOf("/>", iHashStart);

			// Create a StringBuilder of the strForm variable with a maximum capacity lowered 
			// by one meg to handle large studies
			StringBuilder strBuilder = new StringBuilder(strForm, strForm.Length + 1024000);

			// Remove sec hash and add hash prefix / suffix
			strBuilder.Remove(iHashStart, iHashEnd - iHashStart + 4);
			strBuilder.Replace("\0", "");		// due to bad XML replace Chr(0) with nothing
			strBuilder.Insert(0, _HashPrefix);

			// Trim ending of form Xml of white spaces and append hash suffix
			while (Char.IsWhiteSpace(strBuilder.ToString()[strBuilder.Length - 1]))
				strBuilder.Remove(strBuilder.Length-1, 1);
			strBuilder.Append(_HashSuffix);

			// Create hashing algorithm
			HashAlgorithm algorithm = (HashAlgorithm)CryptoConfig.CreateFromName("SHA1");

			// Compute hash on StringBuilder object
			byte[] hash = algorithm.ComputeHash(Encoding.Unicode.GetBytes(strBuilder.ToString()));

			// Verify security hash
			if (_Hash == BitConverter.ToString(hash))
				_Level = SecurityLevel.Valid;
			else
				_Level = SecurityLevel.Invalid;

			algorithm.Clear();
			strBuilder = null;
			hash = null;

			return _Level;
		}

		internal string GetValidationElement()
		{
			return "<SECURITY_HASH HASH_CODE=\"" + _Hash + "\" />";
		}

		// Set Properties
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if (!base.AddAttribute(ref strName, strValue))
			{
				if (strName == "HASH_CODE")
					_Hash = strValue;
				else
					return false;
			}

			return true;
		}


	}
}
