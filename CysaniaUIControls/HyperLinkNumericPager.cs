/*
 * Renders a numeric pager built from hyperlinks: first, previous, a window of numbered page links,
 * next and last. CreateChildControls builds one link per page plus the four navigation links. It
 * takes every URL from CreatePagerURL, which uses UrlPattern when set and otherwise rewrites the
 * PageIndex query value of the current address. Render recomputes the page count from TotalRecords
 * and PageSize and outputs nothing for one page or fewer. The links capture the page count and
 * URLs current when they are created. Link numbers are 1-based, while PageIndex is 0-based.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Security.Permissions;
using System.Web.UI;
using System.Web.UI.WebControls;
using Cysania;

namespace Cysania.UI.Controls
{
	/// <summary>
	/// 用超链接实现的分页控件。
	/// </summary>
    public class HyperLinkNumericPager : Label, IPagedControl, INamingContainer
    {
        /// <summary>
        /// These links are created in CreateChildControls and then rendered one by one by the
        /// Render helpers rather than through the child collection.
        /// </summary>
        private HyperLink previousLink;
        private HyperLink nextLink;
        private HyperLink firstLink;
        private HyperLink lastLink;
        private HyperLink[] pagingHyperLinks;

		/// <summary>
		/// Set in OnInit; CreatePagerURL reads its CurrentUri when no UrlPattern is given.
		/// </summary>
		protected Context context =null;
        /// <summary>
        /// Any access to Controls first builds the links, so page code never sees an empty
        /// collection.
        /// </summary>
        public override ControlCollection Controls
        {
            get
            {
                EnsureChildControls();
                return base.Controls;
            }
        }
        [PermissionSet(SecurityAction.Demand, Name="FullTrust")]
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            context=Cysania.Context.GetCurrent;
        }

        protected override void CreateChildControls()
        {
            this.Controls.Clear();
            AddPageLinks();
            AddPreviousNextLinks();
            AddFirstLastLinks();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // This count is recomputed from the current TotalRecords and PageSize, not from the
            // number of links built earlier.
            int totalPages = CalculateTotalPages();

            // if there are no pages, stop.
            if (totalPages <= 1) return;
            this.RenderBeginTag(writer);
            RenderFirst(writer);
            RenderPrevious(writer);
            RenderPagingButtons(writer);
            RenderNext(writer);
            RenderLast(writer);
            this.RenderEndTag(writer);

        }
        private void RenderFirst(HtmlTextWriter writer)
        {
            int totalPages = CalculateTotalPages();
            // Example with 5 buttons: the first link and an ellipsis appear once PageIndex is at
            // least 3 (the fourth page) and there are more than 5 pages. Otherwise the link is
            // hidden, so its RenderControl call emits nothing.
            if(PageIndex >= (PageButtonCount/2+1) && totalPages>PageButtonCount )
            {
                firstLink.RenderControl(writer);
                LiteralControl spacesLiteral = new LiteralControl("&nbsp;...&nbsp;");
                spacesLiteral.RenderControl(writer);
            }
            else
            {
                firstLink.Visible = false;
                firstLink.RenderControl(writer);
            }
        }
        private void RenderLast(HtmlTextWriter writer)
        {
            int totalPages = CalculateTotalPages();
            // Example with 5 buttons: (5+1)/2-1 is 2, so the offset is 3. With 10 pages, the
            // ellipsis and last link show while PageIndex + 3 < 10, that is, up to index 6.
            if(PageIndex + (PageButtonCount-((PageButtonCount+1)/2-1)) < totalPages && totalPages>PageButtonCount) 
            {
                LiteralControl spacesLiteral = new LiteralControl("&nbsp;...&nbsp;");
                spacesLiteral.RenderControl(writer);
                lastLink.RenderControl(writer);
            }
            else
            {
                lastLink.Visible = false;
                lastLink.RenderControl(writer);
            }
        }
        private void RenderPrevious(HtmlTextWriter writer)
        {
            if (HasPrevious)
            {
                previousLink.RenderControl(writer);
                Literal spacesLiteral = new Literal();
                spacesLiteral.Text = "&nbsp;";
                spacesLiteral.RenderControl(writer);
            }
            else
            {
                // On the first page the previous link is still written, but disabled, so it
                // renders without a working link and the layout keeps its place.
                previousLink.Enabled = false;
                previousLink.RenderControl(writer);
                Literal spacesLiteral = new Literal();
                spacesLiteral.Text = "&nbsp;";
                spacesLiteral.RenderControl(writer);
            }
        }

        private void RenderNext(HtmlTextWriter writer)
        {
            if (HasNext)
            {
                Literal spacesLiteral = new Literal();
                spacesLiteral.Text = "&nbsp;";
                spacesLiteral.RenderControl(writer);

                nextLink.RenderControl(writer);
            }
            else
            {
                Literal spacesLiteral = new Literal();
                spacesLiteral.Text = "&nbsp;";
                spacesLiteral.RenderControl(writer);
                // On the last page the next link is likewise rendered disabled rather than
                // omitted.
                nextLink.Enabled = false;
                nextLink.RenderControl(writer);
            }
        }

        /// <summary>
        /// The range is half-open, [start, end). The current page is written as plain text instead
        /// of a link, and single spaces separate the entries.
        /// </summary>
        private void RenderButtonRange(int start, int end, HtmlTextWriter writer)
        {
            for(int i=start; i<end; i++)
            {
                if(PageIndex == i)
                {
                    Literal literal = new Literal();
                    literal.Text = (i+1).ToString();
                    literal.RenderControl(writer);
                }
                else
                {
                    // Links are indexed directly by page index, so end must not exceed the number
                    // of links built when children were created.
                    pagingHyperLinks[i].RenderControl(writer);
                }
                if (i < end-1)
                    writer.Write(" ");
            }
        }
        private void RenderPagingButtons(HtmlTextWriter writer)
        {
            int totalPages = CalculateTotalPages();

            // With no more pages than buttons, every page is listed.
            if (totalPages <= PageButtonCount)
            {
                RenderButtonRange(0, totalPages, writer);
            }
            else
            {
                // The window is centred on the current page; with 5 buttons at index 6 that gives
                // pages 5 to 9 (indices 4 to 8).
                int start = PageIndex - (PageButtonCount / 2);
                int end = PageIndex + PageButtonCount - (PageButtonCount / 2);

                if (start < 0) start = 0;
                // The first two pages both show the first PageButtonCount pages, so the window
                // does not shift until the third page.
                if(PageIndex==0)// 当显示第1页时
                    RenderButtonRange(0, PageButtonCount, writer);
                else if(PageIndex==1)
                    RenderButtonRange(0,PageButtonCount,writer);
                else
                {
                    // Example with 10 pages and 5 buttons: index 5 gives start 3 and end 8, so
                    // pages 4 to 8 appear. Index 7 gives 5 to 10, and indexes 8 and 9 both fall to
                    // the tail cases, which show indices 5 to 9 (pages 6 to 10).
                    if(PageIndex < totalPages-2 && end<=totalPages)
                        RenderButtonRange(start, end, writer);
                    else if(PageIndex<totalPages-2 && end > totalPages)
                        RenderButtonRange(totalPages-PageButtonCount,totalPages,writer);
                    else if(PageIndex==totalPages-2)
                        RenderButtonRange(totalPages-PageButtonCount,PageIndex+2,writer);
                    else if(PageIndex==totalPages-1)
                        RenderButtonRange(totalPages-PageButtonCount,PageIndex+1,writer);
                }
            }

        }

		/// <summary>
		/// 添加分页超链接
		/// </summary>
        private void AddPageLinks()
        {
            // One link per page, sized from the page count at creation time; it can be zero when
            // TotalRecords is 0.
            pagingHyperLinks = new HyperLink[CalculateTotalPages()];

            for (int i = 0; i < pagingHyperLinks.Length; i++)
            {
                pagingHyperLinks[i] = new HyperLink();
                pagingHyperLinks[i].EnableViewState = false;
                pagingHyperLinks[i].Text = (i+1).ToString();
                // The IDs "1", "2" and so on are unique inside this control, because it is a
                // naming container.
                pagingHyperLinks[i].ID = (i+1).ToString();
                pagingHyperLinks[i].NavigateUrl = CreatePagerURL(i+1);
                this.Controls.Add(pagingHyperLinks[i]);
            }
        }
		/// <summary>
		/// 添加首页尾页超链接
		/// </summary>
        private void AddFirstLastLinks()
        {
			//	首页符.
			int firstPage=1;

            firstLink = new HyperLink();
            firstLink.ID = "First";
            firstLink.Text = "« 首页";
            firstLink.NavigateUrl = CreatePagerURL(firstPage);
            this.Controls.Add(firstLink);

			//	尾页符.
			int lastPage = CalculateTotalPages();
            lastLink = new HyperLink();
            lastLink.ID = "Last";
            lastLink.Text = "尾页 »";
            lastLink.NavigateUrl = CreatePagerURL(lastPage);
            this.Controls.Add(lastLink);
        }

		/// <summary>
		/// 添加上一页下一页超链接
		/// </summary>
        private void AddPreviousNextLinks()
        {
			//	上一页符.
			int previousPage=1;
			// Because PageIndex is 0-based and URLs are 1-based, the previous page's number equals
			// PageIndex. At index 3 (page 4) the link points to page 3; indexes 0 and 1 both point
			// to page 1.
			if (PageIndex < 2)
				previousPage = 1;
			else
				previousPage = PageIndex;

			previousLink = new HyperLink();
            previousLink.ID = "Prev";
            previousLink.Text = "< 上一页";
            previousLink.NavigateUrl = CreatePagerURL(previousPage);
            this.Controls.Add(previousLink);

			//	下一页符.
			int nextPage = PageIndex + 2;
            nextLink = new HyperLink();
            nextLink.ID = "Next";
            nextLink.Text = "下一页 >";
            nextLink.NavigateUrl = CreatePagerURL(nextPage);
            this.Controls.Add(nextLink);
        }

        private bool HasPrevious
        {
            get 
            {
                if (PageIndex > 0 ) 
                    return true;
                else
                    return false;
            }
        }

        private bool HasNext
        {
            get 
            {
                // PageIndex + 1 is the 1-based current page, so a next page exists only while it
                // is below the total.
                if (PageIndex + 1 < CalculateTotalPages()) 
                    return true;
                else
                    return false;
            }
        }


		/// <summary>
		/// 根据当前的URL和查询条件，生成控件超链接URL
		/// </summary>
        protected virtual string CreatePagerURL(int pageNumber)
        {
			// Example: the pattern "/news/default_{0}.aspx" with page 3 gives
			// "/news/default_3.aspx".
			if(!string.IsNullOrEmpty(UrlPattern))
				return string.Format(UrlPattern,pageNumber);
			// An address with no query string gets "?PageIndex=n" appended.
			if(context.CurrentUri.AbsoluteUri.IndexOf("?")==-1)
			{
				return context.CurrentUri.AbsoluteUri + "?PageIndex="+pageNumber;
			}
			// The check ignores case, so an existing "pageindex=" is also detected and rewritten
			// instead of duplicated.
			if(context.CurrentUri.AbsoluteUri.IndexOf("PageIndex=", StringComparison.OrdinalIgnoreCase)==-1)
				return context.CurrentUri.AbsoluteUri + "&PageIndex="+pageNumber;
			// Example: "a.aspx?x=1&pageindex=2" with page 4 becomes "a.aspx?x=1&PageIndex=4"; the
			// pattern also accepts a decimal value.
			return Regex.Replace(context.CurrentUri.AbsoluteUri,@"PageIndex=(\d+\.?\d*|\.\d+)","PageIndex="+pageNumber, RegexOptions.IgnoreCase);
        }

		/// <summary>
		/// The url mode to use for generating the paged content url
		/// </summary>        
		public virtual string UrlPattern
        {
            get 
            {
				return this._urlPattern;
            }
            set 
            {
				this._urlPattern = value;
            }
        }
		
		
		private string _urlPattern = null;

        /// <summary>
        /// 计算总页数
        /// </summary>
        public virtual int CalculateTotalPages()
        {
            int totalPages;
            if(TotalRecords==0)
                return 0;
            totalPages=TotalRecords/PageSize;
            if(TotalRecords % PageSize > 0)
                totalPages+=1;
            return totalPages;
        }

		private int _pageIndex=0;
		/// <summary>
        /// 当前页面索引
        /// </summary>
        public virtual int PageIndex
        {
            get
            {
                // On postback the view-state value wins. Otherwise the 1-based "pageindex" query
                // value is converted, so "?pageindex=3" gives index 2. QueryString lookups ignore
                // case, so links built by CreatePagerURL are read back here. With neither source,
                // the last stored field value is kept.
                if(this.Page.IsPostBack && this.ViewState["PageIndex"]!=null)
                {
                    _pageIndex=(int)this.ViewState["PageIndex"];
                }
                else
                {
                    int queryIndex;
                    if(int.TryParse(this.Context.Request.QueryString["pageindex"], out queryIndex))
                        _pageIndex=queryIndex-1;
                }
                // Negative values come back as 0; a query value that is not a number is ignored.
                if (_pageIndex < 0) return 0;
                return _pageIndex;	
            }
            set
            {
                // Storing in view state lets a postback keep this index over the query string.
                this.ViewState["PageIndex"]=value;
                _pageIndex=value;
            }
        }
		/// <summary>
        /// The number of items per page.
        /// </summary>
        [
        DefaultValue("10"),
        Category ("Data"),
        Description("每页显示记录数"),
        Bindable(true)
        ]
        public virtual int PageSize
        {
            get
            {
                // Convert.ToInt32 turns a missing entry into 0, so an unset or zero size falls
                // back to 10.
                object s =Convert.ToInt32(this.ViewState["PageSize"]);
                if(s==null || ((int)s==0))
                    return 10;
                else
                    return (int)s;
            }
            set
            {
                this.ViewState["PageSize"]=value;
            }
        }
		
        /// <summary>
        /// The total number of items available
        /// </summary>
        public int TotalRecords
        {
            get
            {
                // A missing entry converts to 0, which makes CalculateTotalPages return 0 and
                // Render output nothing.
                return Convert.ToInt32(this.ViewState["TotalRecords"]);
            }
            set
            {
                this.ViewState["TotalRecords"]=value;
            }
        }

		/// <summary>
		/// Modifies the current URL to place the query parameter at the end of
		/// the query.	
        /// </summary>
		/// <returns>The modified URL</returns>
		public string UrlCleaner( string RawURL, string QueryName )
		{
			// Example: "a.aspx?x=1&page=2" with QueryName "page" becomes "a.aspx?x=1&page={0}",
			// and "a.aspx" becomes "a.aspx?page={0}". Any parameter whose text merely starts with
			// the name, compared case-sensitively, is replaced too.
			if( RawURL.IndexOf("?")!=-1 )
			{
				bool has=false;
				string ps =RawURL.Substring(RawURL.IndexOf("?")+1);
				string[] pnames = ps.Split('&');
				for( int i=0; i<pnames.Length; i++ )
				{ 
					if( pnames[i].StartsWith( QueryName ) )
					{
						pnames[i] = QueryName + "={0}";
						has=true;
					}
				}
				if(!has)
					RawURL = RawURL.Substring( 0, RawURL.IndexOf("?")+1 ) + string.Join( "&", pnames )+ "&"+ QueryName + "={0}";
				else
					RawURL = RawURL.Substring( 0, RawURL.IndexOf("?")+1 ) + string.Join( "&", pnames );
			}
			else
				 RawURL = RawURL + "?"+ QueryName + "={0}";

			return RawURL;
		}

		/// <summary>
		/// 显示页码数
		/// </summary>
        public int PageButtonCount
        {
            get
            {
                // Only a missing entry defaults to 5; an explicitly stored 0 is returned as 0.
                int count = Convert.ToInt32(this.ViewState["PageButtonCount"]);
                if (this.ViewState["PageButtonCount"] == null) count = 5;
                return count;
            }
            set
            {
                this.ViewState["PageButtonCount"]=value;
            }
        }
    }
}
