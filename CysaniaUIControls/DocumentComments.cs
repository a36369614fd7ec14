/*
 * Shows one page of a document's comments through the repeater base. The column path and the
 * document name come from view state, or else from the query string. CreateChildControls does
 * nothing unless both are present; otherwise it loads the document, fetches one page of comments
 * and binds them. When PagerID names a sibling control, that pager supplies the page index to
 * fetch and receives the page size, a URL pattern and the total count. The pager's index therefore
 * overrides any PageIndex set on this control.
 */
using System;
using System.Web.Security;
using Cysania.FileSystem;
using System.ComponentModel;
using System.Web.UI.WebControls;

namespace Cysania.UI.Controls
{
	/// <summary>
	/// DocumentComments 的摘要说明。
	/// </summary>
    public class DocumentComments : RepeaterWraper
    {
		/// <summary>
		/// 记录总数
		/// </summary>
        public virtual int TotalRecords
        {
			get
            {
                // The count is written only by CreateChildControls, so reads before it has run
                // return 0.
                object o=ViewState["TotalRecords"];
                if(o!=null)
                    return (int)o;
                return 0;
            }
        }

		/// <summary>
		/// 栏目路径
		/// </summary>
        [Category("Data"),
         DefaultValue(""),
        Description("栏目路径"),
        Bindable(true),]
        public virtual string Path
        {
            get
            {
                object o=ViewState["Path"];
                if(o!=null)
                    return (string)o;
                else
                {
                    // Falls back to the "path" query value and caches it repaired, so later reads
                    // return the same path.
                    o=Context.Request.QueryString["path"];
                    if(o!=null)
                    {
                        ViewState["Path"]=o=Cysania.FileSystem.Path.CheckRepairPath((string)o);
                        return (string)o;
                    }
                    else
                        return null;
                }
            }
            set
            {
                // The setter repairs the value the same way the query-string fallback does, so
                // both routes store the same form of path.
                ViewState["Path"]=Cysania.FileSystem.Path.CheckRepairPath(value);
            }
        }

		/// <summary>
		/// 文档名称
		/// </summary>
        [Category("Data"),
         DefaultValue(""),
        Description("文档名称"),
        Bindable(true),]
        public virtual string DocumentName
        {
            get
            {
                object o=ViewState["DocumentName"];
                if(o!=null)
                    return (string)o;
                else
                {
                    // Unlike Path, the name taken from the query string is cached exactly as
                    // given, with no repair.
                    o=Context.Request.QueryString["DocumentName"];
                    if(o!=null)
                    {
                        ViewState["DocumentName"]=o;
                        return (string)o;
                    }
                    else
                        return null;
                }
            }
            set
            {
                ViewState["DocumentName"]=value;
            }
        }

		/// <summary>
		/// 每也评论数
		/// </summary>
        [Category("分页"),
        DefaultValue("30"),
        Description("页记录数"),
        Bindable(true),]
        public virtual int PageSize
        {
            get
            {
                object o=ViewState["PageSize"];
                if(o!=null)
                    return (int)o;
                else
                    return 30;
            }
            set
            {
                // Zero and negative sizes are rejected because the value goes straight to
                // GetComments and to the pager.
                if(value<=0)
                    throw new ArgumentOutOfRangeException("value");
                ViewState["PageSize"]=value;
            }
        }

		/// <summary>
		/// 当前页索引
		/// </summary>
        [Category("分页"),
        DefaultValue("0"),
        Description("当前页索引"),
        Bindable(true),]
        public virtual int PageIndex
        {
            get
            {
                object o=ViewState["PageIndex"];
                if(o!=null)
                    return (int)o;
                else
                    return 0;
            }
            set
            {
                // Page indexes are 0-based, so 0 is the first page and only negatives are refused.
                if(value<0)
                    throw new ArgumentOutOfRangeException("value");
                ViewState["PageIndex"]=value;
            }
        }

		/// <summary>
		/// 分页控件的ID
		/// </summary>
        [Category("分页"),
        DefaultValue(""),
        Description("分页控件ID"),
        Bindable(true),]
        public virtual string PagerID
        {
            get
            {
                object o=ViewState["PagerID"];
                if(o!=null)
                    return (string)o;
                else
                    return null;
            }
            set
            {
                ViewState["PagerID"]=value;
            }
        }

		/// <summary>
		/// 重写累CreateChildControls方法，以实现评论的显示
		/// </summary>
        protected override void CreateChildControls()
        {
            // With either key missing the method returns before clearing, so any earlier children
            // stay in place and nothing is bound.
            if(string.IsNullOrEmpty(Path)||string.IsNullOrEmpty(DocumentName))
                return;
            this.Controls.Clear();
            IPagedControl pagerControl=null;
            Document doc=DocumentController.GetDocument(Path,DocumentName);
            if(!string.IsNullOrEmpty(PagerID))
            {
                // The pager must sit in the parent's naming container and implement IPagedControl
                // for this cast to succeed.
                pagerControl=(IPagedControl)Parent.FindControl(PagerID);
                // Copying the pager's index before the fetch means the page chosen on the pager,
                // for example from its URL, decides which comments load.
                PageIndex=pagerControl.PageIndex;
                pagerControl.PageSize=PageSize;
                // Example: with ApplicationPath "/app/", Path "news/" and DocumentName "a", the
                // pattern is "/app/news/a_ci_{0}.aspx". With HyperLinkNumericPager, {0} becomes
                // the 1-based page number.
                pagerControl.UrlPattern = Globals.ApplicationPath + Path + DocumentName +"_ci_{0}.aspx" ;
            }
            CommentSet comments=doc.GetComments(PageIndex,PageSize);
            if(pagerControl!=null)
                pagerControl.TotalRecords=comments.TotalRecords;
            // Storing the count lets TotalRecords report it even when no pager is attached.
            ViewState["TotalRecords"]=comments.TotalRecords;
            DataSource=comments.Comments;
          	
            // Binding creates the items through RepeaterWraper, which also handles an empty
            // comment list through its none template.
            this.DataBind();
        }
    }
}
