namespace TalroVel.MiForms
{
	/// <summary>
	/// None is the zero value and the default, so an unset failure reads as no failure.
	/// </summary>
	public enum LicenseFailure
	{
	   None,
	   XML,
	   Signature,
	   Executable,
	   Expiration,
	   Server,
	   IPResolve,
	   NoLicenseFound
	}
	/// <summary>
	/// Enterprise is the zero value, so an unset LicenseLevel reads as Enterprise.
	/// </summary>
	public enum LicenseLevel
	{
	   Enterprise,
	   Professional,
	   Basic,
	   Department,
	   // The roaming tier, which the agent and client read as "no session encryption".
	   LICENSE_ROAMING,
	   // The tier for which the client's login dialog hides its network setup button.
	   SoftwareBuilder
	}
}
