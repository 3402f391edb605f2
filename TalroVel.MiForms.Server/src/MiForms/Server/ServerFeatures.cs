using System;

namespace TalroVel.MiForms.Server {
	/// <summary>
	/// What the server offers beyond the plain calls. Compression says the *_Compressed calls may be
	/// used; it is off until the server says otherwise.
	/// </summary>
	[Serializable]
	public sealed class ServerFeatures {
		private bool _Compression;

		public bool Compression {
			get { 
				return _Compression;
			} 
			set { 
				_Compression = value;
			}
		}
	}
}
