/*
 * Holds the list of custom property controls declared in the cysania/CustomPropertyControls
 * configuration section. GetControlConfiguration asks the configuration system for the section
 * object. LoadValuesFromConfigurationXml fills the collection from the section's XML, applying
 * add, remove and clear elements in document order, so a later element can undo an earlier one.
 */
using System;
using System.Configuration;
using System.Xml;

namespace Cysania.Custom.CustomPropertyControl
{
    public class ControlConfiguration
    {
        private ConfigControlCollection _Controls = new ConfigControlCollection();

        public static ControlConfiguration GetControlConfiguration()
        {
            // Returns null if the section is missing; the cast throws if the section's handler
            // yields some other type.
            return (ControlConfiguration)ConfigurationManager.GetSection("cysania/CustomPropertyControls");
        }

        public ConfigControlCollection Controls
        {
            get { return _Controls; }
        }

        internal void LoadValuesFromConfigurationXml(XmlNode node)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                // Element names are matched ignoring case; comments, whitespace and unknown
                // elements fall to default and are skipped.
                switch (child.Name.ToLower())
                {
                    case "add":
                        ConfigControl configControl = new ConfigControl();
                        // controlName, controlType, settingFile and summary are required: a
                        // missing one yields a null attribute and a NullReferenceException.
                        configControl.ControlName = child.Attributes["controlName"].Value;
                        configControl.ControlType = child.Attributes["controlType"].Value;
                        configControl.SettingFile = child.Attributes["settingFile"].Value;
                        configControl.Summary = child.Attributes["summary"].Value;
                        XmlAttribute att = child.Attributes["holdType"];
                        if (att != null)
                        {
                            // Type.GetType returns null for a name it cannot resolve, so HoldType
                            // can be null even when the attribute is present.
                            configControl.HoldType = Type.GetType(att.Value);
                        }
                        _Controls.Add(configControl);
                        break;
                    case "remove":
                        _Controls.Remove(child.Attributes["controlName"].Value);
                        break;
                    case "clear":
                        _Controls.Clear();
                        break;
                    default:
                        break;
                }
            }
        }
    }

}
