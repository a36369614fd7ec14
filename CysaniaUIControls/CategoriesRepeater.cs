/*
 * Shows the direct child categories of a category path in a repeater and marks the child that the
 * selected path falls under. CreateChildControls reads Path, loads its children, stores their
 * count in ViewState for TotalRecords, sets SelectIndex from SelectPath and then binds the
 * collection. Both path properties prefer ViewState; otherwise they take the query string value,
 * clean it with CheckRepairPath and cache it in ViewState.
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
	public class CategoriesRepeater : RepeaterWraper
	{
		#region properties:
		/// <summary>
		/// Zero until CreateChildControls has run with a non-empty Path.
		/// </summary>
		public virtual int TotalRecords
		{
			get
			{
				object count = this.ViewState ["TotalRecords"];
				if (count != null)
				{
					return (int)count;
				}
				return 0;
			}
		}

		[Bindable(true), Category("Data"), DefaultValue(""), Description("栏目路径")]
		public virtual string Path
		{
			get
			{
				object path = this.ViewState ["Path"];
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

		[Bindable(true), Category("Data"), DefaultValue(""), Description("选中的栏目路径")]
		public virtual string SelectPath
		{
			get
			{
				object path = this.ViewState ["SelectPath"];
				if(path != null)
				{
					//我们认为：如果ViewState有值，就以ViewState中的为准，QueryString和此都没值，就返回null。
					return (string)path;
				}
				else
				{
					// Query string keys are matched without regard to case, so unless set this
					// starts out with the same value as Path.
					path = this.Context.Request.QueryString ["Path"];
					if (path != null)
					{
						path = Cysania.FileSystem.Path.CheckRepairPath((string)path);//丢弃无效的字符
						this.ViewState ["SelectPath"] = path;//将Path放入ViewState中
						return path.ToString();
					}
				}
				return null;
			}
			set
			{
				this.ViewState ["SelectPath"] = Cysania.FileSystem.Path.CheckRepairPath(value);//丢弃无效字符
			}
		}
		#endregion

		#region virutal methods:

		protected override void CreateChildControls()
		{
			// With no path nothing is cleared or bound, and TotalRecords keeps its last stored
			// value.
			if(string.IsNullOrEmpty(this.Path)) return;
			Controls.Clear();
			CategoryCollection categories = CategoryController.GetChildCategories(this.Path);
			this.ViewState ["TotalRecords"] = categories.Count;//保存查询到总数；
			if(this.SelectPath != null)
			{
				// The loop does not stop at a match, so if several child paths are prefixes of
				// SelectPath, ignoring case, the last one is selected.
				for(int i=0; i<categories.Count; i++)
				{
					if(this.SelectPath.StartsWith(categories[i].Path, true, null))
					{
						this.SelectIndex = i;
					}
				}
			}
			this.DataSource = categories;
			this.DataBind();
		}

		#endregion
	}

}
