/*
 * HTTP module that hooks BeginRequest and, at the start of each request, passes that request's
 * HttpContext to Context.Create; Dispose has nothing to release.
 */
using System;
using System.Web;
using Cysania.Framework;

namespace Cysania.HttpModule
{
    public class HttpContextModule : IHttpModule
    {
        public void Dispose()
        { }
        public void Init(HttpApplication context)
        {
            context.BeginRequest += new EventHandler(Application_BeginRequest);
        }

        private void Application_BeginRequest(Object source, EventArgs e)
        {
            HttpApplication application=(HttpApplication)source;
            HttpContext context = application.Context;
            Context.Create(context);
        }
    }
}
