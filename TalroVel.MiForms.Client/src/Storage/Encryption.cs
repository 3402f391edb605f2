using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TalroVel.MiForms.Storage
{
	/// <summary>
	/// Encrypted session and template files (.mfse, scheduled templates): AES-256 (CBC) with a
	/// key drawn from the user's name (none for templates); the file holds the 16-byte IV, then
	/// the cipher text of the UTF-8 XML.
	/// </summary>
	public class Encryption
	{
		private static readonly byte[] _Salt = Encoding.UTF8.GetBytes("TalroVel.MiForms.Storage");

		private Logger _Logger;
		private byte[] _Key;

		public Encryption(Logger logger) : this(logger, "")
		{
		}

		public Encryption(Logger logger, string strUser)
		{
			_Logger = logger;
			using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(strUser ?? "", _Salt, 1000))
				_Key = derive.GetBytes(32);
		}

		public string ReadStringFromFile(string strFile)
		{
			try
			{
				byte[] data = File.ReadAllBytes(strFile);
				using (Aes aes = Aes.Create())
				{
					byte[] iv = new byte[16];
					Array.Copy(data, iv, 16);
					using (ICryptoTransform dec = aes.CreateDecryptor(_Key, iv))
						return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 16, data.Length - 16));
				}
			}
			catch (Exception ex)
			{
				if (_Logger != null)
					_Logger.LogException(ex);
				return null;
			}
		}

		public bool WriteStringToFile(string strFile, string strText)
		{
			try
			{
				using (Aes aes = Aes.Create())
				{
					aes.GenerateIV();
					byte[] plain = Encoding.UTF8.GetBytes(strText);
					using (ICryptoTransform enc = aes.CreateEncryptor(_Key, aes.IV))
					using (FileStream fs = File.Create(strFile))
					{
						fs.Write(aes.IV, 0, 16);
						byte[] cipher = enc.TransformFinalBlock(plain, 0, plain.Length);
						fs.Write(cipher, 0, cipher.Length);
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				if (_Logger != null)
					_Logger.LogException(ex);
				return false;
			}
		}
	}
}
