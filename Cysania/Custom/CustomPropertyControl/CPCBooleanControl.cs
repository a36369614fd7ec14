/*
 * Builds a checkbox inside a panel from an XML definition and an optional stored string, and reads
 * the checked state back from that panel; GetValue relies on the checkbox being the panel's first
 * child, as Constructor adds it.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;

namespace Cysania.Custom.CustomPropertyControl
{
    public class CPCBooleanControl : ICustomPropertyControl
    {
        public object GetValue(Control control)
        {
            CheckBox c = (CheckBox)control.Controls[0];
            return c.Checked;
        }
        public Control Constructor(XmlNode node, string value)
        {
            XmlNode innarNode = node.FirstChild;

            XmlNode ruleNode = innarNode.ChildNodes[0];
            XmlAttribute promptText = ruleNode.Attributes["text"];

            Panel controlPanel = new Panel();
            CheckBox control = new CheckBox();
            if (promptText != null)
                control.Text = promptText.Value;

            if (!string.IsNullOrEmpty(value))
            {
                bool outValue;
                // A value that does not parse, such as "yes", leaves outValue false, so the box
                // starts unchecked.
                bool.TryParse(value.ToLower(), out outValue);
                control.Checked = outValue;
            }

            controlPanel.Controls.Add(control);
            return controlPanel;
        }
    }
}
