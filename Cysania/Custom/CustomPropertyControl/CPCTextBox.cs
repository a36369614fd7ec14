/*
 * Builds a Panel that holds a Literal label followed by a TextBox, using an XML definition and a
 * stored value, and later reads the typed text back from that Panel. Constructor expects the
 * node's first child to hold a value child with a "text" attribute, then a settings child with
 * optional columns, maxLength, rows and textMode attributes.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;

namespace Cysania.Custom.CustomPropertyControl
{
	public class CPCTextBox : ICustomPropertyControl
	{
		public object GetValue(Control control)
		{
			// Index 1 is the TextBox because Constructor adds the Literal first and the TextBox
			// second.
			TextBox tb = (TextBox) control.Controls[1];
			if(tb == null) return null;
			return tb.Text;
		}

		public Control Constructor(XmlNode node,string value)
		{
			XmlNode controlNode = node.FirstChild;
			XmlNode valueNode = controlNode.ChildNodes[0];
			XmlNode controlSetNode = controlNode.ChildNodes[1];
			
			XmlAttribute columnsAttribute = controlSetNode.Attributes["columns"];
			XmlAttribute maxLengthAttribute = controlSetNode.Attributes["maxLength"];
			XmlAttribute rowsAttribute = controlSetNode.Attributes["rows"];			
			XmlAttribute textModeAttribute = controlSetNode.Attributes["textMode"];

			Panel panel = new Panel();
			Literal literal = new Literal();
			literal.Text = valueNode.Attributes["text"].Value;
			TextBox tb = new TextBox();
			if(maxLengthAttribute != null) 
				tb.MaxLength = Globals.SafeInt(maxLengthAttribute.Value,0);
			if(textModeAttribute != null)
				tb.TextMode = (TextBoxMode)Enum.Parse(typeof(TextBoxMode),textModeAttribute.Value,false);
			if(rowsAttribute != null) 
				tb.Rows = Globals.SafeInt(rowsAttribute.Value,0);
			if(columnsAttribute != null) 
				tb.Columns = Globals.SafeInt(columnsAttribute.Value,0);
			// A null or empty value leaves the TextBox blank.
			if (!string.IsNullOrEmpty(value))
			{
				tb.Text = value;
			}
			panel.Controls.Add(literal);
			panel.Controls.Add(tb);
			return panel;
		}
	}
}
