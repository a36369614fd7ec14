/*
 * Writes a breadcrumb trail of links from the root category down to the category named by Path.
 * ConstructPath walks from Path up through parent paths, pushing one anchor per category onto the
 * crumbs stack so the topmost level ends up on top. Render then pops them, writing the outermost
 * first with separators between them. Render empties the shared stack, so each built trail is
 * written once.
 */
using Cysania.FileSystem;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Cysania.UI.Controls
{
	public class SiteMapPath : System.Web.UI.WebControls.Literal
	{
		protected HtmlAnchor anchor;
		
		protected Stack crumbs = new Stack();

		protected override void CreateChildControls() 
		{
			ConstructPath();
		}

		/// <summary>
		/// Also leaves the new anchor in the anchor field, which thus holds the last one created.
		/// </summary>
		protected Control GetAnchor(string innerText, string href) 
		{
			anchor = new HtmlAnchor();
			anchor.InnerHtml = innerText;
			anchor.HRef = href;
			return anchor;
		}

		protected virtual void ConstructPath()
		{
			if(string.IsNullOrEmpty(this.Path)) return;
			string path = this.Path;
			Cysania.FileSystem.Category catalog = null;
			while(path != "/")
			{
				catalog = CategoryController.GetCategory(path);
				// An unknown category ends the walk early; crumbs already pushed stay and are
				// still rendered.
				if(catalog == null) return;
				crumbs.Push(GetAnchor(catalog.Name, catalog.Url));
				path = Cysania.FileSystem.Path.GetParentPath(path);

			}
			// 0 adds the root category on top. A value N above 0 leaves the root out and pops N-1
			// of the highest remaining levels: N=1 drops only the root, and N=3 also drops the two
			// levels below it.
			if(this.ParentLevelsNonDisplayed == 0)
			{
				catalog = CategoryController.GetCategory("/");
				crumbs.Push(GetAnchor(catalog.Name, catalog.Url));
			}
			else if(this.ParentLevelsNonDisplayed > 0)
			{
				for (int i = 0; i< this.ParentLevelsNonDisplayed - 1; i++)
				{
					crumbs.Pop();
				}
			}
		}

		protected override void Render(System.Web.UI.HtmlTextWriter writer) 
		{
			while(crumbs.Count > 0)
			{
				HtmlAnchor a = (HtmlAnchor)crumbs.Pop();
				// The title keeps the full name before shortening. Only links followed by another
				// are cut, so a 20-character name becomes its first 15 characters plus "..." while
				// the last link stays whole.
				a.Title = a.InnerHtml;
				if (crumbs.Count>0 && a.InnerHtml.Length > 15)
					a.InnerHtml=a.InnerHtml.Substring (0,15)+"...";
				a.RenderControl(writer);
				if(crumbs.Count > 0) 
					writer.Write("&nbsp;>&nbsp;");
			}
		}
		
		#region properties:

		[Bindable(true), Category("Data"), DefaultValue(""), Description("当前页路径")]
		public virtual string Path
		{
			get
			{
				object path = this.ViewState ["Path"];
				HttpContext context;
				if(path != null)
				{
					//我们认为：如果ViewState有值，就以ViewState中的为准，QueryString和此都没值，就返回null。
					return (string)path;
				}
				else
				{
					context = HttpContext.Current;
					path = context.Request.QueryString ["path"];
					if (path != null)
					{
						path = Cysania.FileSystem.Path.CheckRepairPath((string)path);//丢弃无效的字符
						this.ViewState ["Path"] = path;//将Path放入ViewState中
						return (string)path;
					}
				}
				return null;
			}
			set
			{
				this.ViewState ["Path"] = Cysania.FileSystem.Path.CheckRepairPath(value);//丢弃无效字符
			}
		}

		[Bindable(true), Category("Data"), DefaultValue(""), Description("有几个父级不显示；默认为0，即显示所有的父级。")]
		public virtual int ParentLevelsNonDisplayed
		{
			get
			{
				object levels = this.ViewState ["ParentLevelsNonDisplayed"];
				if(levels != null)
				{
					return (int)levels;
				}
				return 0;
			}
			set
			{
				this.ViewState ["ParentLevelsNonDisplayed"] = value;
			}
		}
		#endregion
	}
}
