/*
 * Small shared helpers: the application's virtual path without a trailing slash, and integer
 * parsing with a fallback.
 */
using System;
using System.Web;

namespace Cysania
{
    /// <summary>
    /// 全局公用方法。
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// 应用程序虚拟路径，不带结尾的“/”（根应用为空串，虚拟目录如“/site”）。
        /// </summary>
        public static string ApplicationPath
        {
            // Trimming turns the root "/" into an empty string, so ApplicationPath + "/x" never
            // starts with "//".
            get { return (HttpRuntime.AppDomainAppVirtualPath ?? "").TrimEnd('/'); }
        }

        /// <summary>
        /// 把字符串转换为整数，无法转换时返回默认值。
        /// </summary>
        public static int SafeInt(string text, int defaultValue)
        {
            int value;
            return int.TryParse(text, out value) ? value : defaultValue;
        }
    }
}
