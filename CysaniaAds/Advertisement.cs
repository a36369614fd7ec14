/*
 * Gives an ad typed access to its link, media file, impression count and kind, all kept in the
 * base document's named property store. Each getter casts the stored value directly and applies no
 * default.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Cysania.FileSystem;
using Cysania.Custom;

namespace Cysania.Ads
{
	/// <summary>
	/// 广告类
	/// </summary>
	public class Advertisement : DocumentBase
	{
		/// <summary>
		/// 创建广告对象
		/// </summary>
		public Advertisement()
		{
		}

		/// <summary>
		/// 广告的链接地址
		/// </summary>
		public string NavigateUrl
		{
			get { return (string)GetPropertyValue("NavigateUrl"); }
			set { SetPropertyValue("NavigateUrl", value); }
		}

		/// <summary>
		/// 广告的文件
		/// </summary>
		public string AdMedia
		{
			get { return (string)GetPropertyValue("AdMedia"); }
			set { SetPropertyValue("AdMedia", value); }
		}

		/// <summary>
		/// 广告的页面展示次数
		/// </summary>
		public int Impressions
		{
			// Unboxing needs a boxed int here; a stored null or a value of another numeric type
			// throws.
			get { return (int)GetPropertyValue("Impressions"); }
			set { SetPropertyValue("Impressions", value); }
		}

		/// <summary>
		/// 广告的种类
		/// </summary>
		public AdType AdType
		{
			// A stored AdType or a boxed int unboxes into the enum; anything else throws.
			get { return (AdType)GetPropertyValue("AdType"); }
			set { SetPropertyValue("AdType", value); }
		}
	}
}
