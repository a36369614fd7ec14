namespace Cysania.Ads
{
	/// <summary>
	/// 广告类型的枚举
	/// </summary>
	public enum AdType
	{
		#region Always place enumerators on a separate line to facilitate source control
		/// <summary>
		/// 图片格式
		/// </summary>
		Img,

		/// <summary>
		/// Flash格式
		/// </summary>
		Flash,

		/// <summary>
		/// HTML格式
		/// </summary>
		Html
		#endregion 
	}
}
