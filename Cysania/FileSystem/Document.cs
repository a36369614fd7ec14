/*
 * Adds to the shared document base the documents linked to this one. Its sub-pages and its
 * comments are documents under relation categories built from this document's path. They are read
 * through GetRelationDocuments and copied into Page and Comment objects. Update and Delete run the
 * base operation first, then handle the documents in the peer categories, then add the document to
 * the temporary index table.
 */
using System;

namespace Cysania.FileSystem
{
    /// <summary>
    /// 文档实体．子页与评论是关系栏目下的文档：文档"/news/a"的子页在栏目"/pages/news/a/"下，
    /// 评论在栏目"/comments/news/a/"下（同 GetRelationDocuments 的 relationPath + Path + Name）．
    /// </summary>
    [Serializable]
    public class Document : DocumentBase
    {
        /// <summary>
        /// 子页所在的关系栏目．
        /// </summary>
        private const string _PagesPath = "/pages/";
        /// <summary>
        /// 评论所在的关系栏目．
        /// </summary>
        private const string _CommentsPath = "/comments/";

        private string _CategoryName;

        /// <summary>
        /// Document的构造函数.
        /// </summary>
        public Document()
        {
        }

        /// <summary>
        /// 文档全路径（栏目路径 + 文档名称）．
        /// </summary>
        public string FullPath
        {
            get { return Path + Name; }
        }

        /// <summary>
        /// 获取文档URL，如 "/news/" 下的 "a" 为应用程序路径加 "/news/a.aspx"．
        /// </summary>
        public string Url
        {
            // ApplicationPath has no trailing slash, so the parts join cleanly: application
            // "/site", Path "/news/" and Name "a" give "/site/news/a.aspx".
            get { return Globals.ApplicationPath + Path + Name + ".aspx"; }
        }

        /// <summary>
        /// 以数据源中的栏目名称和浏览次数初始化文档．
        /// </summary>
        public void Initialize(string categoryName, int totalViews)
        {
            _CategoryName = categoryName;
            TotalViews = totalViews;
        }

        /// <summary>
        /// 获取文档的子页（不含文档本身），按创建时间正序；第i个子页的URL为 Name_pn_{i+2}.aspx．
        /// </summary>
        public PageCollection GetPages()
        {
            PageCollection pages = new PageCollection();
            // All sub-pages come back in one page of results (index 0, size int.MaxValue), oldest
            // first.
            foreach (Document document in GetRelationDocuments(_PagesPath, 0, int.MaxValue, SortDocumentsBy.CreationDate, SortOrder.Ascending).Documents)
            {
                Page page = new Page();
                document.CopyTo(page);
                // Count is read before Add, so numbering starts at 2 because page 1 is the
                // document itself. The first sub-page of "/news/a" gets "/news/a_pn_2.aspx" after
                // the application path.
                page.Url = Globals.ApplicationPath + Path + Name + "_pn_" + (pages.Count + 2) + ".aspx";
                pages.Add(page);
            }
            return pages;
        }

        /// <summary>
        /// 分页获取文档的评论，按创建时间正序．
        /// </summary>
        public CommentSet GetComments(int pageIndex, int pageSize)
        {
            DocumentSet documents = GetRelationDocuments(_CommentsPath, pageIndex, pageSize, SortDocumentsBy.CreationDate, SortOrder.Ascending);
            // TotalRecords is the total from the query, not the number on this page, so callers
            // can work out how many pages exist.
            CommentSet comments = new CommentSet(documents.TotalRecords);
            foreach (Document document in documents.Documents)
            {
                Comment comment = new Comment();
                document.CopyTo(comment);
                comments.Comments.Add(comment);
            }
            return comments;
        }

        /// <summary>
        /// 更新文档，并移动其对等文章、登记索引更新．
        /// </summary>
        public override void Update()
        {
            // If the base update throws, the peer-category and index steps do not run.
            base.Update();
            //更新对等类别下的文章
            UpdateRelationDocuments();
            AddDocumentToTempIndexTable();
        }

        /// <summary>
        /// 删除文档，并删除其对等文章、登记索引删除．
        /// </summary>
        public override void Delete()
        {
            // Same order as Update: a failing base delete stops the related deletions and the
            // index entry.
            base.Delete();
            //删除对等类别下的文章
            DeleteRelationDocuments();
            AddDocumentToTempIndexTable();
        }
    }
}
