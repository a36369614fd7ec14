/*
 * Builds and reads back a date editor for a custom property. Constructor turns an XML description
 * and a stored value into a container holding a label, a text box and a date range validator, in
 * that order. GetValue is later handed that same container and reads the date from its second
 * child, so both methods rely on that child order.
 */
using System;
using System.Xml;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace Cysania.Custom.CustomPropertyControl
{
    /// <summary>
    /// 自定义属性日期控件
    /// 请参考相关文档
    /// </summary>
    public class CPCDateControl : ICustomPropertyControl
    {
        #region ICustomPropertyControl 成员

        public object GetValue(System.Web.UI.Control control)
        {
            // Index 1 is the TextBox because Constructor adds the Literal first and the
            // RangeValidator last.
            TextBox txtDateControl = (TextBox)control.Controls[1];
            if (txtDateControl == null)
                return DateTime.MinValue;
            DateTime result;
            // The return value of TryParse is ignored: for empty or unparsable text, result is
            // DateTime.MinValue, so a blank box reads back as MinValue rather than failing.
            DateTime.TryParse(txtDateControl.Text, out result);
            return result;
        }

        public Control Constructor(System.Xml.XmlNode node, string value)
        {
            XmlNode childNode = node.FirstChild;
            XmlNode literalNode = childNode.ChildNodes[0];
            XmlNode textBoxNode = childNode.ChildNodes[1];
            PanelNamingContainer propertyControlPrefix = new PanelNamingContainer();
            Literal ltPropertyName = new Literal();
            ltPropertyName.Text = literalNode.Attributes["text"].Value;

            TextBox tbPropertyControl = new TextBox();
            tbPropertyControl.ID = "tbDateControl";
            if (!string.IsNullOrEmpty(value))
            {
                // The stored value is parsed and shown as a culture short date; for example, a
                // stored date with a time part appears in the box without its time.
                tbPropertyControl.Text = DateTime.Parse(value).ToShortDateString();
            }

            RangeValidator rvPropertyControl = new RangeValidator();
            rvPropertyControl.ErrorMessage = "该文本框只能输入日期并且要大于" + textBoxNode.Attributes["MinimumValue"].Value + "小于" + textBoxNode.Attributes["MaximumValue"].Value;
            rvPropertyControl.ControlToValidate = tbPropertyControl.ID;
            rvPropertyControl.MinimumValue = textBoxNode.Attributes["MinimumValue"].Value;
            rvPropertyControl.MaximumValue = textBoxNode.Attributes["MaximumValue"].Value;
            rvPropertyControl.Type = ValidationDataType.Date;

            propertyControlPrefix.Controls.Add(ltPropertyName);
            propertyControlPrefix.Controls.Add(tbPropertyControl);
            propertyControlPrefix.Controls.Add(rvPropertyControl);
            return propertyControlPrefix;
        }

        #endregion
    }
}
