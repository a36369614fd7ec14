/*
 * Builds and reads back a custom property editor made of a label, a text box holding a file
 * address and four file-picker buttons. Constructor takes the label text from the first child of
 * the setting node's first child and fills the text box with the current value. GetValue later
 * finds the text box by its position in the returned container, so the order in which controls are
 * added must stay as it is.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;

namespace Cysania.Custom.CustomPropertyControl
{
    public class CPCInsertFile: ICustomPropertyControl
    {
        public object GetValue(Control control)
        {
            // Position 1 holds the text box because the label is added first; if another control
            // sits there the cast throws rather than yielding null.
            TextBox tb = (TextBox)control.Controls[1];
            if (tb == null)
                return null;
            return tb.Text;
        }

        public Control Constructor(XmlNode node, string value)
        {
            XmlNode controlNode = node.FirstChild;
            XmlNode labelNode = controlNode.ChildNodes[0];

            // Throws if the label node has no text attribute.
            string labelText = labelNode.Attributes["text"].Value;

            PanelNamingContainer pnc = new PanelNamingContainer();
            Literal label = new Literal();
            label.Text = labelText;

            TextBox tBox = new TextBox();
            // Every button refers to this ID through FileUrlControlID, so the ID and the buttons'
            // setting must change together.
            tBox.ID = "tbInsertFile";
            tBox.Columns = 50;
            if (!string.IsNullOrEmpty(value))
            {
                tBox.Text = value;
            }
            InsertFileButton image = new InsertFileButton();
            image.FileUrlControlID = tBox.ID;
            image.ManageName = "image";
            image.CssClass = "insertImage";

            InsertFileButton flash = new InsertFileButton();
            flash.FileUrlControlID = tBox.ID;
            flash.ManageName = "flash";
            flash.CssClass = "insertSwf";

            InsertFileButton media = new InsertFileButton();
            media.FileUrlControlID = tBox.ID;
            media.ManageName = "media";
            media.CssClass = "insertmedia";

            InsertFileButton file = new InsertFileButton();
            file.FileUrlControlID = tBox.ID;
            file.ManageName = "otherFile";
            file.CssClass = "insertfile";

            pnc.Controls.Add(label);
            pnc.Controls.Add(tBox);
            pnc.Controls.Add(image);
            pnc.Controls.Add(flash);
            pnc.Controls.Add(media);
            pnc.Controls.Add(file);

            return pnc;
        }
    }
}
