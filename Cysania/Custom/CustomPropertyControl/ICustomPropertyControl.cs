/*
 * Builds a control from XML and a value, and reads its value back.
 */
using System;
using System.Web.UI;
using System.Xml;

namespace Cysania.Custom.CustomPropertyControl
{
	public interface ICustomPropertyControl
	{
		Control Constructor(XmlNode node,string controlValue);
		Object GetValue(Control control);
	}
}
