using System;
using System.Web.UI;


namespace Cysania.Custom
{
	/// <summary>
	/// Specifies how to serialize the extended properties collection to the database.
	/// </summary>
	public enum CustomSerializeAs
	{
		/// <summary>
		/// Serialize as a string.
		/// </summary>
		String, 
		/// <summary>
		/// Serialize as an Xml string.
		/// </summary>

		Xml, 
		/// <summary>
		/// Serialize as a binary value as a Byte[]
		/// </summary>
		Binary, 
		/// <summary>
		/// Let the underlying provider decide.
		/// </summary>
		ProviderSpecific
	}

}
