/*
 * Keeps one object per request that holds the HttpContext and the address the request arrived
 * with. Create stores it in HttpContext.Items under a fixed key, and GetCurrent reads it back
 * through HttpContext.Current, so Create must run for a request before GetCurrent is used on it.
 */
using System;
using System.Web;

namespace Cysania
{
    /// <summary>
    /// 当前请求的上下文，由 HttpContextModule 在每个请求开始时创建，存放在 HttpContext.Items 中。
    /// </summary>
    public class Context
    {
        private const string ItemsKey = "Cysania.Context";
        private readonly HttpContext _context;
        private readonly Uri _currentUri;

        private Context(HttpContext context)
        {
            _context = context;
            // Taken at construction, so a later URL rewrite on the same request does not change
            // CurrentUri.
            _currentUri = context.Request.Url;
        }

        /// <summary>
        /// 为本次请求创建上下文。
        /// </summary>
        public static Context Create(HttpContext context)
        {
            Context cysaniaContext = new Context(context);
            context.Items[ItemsKey] = cysaniaContext;
            return cysaniaContext;
        }

        /// <summary>
        /// 当前请求的上下文。
        /// </summary>
        public static Context GetCurrent
        {
            // Gives null if Create has not run for this request; the direct cast throws if another
            // type sits under the key.
            get { return (Context)HttpContext.Current.Items[ItemsKey]; }
        }

        /// <summary>
        /// 当前请求的 HttpContext。
        /// </summary>
        public HttpContext GetContext
        {
            get { return _context; }
        }

        /// <summary>
        /// 当前用户名，匿名用户为空串。
        /// </summary>
        public string UserName
        {
            get { return _context.User.Identity.Name; }
        }

        /// <summary>
        /// 请求开始时（重写前）的地址。
        /// </summary>
        public Uri CurrentUri
        {
            get { return _currentUri; }
        }
    }
}
