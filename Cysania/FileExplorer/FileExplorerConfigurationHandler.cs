/*
 * A configuration section handler that builds a new FileExplorerConfiguration for each call to
 * Create and fills it from the section's XML; it ignores parent and configContext.
 */
using System;
using System.Xml;
using System.Configuration;
namespace Cysania.FileExplorer
{
    internal class FileExplorerConfigurationHandler : System.Configuration.IConfigurationSectionHandler
    {
        public Object Create(object parent, object configContext, XmlNode section)
        {
            FileExplorerConfiguration fileExplorerConfig = new FileExplorerConfiguration();
            fileExplorerConfig.LoadValuesFromConfigurationXml(section);

            return fileExplorerConfig;
        }
    }
}
