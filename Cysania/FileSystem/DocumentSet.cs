/*
 * Two holders for one page of results, one for documents and one for comments. Each pairs the
 * items on the current page with a total count across all pages. The total is set once through the
 * constructor, and the item collection is filled afterwards through the Documents or Comments
 * property.
 */
using System;

namespace Cysania.FileSystem
{
    /// <summary>
    /// 文档集合，但不包括内容的属性。
    /// </summary>
    [Serializable]
    public sealed class DocumentSet
    {
        private DocumentCollection _Documents =new DocumentCollection();
        private int _totalRecords = 0;


        /// <summary>
        /// 构造函数
        /// </summary>
        public DocumentSet(int totalRecords)
        {
            _totalRecords = totalRecords;
        }

        /// <summary>
        /// 总记录数。
        /// </summary>
        public int TotalRecords
        {
            get
            {
                // A total of zero is read as unknown, so the number of items held is reported
                // instead; e.g. new DocumentSet(0) holding 3 documents reports 3, while new
                // DocumentSet(120) reports 120 whatever the page holds.
                if (_totalRecords == 0)
                    return _Documents.Count;
                else
                    return _totalRecords;
            }
        }

        /// <summary>
        /// 当前页码中的文档。
        /// </summary>
        public DocumentCollection Documents
        {
            get { return _Documents; }
        }

        /// <summary>
        /// 表示是否有搜索结果存在。
        /// </summary>
        public bool HasResults
        {
            // Looks only at the items held, not at TotalRecords, so a set built with a nonzero
            // total but no items reports no results.
            get { if (_Documents.Count > 0)  return true; return false; }
        }
    }

    /// <summary>
    /// 评论集合。
    /// </summary>
    [Serializable]
    public sealed class CommentSet
    {
        private CommentCollection _Comments = new CommentCollection();
        private int _totalRecords = 0;


        /// <summary>
        /// 构造函数
        /// </summary>
        public CommentSet(int totalRecords)
        {
            _totalRecords = totalRecords;
        }

        /// <summary>
        /// 总记录数。
        /// </summary>
        public int TotalRecords
        {
            get
            {
                // Same rule as for documents: a total of zero falls back to the number of comments
                // held.
                if (_totalRecords == 0)
                    return _Comments.Count;
                else
                    return _totalRecords;
            }
        }

        /// <summary>
        /// 当前页码中的评论。
        /// </summary>
        public CommentCollection Comments
        {
            get { return _Comments; }
        }

        /// <summary>
        /// 表示是否有搜索结果存在。
        /// </summary>
        public bool HasResults
        {
            get { if (_Comments.Count > 0) return true; return false; }
        }
    }
}
