/*
 * Holds one rewrite rule: the pattern to match, its replacement, whether output is kept as a
 * static page, and how many minutes that copy stays valid.
 */
namespace Cysania.Framework.UrlRewrite
{
	public class UrlInfo
	{
		//匹配的正则表达式
		private string _Match;

		//替换为
		private string _Replace;

		//是否启用动态转静态
		private bool _EnabledToStatic;

		//动态转静态有效时间[分钟]
		private int _Minutes = int.MaxValue;

		//匹配的正则表达式
		public string Match
		{
			get { return _Match; }
			set { _Match = value; }
		}

		//替换为
		public string Replace
		{
			get { return _Replace; }
			set { _Replace = value; }
		}

		public bool EnabledToStatic
		{
			get { return _EnabledToStatic; }
			set { _EnabledToStatic = value; }
		}

		//动态转静态有效时间[分钟]
		public int Minutes
		{
			// The default, int.MaxValue, is treated by the handler as never expiring.
			get { return _Minutes; }
			set { _Minutes = value; }
		}
	}
}
