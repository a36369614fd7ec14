/*
 * Renders an HTML error page for unhandled request errors whose base exception implements the
 * framework's IException interface; other errors are left to ASP.NET's normal handling. Init
 * attaches the handler to HttpApplication.Error, and the handler fills a template file with the
 * encoded message and details, writes it and ends the response.
 */
using System;
using System.Web;
using System.IO;
using System.Text;

using Cysania;

namespace Cysania.HttpModule
{
	/// <summary>
	/// ErrorModule http请求路由处理（HttpHandle处理的常规不需要经过此处理）．
	/// </summary>
	public class ErrorModule : IHttpModule
	{
        /// <summary>
        /// 销毁资源．
        /// </summary>
		public void Dispose()
		{
		}

        /// <summary>
        /// 初始化模块 ．
        /// </summary>
        /// <param name="application"></param>
		public void Init(HttpApplication application)
		{
			application.Error += new EventHandler(Application_OnError);
		}

        private void Application_OnError(object source, EventArgs e)
		{
			HttpApplication app = (HttpApplication)source;
			HttpContext ctx = app.Context;

            // GetBaseException unwraps outer exceptions such as HttpUnhandledException, so the
            // interface test applies to the innermost one.
            Exception exception = ctx.Server.GetLastError().GetBaseException();

            //Framework Exception Story
            if (exception.GetType().GetInterface("Cysania.Framework.Exception.IException") != null)
            {
                string errorPath = ctx.Server.MapPath("~/admin/error.html");
                string errorBody;
                // The template is read in the response's charset so its text goes back out in that
                // same encoding.
                Encoding encode = System.Text.Encoding.GetEncoding(HttpContext.Current.Response.Charset);
                StreamReader sr = null;
                sr = new StreamReader(errorPath, encode);

                errorBody = sr.ReadToEnd();
                sr.Close();
                //替换错误消息内容
                errorBody = errorBody.Replace("{$error}", HttpUtility.HtmlEncode(exception.Message));
                //替换错误内容详细信息
                errorBody = errorBody.Replace("{$particular}", HttpUtility.HtmlEncode(exception.ToString()).Replace("\n", "<br/>"));

                // The details are HTML-encoded before newlines become <br/>, so the inserted tags
                // stay markup while the exception text shows literally.
                ctx.Response.Write(errorBody);
                // Ends the response once the page is written, so no further output is added to it.
                ctx.Response.End();
            }

		}

	}
}
