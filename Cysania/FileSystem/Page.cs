/*
 * A document page that also carries its own URL; Document.GetPages sets it to the _pn_ address of
 * each sub-page.
 */
using System;

namespace Cysania.FileSystem
{
    /// <summary>
    /// 文档的一页（文档本身或其子页）．
    /// </summary>
    [Serializable]
    public class Page : DocumentBase
    {
        private string _Url;

        /// <summary>
        /// 该页的URL．
        /// </summary>
        public string Url
        {
            get { return _Url; }
            set { _Url = value; }
        }
    }
}
