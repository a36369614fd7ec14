/*
 * Rewrites incoming request addresses at BeginRequest using the regular-expression rules from the
 * URL rewrite configuration. Rules are tried in configured order, and the first match ends the
 * search.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using Cysania.Framework.UrlRewrite;

namespace Cysania.HttpModule
{
    /// <summary>
    /// 按 cysania/UrlMappings 的规则匹配请求地址：第一条匹配的规则放入 Items["ToStaticUrl"]
    /// 交给 ToStaticHandler（编译目标页、静态化），并把请求重写到目标地址。
    /// </summary>
    public class UrlRewriteModule : IHttpModule
    {
        public void Dispose()
        { }

        public void Init(HttpApplication context)
        {
            context.BeginRequest += new EventHandler(Application_BeginRequest);
        }

        private void Application_BeginRequest(Object source, EventArgs e)
        {
            HttpContext context = ((HttpApplication)source).Context;
            UrlRewriteConfig config = UrlRewriteConfig.GetUrlRewriteConfig();
            // With no configuration there is no rewriting, and the request goes on unchanged.
            if (config == null) return;
            // RawUrl includes the application path and the query string, which is why each pattern
            // is prefixed with ApplicationPath.
            string url = context.Request.RawUrl;
            foreach (UrlInfo urlInfo in config.Urls)
            {
                // 与 ToStaticHandler 相同：规则前加应用路径，对 RawUrl 匹配，替换串中的“^”代表“&”。
                string pattern = Globals.ApplicationPath + urlInfo.Match;
                RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant;
                // With ApplicationPath "/site", the rule "/news/(\d+)\.aspx" with replacement
                // "/show.aspx?id=$1^p=1" turns "/site/news/5.aspx" into
                // "/site/show.aspx?id=5&p=1".
                if (Regex.IsMatch(url, pattern, options))
                {
                    context.Items["ToStaticUrl"] = urlInfo;
                    // ToStaticHandler 只取重写后的路径编译页面，查询参数由这里的重写带给页面。
                    context.RewritePath(Regex.Replace(url, pattern, Globals.ApplicationPath + urlInfo.Replace.Replace("^", "&"), options));
                    return;
                }
            }
        }
    }
}
