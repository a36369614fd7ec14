/*
 * Serves page requests, optionally rewriting the URL and keeping the output as a static .html
 * file. When the request's context items hold a UrlInfo under "ToStaticUrl", the URL is rewritten
 * with its Match and Replace patterns, and the target page is compiled and run. With
 * EnabledToStatic set, a missing or expired html copy is rebuilt through a ToStaticPage.Filter on
 * the response, while a fresh copy is served with Server.Transfer. Without the item, the requested
 * page runs as is.
 */
using System;
using System.Web;
using System.IO;
using System.Security.Principal;
using Cysania.FileSystem;
using Cysania.Framework.UrlRewrite;
using System.Text.RegularExpressions;
using System.Web.UI;

namespace Cysania.HttpHandler
{
	/// <summary>
	/// 动态页转静态页的 HttpHandler
	/// </summary>
	public class ToStaticHandler : IHttpHandler
	{
		public ToStaticHandler()
		{ }

		/// <exception cref="System.Web.HttpException"></exception>
		/// <exception cref="System.UnauthorizedAccessException"></exception>
		/// <exception cref="System.Web.HttpParseException"></exception>
		public void ProcessRequest(HttpContext context)
		{
			string currUrl = System.Web.HttpContext.Current.Request.RawUrl;
			string appPath = context.Request.ApplicationPath;

			UrlInfo urlInfo = null;


			//带URL重写 
			if (context.Items["ToStaticUrl"] != null)
			{
				urlInfo = (UrlInfo)context.Items["ToStaticUrl"];
				string pattern = Globals.ApplicationPath + urlInfo.Match;
				Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant);
				// A "^" in the Replace pattern stands for "&", so "show.aspx?id=$1^p=$2" becomes
				// "show.aspx?id=$1&p=$2".
				string rewritePath = regex.Replace(currUrl, Globals.ApplicationPath + urlInfo.Replace.Replace("^", "&"));

				string pageUrl;
				//判断重写后路径是否带扩展名参数
				if (rewritePath.IndexOf("?") > 0)
				{
					pageUrl = rewritePath.Substring(0, rewritePath.IndexOf("?"));
				}
				else
				{
					pageUrl = rewritePath;
				}

				//获取转换后的物理路径
				string physicalPath = context.Request.PhysicalApplicationPath + pageUrl;
				// The static file sits beside the requested URL, without its query string, with
				// ".aspx" changed to ".html".
				string newPageHtml = context.Request.PhysicalApplicationPath + currUrl.Split('?')[0].Replace(".aspx", ".html");

				//兼容二级虚拟目录，
				if (appPath != "/")
				{
					// Under a virtual directory such as "/site", that segment is removed so the
					// URL part joins the physical root without repeating the directory.
					physicalPath = physicalPath.Replace(appPath + "/", "\\");
					newPageHtml = newPageHtml.Replace(appPath + "/", "").Replace("/", "\\");
				}
				else
				{
					newPageHtml = newPageHtml.Replace("/", "\\");
				}


				//启用动态页转静态页
				if (urlInfo.EnabledToStatic)
				{
					// 如果静态页不存在，生成， ToStaticFilter
					if (!File.Exists(newPageHtml))
					{
						PageParser.GetCompiledPageInstance(pageUrl, physicalPath, context).ProcessRequest(context);

						// The filter is given the html path and wraps the existing response
						// filter.
						context.Response.Filter = new ToStaticPage.Filter(context.Response.Filter, newPageHtml);
					}
					else
					{
						//如果一直缓存，直接访问静态页面
						if (urlInfo.Minutes == int.MaxValue)
						{
							// Minutes left at int.MaxValue means the html copy never expires.
							context.Server.Transfer(currUrl.Replace(".aspx", ".html"));
						}
						else
						{
							//如果过期，删除老的文件并生成新的静态页
							FileInfo info;
							try
							{
								info = new FileInfo(newPageHtml);
							}
							catch
							{
								// If the file info cannot be built, the handler returns without
								// writing a response.
								return;
							}

							// With Minutes set to 30, a file written 40 minutes ago is deleted and
							// regenerated, while one written 20 minutes ago is served.
							if (info.LastWriteTime.AddMinutes(urlInfo.Minutes) < DateTime.Now)
							{
								info.Delete();

								PageParser.GetCompiledPageInstance(pageUrl, physicalPath, context).ProcessRequest(context);

								context.Response.Filter = new ToStaticPage.Filter(context.Response.Filter, newPageHtml);
							}
							else
							{
								//直接访问静态页面
								context.Server.Transfer(currUrl.Replace(".aspx", ".html"));
							}
						}
					}
				}
				else
				{
					PageParser.GetCompiledPageInstance(pageUrl, physicalPath, context).ProcessRequest(context);
				}
			}
			else //不带URL重写
			{
				if (currUrl.IndexOf("?") > 0)
				{
					currUrl = currUrl.Substring(0, currUrl.IndexOf("?"));
				}
				// Without rewriting, the query string is cut off and the requested page runs from
				// its own physical path.
				PageParser.GetCompiledPageInstance(currUrl, context.Request.PhysicalPath, context).ProcessRequest(context);
			}
		}


		/// <summary>
		/// 获得此实例是否可以被再次使用。
		/// </summary>
		public bool IsReusable
		{
			get
			{
				// The handler keeps no state in fields, so one instance can serve many requests.
				return true;
			}
		}
	}
}
