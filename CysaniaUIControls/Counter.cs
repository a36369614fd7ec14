/*
 * Counts a view of a document each time DocumentCounter renders and prints counts in place of
 * nested viewcounter tags. ViewCounterBuilder has the page parser turn child viewcounter tags, in
 * any letter case, into ViewCounter controls; each carries only a period type and draws nothing
 * itself. DocumentCounter's Render adds one view for its Path and DocumentName, then walks its
 * children in order, writing the count for each ViewCounter's period and rendering any other child
 * normally.
 */
using System;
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
	[DefaultProperty("Text"), ToolboxData("<{0}:DocumentCounter runat=server></{0}:DocumentCounter>")]
	[ControlBuilder(typeof(ViewCounterBuilder))]
	public class DocumentCounter : System.Web.UI.Control
	{
		[Bindable(true), Category("Data"), DefaultValue(""), Description("当前文档的父栏目路径")]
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
					HttpContext context = HttpContext.Current;
					path = context.Request.QueryString ["path"];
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

		[Bindable(true), Category("Data"), DefaultValue(""), Description("文档名称")]
		public virtual string DocumentName
		{
			get
			{
				object name = ViewState ["DocumentName"];
				if(name != null)
				{
					//我们认为：如果ViewState有值，就以ViewState中的为准，QueryString和此都没值，就返回null。
					return (string)name;
				}
				else
				{
					// Unlike Path, the document name is stored as given, without cleaning.
					name = this.Context.Request.QueryString ["DocumentName"];
					if (name != null)
					{
						ViewState ["DocumentName"] = name;//将DocumentName放入ViewState中
						return (string)name;
					}
				}
				return null;
			}
			set
			{
				ViewState ["DocumentName"] = value;
			}
		}

		#region virtual methods:

		protected override void Render(HtmlTextWriter output)
		{
			// The view is recorded before any count is read in the loop below, and it is recorded
			// even when there are no children.
			Counter.AddViewCount(this.Path, this.DocumentName);//无论是根文档还是根页面，都要计数
			if(this.HasControls())
			{
				foreach(System.Web.UI.Control ctl in this.Controls)
				{
					if(ctl is ViewCounter)
					{
						ViewCounter view = (ViewCounter)ctl;
						output.Write(Counter.GetViewCount(this.Path, this.DocumentName, view.Type));
					}
					else
					{
						ctl.RenderControl(output);
					}
				}
			}
		}

		#endregion
	}

	public class ViewCounter : System.Web.UI.Control
	{
		#region constructor:

		public ViewCounter()
		{
		}

		#endregion

		#region properties:

		[Bindable(true), Category("Data"), DefaultValue("Day"), Description("查看计数的时间段，默认值是一天")]
		public ViewCounterType Type
		{
			get
			{
				object type = ViewState ["ViewCounterType"];
				if(type != null)
				{
					return (ViewCounterType)ViewState ["ViewCounterType"];
				}
				return ViewCounterType.Day;//如果没有设置，默认统计日访问
			}
			set
			{
				ViewState ["ViewCounterType"] = value;
			}
		}

		#endregion

		#region virutal methods:

		/// <summary>
		/// Draws nothing; DocumentCounter writes the number where this tag stands.
		/// </summary>
		protected override void Render(HtmlTextWriter output)
		{
		}

		#endregion
	}

	internal class ViewCounterBuilder : ControlBuilder
	{

		#region virtual methods:
		
		public override System.Type GetChildControlType(string tagName, System.Collections.IDictionary attributes)
		{
			// Lowering the name first makes the match ignore case, so ViewCounter and viewcounter
			// both map here; any other tag name gets null.
			if(string.Compare(tagName.ToLower(), "viewcounter", false, System.Globalization.CultureInfo.InvariantCulture) == 0)
			{
				return typeof(ViewCounter);
			}
			return null;
		}

		#endregion
	}
}
