/*
 * Lists one page of documents in a column and binds them through the repeater base, optionally
 * marking one document as selected. Path, type filter, paging, sort and selection settings live in
 * view state. Path, type name and selected name fall back to the query string when unset. OnLoad
 * does the work after the base load: it skips when a data source was already assigned or no path
 * is known. Otherwise it syncs with an optional sibling pager, picks one of three GetDocuments
 * overloads according to the type filter, and sets SelectIndex for a matching name before binding.
 */
using System;
using System.Web.Security;
using Cysania.FileSystem;
using System.ComponentModel;
using System.Web.UI.WebControls;

namespace Cysania.UI.Controls
{
	/// <summary>
	/// DocumentsRepeater 的摘要说明。
	/// </summary>
    public class DocumentsRepeater : RepeaterWraper
    {
		/// <summary>
		/// 文档总数
		/// </summary>
        public virtual int TotalRecords
        {
			get
            {
                // Written only by OnLoad, so this returns 0 until the control has loaded data.
                object o=ViewState["TotalRecords"];
                if(o!=null)
                    return (int)o;
                return 0;
            }
        }

		/// <summary>
		/// 栏目路径
		/// </summary>
        [DefaultValue(""),
         Bindable(true),
        Category("Data"),
        Description("栏目路径")]
        public virtual string Path
        {
            get
            {
                object o=ViewState["Path"];
                if(o!=null)
                    return (string)o;
                else
                {
                    // The query key is "path"; the value is repaired and cached, just as the
                    // setter would store it.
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
                ViewState["Path"]=Cysania.FileSystem.Path.CheckRepairPath(value);
            }
        }

		/// <summary>
		/// 文档类型
		/// </summary>
        [DefaultValue(""),
         Bindable(true),
        Category("Data"),
        Description("文档类型")]
        public virtual string TypeName
        {
            get
            {
                object o=ViewState["TypeName"];
                if(o!=null)
                    return (string)o;
                else
                {
                    // Cached exactly as given; a comma-separated value is split later in OnLoad.
                    o=Context.Request.QueryString["TypeName"];
                    if(o!=null)
                    {
                        ViewState["TypeName"]=o;
                        return (string)o;
                    }
                    else
                        return null;
                }
            }
            set
            {
                ViewState["TypeName"]=value;
            }
        }

		/// <summary>
		/// 每页文档数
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
                // Must be positive, because it is passed to GetDocuments and to the pager as the
                // page length.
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
                // 0-based; OnLoad overwrites it with the pager's index whenever PagerID is set.
                if(value<0)
                    throw new ArgumentOutOfRangeException("value");
                ViewState["PageIndex"]=value;
            }
        }

		/// <summary>
		/// 分页控件的ID
		/// </summary>
        [Category("Data"),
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
		/// 排序列
		/// </summary>
        [Category("排序"),
         DefaultValue(""),
        Description("按照文档的某个属性排序"),
        Bindable(true),]
        public Cysania.FileSystem.SortDocumentsBy SortBy
        {
            get
            {
                // When unset, documents sort by DisplayOrder.
                object o=ViewState["SortBy"];
                if(o!=null)
                    return (Cysania.FileSystem.SortDocumentsBy)o;
                else
                    return Cysania.FileSystem.SortDocumentsBy.DisplayOrder;
            }
            set
            {
                ViewState["SortBy"]=value;
            }
        }

		/// <summary>
		/// 排序类型
		/// </summary>
        [Category("排序"),
        DefaultValue(""),
        Description("排序类型"),
        Bindable(true),]
        public Cysania.FileSystem.SortOrder SortOrder
        {
            get
            {
                // When unset, the order is ascending.
                object o=ViewState["SortOrder"];
                if(o!=null)
                    return (Cysania.FileSystem.SortOrder)o;
                else
                    return Cysania.FileSystem.SortOrder.Ascending;
            }
            set
            {
                ViewState["SortOrder"]=value;
            }
        }

		/// <summary>
		/// 选中的行
		/// </summary>
        [Category("Data"),
         DefaultValue(""),
        Description("选中的文档名称"),
        Bindable(true),]
        public virtual string SelectDocumentName
        {
            get
            {
                object o=ViewState["SelectDocumentName"];
                if(o!=null)
                    return (string)o;
                else
                {
                    // This reads the same "DocumentName" key that names a current document, so a
                    // listing shown beside a document highlights it unless a name is set
                    // explicitly.
                    o=this.Context.Request.QueryString["DocumentName"];
                    if(o!=null)
                    {
                        ViewState["SelectDocumentName"]=o;
                        return o.ToString();
                    }
                    else
                        return null;
                }
            }
            set
            {
                ViewState["SelectDocumentName"]=value;
            }
        }

        /// <summary>
        /// <para>Overrides the base <see langword="System.Web.UI.Control.OnLoad"/>
        ///    method to create child controls (List entries, etc).</para>
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // The base call runs first so Load handlers can assign a DataSource, which makes the
            // next check skip the fetch.
            base.OnLoad(e);
            // A data source supplied by page code takes precedence; this control then neither
            // fetches nor binds.
            if(this.DataSource!=null)
                return;
            if(string.IsNullOrEmpty(Path))
            {
                return;
            }
            this.Controls.Clear();
            IPagedControl pagerControl=null;
            if(!string.IsNullOrEmpty(PagerID))
            {
                // A missing pager raises a descriptive exception here instead of failing at the
                // cast.
                if(this.Parent.FindControl(PagerID)==null)
                    throw new Exception("指定的分页控件不存在；");
                pagerControl=(IPagedControl)Parent.FindControl(PagerID);
                PageIndex=pagerControl.PageIndex;
                pagerControl.PageSize=PageSize;
                // Example: Path "news/" yields ApplicationPath + "news/default_{0}.aspx", where
                // {0} is filled with the page number.
                pagerControl.UrlPattern = Globals.ApplicationPath + Path + "default_{0}.aspx" ;
            }
            DocumentSet docs;
            // An empty TypeName means no type filter.
            if (string.IsNullOrEmpty(TypeName))
            {
                docs=DocumentController.GetDocuments(Path,PageIndex,PageSize, SortBy, SortOrder);
            }
            else
            {
                // The split is count-based and does not trim. "article" alone uses the single-name
                // overload with the original string. "article, image" yields "article" and "
                // image" and goes to the array overload.
                string[] typeNames = TypeName.Split(',');
                if(typeNames.Length==1)
                    docs=DocumentController.GetDocuments(Path,TypeName,PageIndex,PageSize, SortBy, SortOrder);
                else
                    docs = DocumentController.GetDocuments(Path, typeNames, PageIndex, PageSize, SortBy, SortOrder);
            }
            if(pagerControl!=null)
                pagerControl.TotalRecords=docs.TotalRecords;
            ViewState["TotalRecords"]=docs.TotalRecords;
            if(SelectDocumentName!=null)
            {
                // The comparison ignores case by lowercasing both sides. The loop does not stop at
                // a match, so with repeated names the last one wins. The index is relative to the
                // current page only, and RepeaterWraper compares it with each item's ItemIndex.
                for(int i=0;i<docs.Documents.Count;i++)
                {
                    if(docs.Documents[i].Name.ToLower()==SelectDocumentName.ToLower())
                    {
                        SelectIndex=i;
                    }
                }
            }
            DataSource=docs.Documents;
            this.DataBind();
        }
    }
}
