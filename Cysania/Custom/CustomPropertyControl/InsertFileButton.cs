/*
 * Renders a plain button that opens the file manager page in a 560 by 540 popup. The query carries
 * ManageName and the client ID of the control named by FileUrlControlID, which is looked up in
 * this button's naming container, so that ID must resolve there when the page renders.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace Cysania.Custom.CustomPropertyControl
{
    public class InsertFileButton : Control
    {
        private string _FileUrlControlID;
        private string _CssClass;
        private string _ManageName;

        /// <summary>
        /// 需要插入文件路径的控件
        /// </summary>
        public string FileUrlControlID
        {
            get { return _FileUrlControlID; }
            set { _FileUrlControlID = value; }
        }
        public string CssClass
        {
            get { return _CssClass; }
            set { _CssClass = value; }
        }

        public string ManageName
        {
            get { return _ManageName; }
            set { _ManageName = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"button\" class=\"" + CssClass + "\" onclick=\"javascript:window.open('" + Globals.ApplicationPath + "/HtmlEditorProviders/FileExplorer/FileManage.aspx?manageName=" + ManageName + "&openerControlID=" + NamingContainer.FindControl(FileUrlControlID).ClientID + "','','width=560,height=540');\" />");
        }
    }
}
