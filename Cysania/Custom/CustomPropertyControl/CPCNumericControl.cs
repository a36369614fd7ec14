/*
 * Builds an editable number field for a custom property and reads its value back. Constructor
 * takes a label text and a minimum and maximum from the configuration node and returns a panel
 * holding a literal, a text box and a range validator, in that order. GetValue relies on that
 * order and parses the text box's text as a double.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Xml;

namespace Cysania.Custom.CustomPropertyControl
{
    public class CPCNumericControl : ICustomPropertyControl
    {
        #region ICustomPropertyControl 成员

        public object GetValue(Control control)
        {
            // Index 1 is the text box because Constructor adds the literal first; changing the add
            // order makes this cast fail.
            TextBox tb = (TextBox)control.Controls[1];
            if (tb == null)
                return double.NaN;
            double number;
            // When parsing fails the out value is 0, so empty or non-numeric text returns 0, not
            // NaN.
            double.TryParse(tb.Text, out number);
            return number;
        }

        /// <summary>
        /// 构造控件
        /// </summary>
        /// <param name="node">控件配置节点</param>
        /// <param name="value"></param>
        /// <returns></returns>
        public Control Constructor(XmlNode node, string value)
        {
            // The first child's child 0 must carry a "text" attribute and child 1 must carry
            // "MinimumValue" and "MaximumValue".
            XmlNode childNode = node.FirstChild;
            XmlNode literalNode = childNode.ChildNodes[0];
            XmlNode rangeNode = childNode.ChildNodes[1];

            PanelNamingContainer panel = new PanelNamingContainer();

            Literal literal = new Literal();
            literal.Text = literalNode.Attributes["text"].Value;


            TextBox tb = new TextBox();
            tb.ID = "tbNumericControl";
            if (!string.IsNullOrEmpty(value))
            {
                tb.Text = value;
            }

            RangeValidator rv = new RangeValidator();
            rv.ErrorMessage = "该文本框只能输入数字并且要小于" + rangeNode.Attributes["MaximumValue"].Value + "大于" + rangeNode.Attributes["MinimumValue"].Value;
            rv.ControlToValidate = tb.ID;
            rv.MinimumValue = rangeNode.Attributes["MinimumValue"].Value;
            rv.MaximumValue = rangeNode.Attributes["MaximumValue"].Value;
            // With Double comparison, both range attributes must parse as numbers, such as "0" and
            // "100".
            rv.Type = ValidationDataType.Double;

            panel.Controls.Add(literal);
            panel.Controls.Add(tb);
            panel.Controls.Add(rv);

            return panel;
        }

        #endregion
    }
}
