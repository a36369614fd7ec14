/*
 * Adds a document name, a page number, and the document and page they select to the inherited
 * category path. The document loads on first read once Path and DocumentName are both known.
 * CurrentPage then picks either the document itself or one of its sub-pages from PageIndex, and
 * both results are cached per control.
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
using System.Collections.Generic;

namespace Cysania.UI.Controls
{
	[ToolboxData("<{0}:DocumentObject runat=server></{0}:DocumentObject>"), DefaultProperty("Text")]
	public class DocumentObject : Cysania.UI.Controls.CategoryObject
	{
		private Cysania.FileSystem.Document _CurrentDocument = null;
		
		private Cysania.FileSystem.Page _CurrentPage = null;
		#region properties:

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

		[Bindable(true), Category("data"), DefaultValue("0"), Description("子页索引")]
		public virtual int PageIndex
		{
			get
			{
				object index = ViewState ["PageNum"];
				int pageNum;
				if(index != null)
				{
					return int.Parse(index.ToString());
				}
				else
				{
					// The query value is not stored in ViewState and does not pass through the
					// setter's range check; a non-numeric value gives 0 because TryParse sets
					// pageNum to 0 on failure.
					index = Context.Request.QueryString ["PageNum"];
					if(index != null)
					{
						int.TryParse(index.ToString(), out pageNum);
						return pageNum;
					}
				}
				return 0;
			}
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentOutOfRangeException("value");
				}
				ViewState ["PageNum"] = value;
			}
		}

		public Cysania.FileSystem.Document CurrentDocument
		{
			get
			{
				if(this._CurrentDocument == null)
				{
					if(this.Path != null && DocumentName != null)
					{
						this._CurrentDocument = DocumentController.GetDocument(this.Path, DocumentName);
					}
				}
				
				return this._CurrentDocument;
			}
		}
		
		public Cysania.FileSystem.Page CurrentPage
		{
			get
			{
				if(this._CurrentPage == null)
				{
					// Page numbers 0 and 1 mean the document itself; 2 maps to sub-page 0, 3 to
					// sub-page 1, and so on.
					if(this.PageIndex > 1)//PageNum从2开始是子页
					{
						Cysania.FileSystem.PageCollection pages = this.CurrentDocument.GetPages();
						this._CurrentPage = pages[PageIndex - 2];//子页索引从第二个开始
					}
					else//PageIndex<=1 则取父文档
					{
						// The document's content is copied into a new Page so callers get the same
						// type in both cases.
						this._CurrentPage = new Cysania.FileSystem.Page();
						this.CurrentDocument.CopyTo(this._CurrentPage);
					}
				}
				return this._CurrentPage;
			}
		}

		#endregion
	}
}
