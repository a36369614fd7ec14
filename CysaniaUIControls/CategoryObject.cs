/*
 * Gives page code a category path and the category it names. Path prefers ViewState, else cleans
 * the "path" query value with CheckRepairPath and caches it; CurrentCategory loads the category
 * once per control and reuses it.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Cysania.FileSystem;

namespace Cysania.UI.Controls
{
	[ToolboxData("<{0}:CategoryObject runat=server></{0}:CategoryObject>"), DefaultProperty("Text")]
	public class CategoryObject : System.Web.UI.Control
	{
		#region properties:
		
		[Bindable(true), Category("Data"), DefaultValue(""), Description("栏目路径")]
		public virtual string Path
		{
			get
			{
				object path = ViewState ["Path"];
				if(path != null)
				{
					//我们认为：如果ViewState有值，就以ViewState中的为准，QueryString和此都没值，就返回null。
					return (string)path;
				}
				else
				{
					path = this.Context.Request.QueryString ["path"];
					if (path != null)
					{
						path = Cysania.FileSystem.Path.CheckRepairPath((string)path);//丢弃无效的字符
						ViewState ["Path"] = path;//将Path放入ViewState中
						return (string)path;
					}
				}
				return null;
			}
			set
			{
				ViewState ["Path"] = Cysania.FileSystem.Path.CheckRepairPath(value);//丢弃无效字符
			}
		}
		

		public virtual Cysania.FileSystem.Category CurrentCategory
		{
			
			get
			{
				// Only a successful load is kept: with no Path this returns null and tries again
				// on the next read.
				if(this._CurrentCategory == null)
				{
					if(this.Path != null)
					{
						this._CurrentCategory = CategoryController.GetCategory(this.Path);
					}
				}
				
				return this._CurrentCategory;
			}
		}
		
		private Cysania.FileSystem.Category _CurrentCategory = null;

		#endregion
	}
}
