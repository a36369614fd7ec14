/*
 * Renders an ad slot as an inline script. OnPreRender registers an embedded script resource, and
 * Render loads the slot from SectionPath and AdColumnName, then writes one Advertisement call per
 * ad and a randomAdvertisement call over the array. Settings are kept in ViewState, so they
 * persist across postbacks.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI.Design;

using Cysania.FileSystem;
using Cysania.Custom;

namespace Cysania.Ads.Controls
{
	/// <summary>
	/// 广告旋转控件
	/// </summary>
	public class AdRotator : Control
	{
		#region 公共属性
		/// <summary>
		/// 广告位的名称
		/// </summary>
		[Bindable(true)]
        [Category("Data")]
        [DefaultValue("")]
        [Description("广告位的名称")]
		public virtual string AdColumnName
		{
			get
			{
				object oValue = ViewState["AdColumnName"];
                if (oValue != null)
					return (string)oValue;
				else
					return null;
			}
			set
			{
				ViewState["AdColumnName"] = value;
			}
		}

		/// <summary>
		/// 广告所属的分类
		/// </summary>
		[Bindable(true)]
		[Category("Data")]
		[DefaultValue("")]
		[Description("广告所属的分类")]
		public virtual string SectionPath
		{
			get
			{
				object oValue = ViewState["SectionPath"];
				if (oValue != null)
					return (string)oValue;
				else
					return null;
			}
			set
			{
				// The path is repaired when set, so AdColumn joins the name onto the repaired
				// form.
				ViewState["SectionPath"] = Cysania.FileSystem.Path.CheckRepairPath(value);
			}
		}
		
		/// <summary>
		/// 广告位的宽度
		/// </summary>
		[Bindable(true)]
        [Category("Data")]
        [DefaultValue("")]
        [Description("广告位的宽度")]
		public virtual int Width
		{
			get
			{
				object oValue = ViewState["Width"];
				if(oValue != null)
					return (int)oValue;
				else 
					return 0;
			}
			set
			{
				ViewState["Width"] = value;
			}
		}

		/// <summary>
		/// 广告位的高度
		/// </summary>
		[Bindable(true)]
        [Category("Data")]
        [DefaultValue("")]
        [Description("广告位的高度")]
        public virtual int Height
		{
			get
			{
				object oValue = ViewState["Height"];
				if (oValue != null)
					return (int)oValue;
				else
					return 0;
			}
			set
			{
				ViewState["Height"] = value;
			}
		}
		#endregion

		protected override void OnPreRender(EventArgs e)
		{

			// The emitted block calls Advertisement, dispAdvertisement and randomAdvertisement
			// without defining them, so this registration has to accompany it.
			Page.ClientScript.RegisterClientScriptResource(this.GetType(), "ad_control_common.js");
			base.OnPreRender(e);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			AdColumn acAdColumn = new AdColumn(this.SectionPath, this.AdColumnName);
			Advertisement[] aAdvertisements = acAdColumn.GetAds();
			// With no ads nothing is written, not even an empty script tag.
			if (aAdvertisements.Length <= 0) return;
			string sRtnStr = "<script type=\"text/javascript\">\n";
			sRtnStr += "Advertisement.prototype.dispAdvertisement = dispAdvertisement;\n";
			sRtnStr += "ads = new Array();\n";
			for (int i = 0; i < aAdvertisements.Length; i++)
			{
				Advertisement advAd = aAdvertisements[i];
				// Media and URL are escaped for double-quoted literals. The kind is lowercased,
				// e.g. Flash gives "flash". Width and Height are passed as quoted strings, and
				// Impressions is passed as a bare number.
				sRtnStr += "ads[" + i + "] = new Advertisement(\"" + System.Web.HttpUtility.JavaScriptStringEncode(advAd.AdMedia) + "\",\"" +
				   System.Web.HttpUtility.JavaScriptStringEncode(advAd.NavigateUrl) + "\"," + advAd.Impressions + ",\"" + advAd.AdType.ToString().ToLower() + "\",\"" + this.Width + "\",\"" + this.Height + "\");\n";
			}
			sRtnStr += "this_Advertisement = randomAdvertisement(ads);\n";
			sRtnStr += "</script>";
			writer.Write(sRtnStr);
		}
	}
}
