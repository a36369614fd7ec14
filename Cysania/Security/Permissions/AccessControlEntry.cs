namespace Cysania.Security.Permissions
{
	/// <summary>
	/// Represents the "AccessControlEntryType" authorization constants.
	/// </summary>
	public enum AccessControlEntry 
	{
		/// <summary>
		/// Specifies that the following permission should be denied.
		/// </summary>
		Deny,

		/// <summary>
		/// Specifies that the following permission should be allowed.
		/// </summary>
		Allow,

		/// <summary>
		/// Specifies that the current role is not set.
		/// </summary>
		NotSet
	}
}
