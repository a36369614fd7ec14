/*
 * Lets DocumentPages set the current page, page size, total count and link pattern on any pager
 * control.
 */
namespace Cysania.UI.Controls
{
	public interface IPagedControl
	{
		int PageIndex
		{
			get;
			set;
		}

		int TotalRecords
		{
			get;
			set;
		}

		int PageSize
		{
			get;
			set;
		}

		string UrlPattern
		{
			get;
			set;
		}
	}
}
