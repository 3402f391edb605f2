/*
 * Encrypts a password with the RC4 engine under one fixed static key and returns the engine's
 * ciphertext string unchanged.
 */
using TalroVel.CalreTo.DataReplication;

namespace TalroVel.CalreTo.Server {
	public class EncryptionProvider {
		private static string _RC4Password = "RC4_PASSWORD_PLACEHOLDER";

		private EncryptionProvider() { }

		public static string EncryptPassword(string password) {
			RC4Engine engine = new RC4Engine();
			engine.EncryptionKey = _RC4Password;
			engine.ClearText 	= password;
			engine.Encrypt();

			return engine.CryptedText;
		}
	}
}
