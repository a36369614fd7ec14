/*
 * Holds the controls declared in the cysania/CustomPropertyControls config section.
 * GetControlConfiguration returns the object built for that section, and
 * LoadValuesFromConfigurationXml fills it by applying the section's child elements in document
 * order.
 */
using System;
using System.Configuration;
using System.Web.Configuration;
using System.Xml;

namespace Cysania.Custom.CustomPropertyControl.Config
{
	/// <summary>
	/// Summary description for ControlConfiguration.
	/// </summary>
	public class ControlConfiguration
	{
		#region static
		public static ControlConfiguration GetControlConfiguration() 
		{
			return (ControlConfiguration)ConfigurationManager.GetSection("cysania/CustomPropertyControls");
		}
		#endregion

		#region Properties
		private ConfigControlCollection _Controls = new ConfigControlCollection();
		public ConfigControlCollection Controls
		{
			get{return _Controls;}
		}
		#endregion
		#region internal methods for config reading
		internal void LoadValuesFromConfigurationXml(XmlNode node)
		{
			foreach (XmlNode child in node.ChildNodes)
			{
				// Element names match case-insensitively, and any other element, such as a
				// comment, is skipped.
				switch (child.Name.ToLower())
				{
						
					case "add" :
						// An add element needs the controlName, controlType and settingFile
						// attributes; without one, reading Value throws. A repeated controlName
						// makes the collection throw.
						ConfigControl c = new ConfigControl();
						c.ControlName = child.Attributes["controlName"].Value;
						c.ControlType = child.Attributes["controlType"].Value;
						c.SettingFile = child.Attributes["settingFile"].Value;
						this._Controls.Add(c);
						break;					
					case "remove" :
						this._Controls.Remove(child.Attributes["controlName"].Value);
						break;					
					case "clear" :
						// Drops every earlier entry, so for add A, clear, add B only B remains.
						this._Controls.Clear();
						break;					
				}
			}
		}
		#endregion
	}
}
