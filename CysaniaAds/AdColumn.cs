/*
 * Represents an ad slot as a category that is loaded by joining a parent path with a slot name and
 * copying that category's fields and property values onto itself. GetAds reads the Path the
 * constructor set and turns each document stored there into an Advertisement, so the two-argument
 * constructor must run before GetAds.
 */
using System;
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
	/// 广告位类
	/// </summary>
	public class AdColumn : CategoryBase
	{
		/// <summary>
		/// 创建广告位类
		/// </summary>
		public AdColumn()
		{
		}

		/// <summary>
		/// 创建广告位类(通过指定父路径和类名)
		/// 不同于一般分类，广告位类带有部分类数据
		/// </summary>
		/// <param name="sectionPath">父路径</param>
		/// <param name="adcolumnName">类名</param>
		public AdColumn(string sectionPath, string adcolumnName)
		{
			// The lookup key is the two strings joined with nothing between, e.g. "/ads/" + "top"
			// gives "/ads/top".
			Category category = CategoryController.GetCategory(sectionPath + adcolumnName);
			this.CategoryID = category.CategoryID;
			this.CreationDate = category.CreationDate;
			this.Name = category.Name;
			this.Path = category.Path;
			this.UpdateDate = category.UpdateDate;
			this.SetPropertyValues(category.PropertyValues);
		}

		/// <summary>
		/// 获取广告位下的所有广告
		/// </summary>
		/// <returns>广告数组</returns>
		public Advertisement[] GetAds()
		{
			// The array is sized from the collection, so an empty slot yields an empty array
			// rather than null.
			DocumentCollection dc = DocumentController.GetAllDocuments(this.Path);
			Advertisement[] RtnAds = new Advertisement[dc.Count];
			for (int i = 0; i < dc.Count; i++)
			{
				Document d = dc[i];	
				RtnAds[i] = new Advertisement();
				// Each slot gets a fresh Advertisement that the stored Document fills through
				// CopyTo.
				d.CopyTo(RtnAds[i]);
			}
			return RtnAds;
		}
	}
}
