/*
 * Lists a document as a sequence of pages, the document itself first and its sub-pages after it,
 * and can drive a pager control that shows one page per step. CreateChildControls loads the
 * document from Path and DocumentName, copies it into a leading root page, records the count for
 * Count, configures the pager named by PagerID if there is one, and binds the list. SelectIndex
 * turns the 1-based pagenum query value into the 0-based position in that list.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Cysania.FileSystem;

namespace Cysania.UI.Controls
{
	public class DocumentPages : RepeaterWraper
	{
		#region properties:
		/// <summary>
		/// Zero until a document with at least one sub-page has been bound.
		/// </summary>
		public virtual int Count
		{
			get
			{
				object count = this.ViewState ["Count"];
				if (count != null)
					return (int)count;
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
					//我们认为：如果ViewState有值，就以ViewState中的为准，请求参数和此都没值，就返回null。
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

		[Bindable(true), Category("Data"), DefaultValue("-1"), Description("选中的索引行")]
		public override int SelectIndex
		{
			get
			{
				int index = base.SelectIndex;
				// pagenum is 1-based; pagenum=3 gives index 2. A missing or non-numeric value
				// gives 0.
				if(index == (-1))//如果为-1，就从PageNum参数中获取，如果没有默认为0；
				{
					int pageNum;
					if(int.TryParse(this.Context.Request.QueryString ["pagenum"], out pageNum))
					{
						index = pageNum - 1;
					}
					else
					{
						index = 0;
					}
					base.SelectIndex = index;//同时更新属性
				}
				return index;
			}
			set
			{
				base.SelectIndex = value;//同时更新属性
			}
		}

		[Bindable(true), Category("Data"), DefaultValue(""), Description("文档名称")]
		public virtual string DocumentName
		{
			get
			{
				object name = this.ViewState ["DocumentName"];
				if(name != null)
				{
					//我们认为：如果ViewState有值，就以ViewState中的为准，请求参数和此都没值，就返回null。
					return (string)name;
				}
				else
				{
					name = this.Context.Request.QueryString ["DocumentName"];
					if (name != null)
					{
						this.ViewState ["DocumentName"] = name;//将DocumentName放入ViewState中
						return (string)name;
					}
				}
				return null;
			}
			set
			{
				this.ViewState ["DocumentName"] = value;
			}
		}

		[Bindable(true), Category("分页"), DefaultValue(""), Description("分页控件ID")]
		public virtual string PagerID
		{
			get
			{
				object id = this.ViewState ["PagerID"];
				if(id != null)
				{
					return (string)id;
				}
				return null;
			}
			set
			{
				this.ViewState ["PagerID"] = value;
			}
		}
		#endregion

		#region virutal methods:

		protected override void CreateChildControls()
		{
			if(string.IsNullOrEmpty(this.Path) || string.IsNullOrEmpty(this.DocumentName)) return;
			
			this.Controls.Clear();

			IPagedControl pc = null;

			Cysania.FileSystem.Page rootpage = new Cysania.FileSystem.Page();//给父虚文档创建父子页，用于页面输出
			Document doc = DocumentController.GetDocument(this.Path, this.DocumentName);
			PageCollection pages = doc.GetPages();//取得子页
			// A document without sub-pages binds nothing, so no list or pager is produced for
			// single-page documents.
			if(pages.Count == 0) return;

			doc.CopyTo(rootpage);
			rootpage.Url = doc.Url;
			// Putting the root page first makes list position match SelectIndex: two sub-pages
			// give three items, with index 0 the document and 1 and 2 the sub-pages.
			pages.Insert(0, rootpage);
			
			this.ViewState ["Count"] = pages.Count;//保存查询到总数；

			if(!string.IsNullOrEmpty(this.PagerID))//如果设置了分页控件ID，就读取它
			{
				// The pager is looked up in the parent's naming container and must implement
				// IPagedControl, or the cast below throws.
				if(this.Parent.FindControl(this.PagerID) == null) throw new Exception("指定的分页控件不存在；");
				pc = (IPagedControl)this.Parent.FindControl(this.PagerID);
				// Both count from 0, so the pager marks the page being shown.
				pc.PageIndex = this.SelectIndex;
				// One item per page, so TotalRecords equals the number of pages.
				pc.PageSize = 1;
				pc.TotalRecords = pages.Count;
				// For Path "/news/" and DocumentName "intro" this gives ApplicationPath followed
				// by "/news/intro_pn_{0}.aspx".
				pc.UrlPattern = String.Concat(Globals.ApplicationPath, this.Path, this.DocumentName, "_pn_{0}.aspx");
				if(pc is HyperLinkNumericPager)//如果是HyperLinkNumericPager控件，就显示相应个数个分页标签。
				{
					HyperLinkNumericPager hpc = (HyperLinkNumericPager)pc;
					// One numbered link per page.
					hpc.PageButtonCount = this.Count;
				}
			}
			this.DataSource = pages;
			this.DataBind();//与Data绑定
		}

		#endregion
	}

}
