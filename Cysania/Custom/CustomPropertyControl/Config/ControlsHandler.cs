using System.Configuration;
using System.Xml;


namespace Cysania.Custom.CustomPropertyControl.Config
{
	/// <summary>
	/// config section handler factory
	/// </summary>
	public class ControlsHandler : System.Configuration.IConfigurationSectionHandler
	{
		/// <summary>
		/// create a new config section handler
		/// </summary>
		/// <param name="parent">parent object</param>
		/// <param name="configContext">configuration context object</param>
		/// <param name="section">name section from config file</param>
		/// <returns>A configured ControlConfiguration instance</returns>
		public object Create(
			object parent,
			object configContext,
			XmlNode section)
		{

			// A new configuration object is built each time the section is read, starting empty;
			// add, remove and clear are applied in the order they appear.
			CustomPropertyControl.ControlConfiguration configuration = new CustomPropertyControl.ControlConfiguration();
			configuration.LoadValuesFromConfigurationXml(section);
			return configuration;
		}
	}
}
