using TalroVel.CalreTo.DataReplication;

namespace TalroVel.CalreTo.Server {
	public class EncryptionProvider {
		private static string _RC4Password = "RC4_PASSWORD_PLACEHOLDER";

		private EncryptionProvider() { }

		public static string EncryptPassword(string password) {
			RC4Engine e = new RC4Engine();
			e.EncryptionKey = _RC4Password;
			e.ClearText 	= password;
			e.Encrypt();

			return e.CryptedText;
		}
	}
}
