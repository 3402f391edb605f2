/*
 * Encrypts a password with RC4Engine, keyed by the class's fixed key string, and returns the
 * engine's ciphertext. The private constructor leaves only static use.
 */
using TalroVel.CalreTo.DataReplication;

namespace TalroVel.MiForms.Server
{
	public class Encryption
	{
		private Encryption()
		{
		}

		public static string EncryptPassword(string password)
		{
			RC4Engine engine = new RC4Engine();

			engine.EncryptionKey = _RC4Password;
			engine.ClearText = password;
			engine.Encrypt();

			return engine.CryptedText;
		}

		private static string _RC4Password = "RC4_KEY_PLACEHOLDER";
	}
}
