/*
 * Reads documents and document lists for a path through a cache in front of DataProvider, and
 * keeps the cache keys and removal patterns that these reads and later invalidation rely on. Each
 * read builds a key from the same format strings and returns the cached object on a hit. On a miss
 * it queries DataProvider.Instance(), wraps list results in a DocumentSet that carries a total
 * count, and stores it under that key. List reads check the category's ListDocuments permission
 * before they touch the cache, and the single read checks ReadDocument after its lookup, so a
 * cached entry never skips authorization. The internal insert and remove helpers share those key
 * formats, which is what lets pattern removal find entries stored by the public reads, and
 * DocumentCollection keeps documents in insertion order with a case-insensitive full-path index
 * held in step with its list.
 */
using System;
using System.IO;
using System.Timers;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Security.Permissions;
using Cysania.Security.Permissions;
using Cysania.Caching;
using Cysania.Data;

using RESXLib = Cysania.Resources.Exceptions;

namespace Cysania.FileSystem
{
    /// <summary>
    /// Document 控制器.
    /// </summary>
    public static class DocumentController
    {
        #region 缓存键
        /// <summary>
        /// 缓存键 (指定文件系统返回文档)
        /// </summary>
        private const string _SingleDocumentCacheKey = "document-path:{0}-name:{1}";
        /// <summary>
        /// 缓存键 (指定文件系统返回文档列表)
        /// </summary>
        private const string _DocumentsCacheKey = "documents-path:{0}-typeName:{1}-PI:{2}-PS:{3}-UN:{4}-SDB:{5}-SO:{6}";
        /// <summary>
        /// 缓存键 (指定文件系统返回文档列表)
        /// </summary>
        private const string _RemoveDocumentsCacheByPathPattern = @"^documents-path:{0}-typeName:(\S*\s*)*$";
        /// <summary>
        /// 缓存键 (指定文件系统返回文档)
        /// </summary>
        private const string _RemoveDocumentCacheByPattern = @"^document-path:{0}(\S*\s*)*$";
        #endregion
        #region 分类（公共方法）
        /// <summary>
        /// 得到文档.
        /// </summary>
        /// <param name="path">文件系统路径。</param>
        /// <param name="name">文档全名。</param>
        /// <returns>文档。</returns>
        public static Document GetDocument(string path, string name)
        {
            #region 检查参数
            // The key and the provider query both use the value CheckRepairPath returns, not the
            // raw argument.
            path = Path.CheckRepairPath(path);
            #endregion
            #region 构造缓存
            // For path P and name N the key reads document-path:P-name:N, the same text that
            // InsertDocumentToCache and RemoveDocumentCache build, so all three address one entry.
            string cacheKey = string.Format(_SingleDocumentCacheKey, path, name);
            #endregion
            #region 返回缓存
            // A miss yields null. A null result from the provider is not cached, so a document
            // that does not exist is queried again on every call.
            Document doc = (Document)DataCache.GetItem(cacheKey);
            if (doc == null)
            {
                doc = DataProvider.Instance().GetDocument(path, name);
                if (doc != null)
                {
                    InsertDocumentToCache(path, name, doc);
                }
            }
            // The permission check also runs on cache hits, so a document cached for one caller is
            // still refused to a caller without ReadDocument on its category.
            if (doc != null)
            {
                if (doc.Category.IsAuthorization(PermissionController.ReadDocument))
                    return doc;
                else
                {
                    string message = RESXLib.ResourceManager.GetString("Read_document_access_denied", System.Threading.Thread.CurrentThread.CurrentCulture);
                    throw new DocumentAccessDeniedException(string.Format(message, path + name));
                }
            }
            // Reached only when doc is null, so a missing document returns null rather than
            // throwing.
            return doc;
            #endregion
        }
        #endregion
        #region 文档组（公共方法）
        /// <summary>
        /// 得到全部文档。
        /// </summary>
        /// <param name="path">目录。</param>
        /// <returns>文档集合。</returns>
        public static DocumentCollection GetAllDocuments(string path)
        {
            #region 检查当前用户对此分类是否有读取的权限
            // A missing category throws CategoryNotFoundException and a category without
            // ListDocuments throws DocumentAccessDeniedException, both before any cache lookup, so
            // a cached list is never handed to a caller who fails either check.
            Category category = CategoryController.GetCategory(path);
            if (category != null)
            {
                if (!category.IsAuthorization(PermissionController.ListDocuments))
                {
                    string message = RESXLib.ResourceManager.GetString("List_document_access_denied", System.Threading.Thread.CurrentThread.CurrentCulture);
                    throw new DocumentAccessDeniedException(string.Format(message, path));
                }
            }
            else
            {
                string message = RESXLib.ResourceManager.GetString("Category_is_null", System.Threading.Thread.CurrentThread.CurrentCulture);
                throw new CategoryNotFoundException(string.Format(message, path));
            }
            #endregion
            #region 构造缓存 & 检查缓存
            // Uses page 0 and int.MaxValue as the page size; string.Format renders the null type
            // name and the empty user name as empty text and the enums by name, so this equals the
            // key InsertDocumentsToCache builds below from null values. The paged overload called
            // with page 0, size int.MaxValue, CreationDate and Descending builds the same key.
            string cacheKey = string.Format(_DocumentsCacheKey, path, null, 0, int.MaxValue, "", SortDocumentsBy.CreationDate, SortOrder.Descending);
            DocumentCollection documents = null;
            // The cache holds a DocumentSet, and this overload returns only its Documents
            // collection.
            DocumentSet ds = (DocumentSet)DataCache.GetItem(cacheKey);
            if (ds != null)
                documents = ds.Documents;
            #endregion
            #region 缓存为空则到DataProvider中查询
            if (documents == null)
            {
                documents = DataProvider.Instance().GetAllDocuments(path);
                // With no paging, the total count is simply the number of documents fetched.
                ds = new DocumentSet(documents.Count);
                // Adds the documents one by one into the set's own DocumentCollection, which
                // throws ArgumentException on a full path repeated regardless of case.
                ds.Documents.Add(documents);
                InsertDocumentsToCache(path, null, 0, int.MaxValue, null, SortDocumentsBy.CreationDate, SortOrder.Descending, ds);
            }
            #endregion
            return documents;
        }
        /// <summary>
        /// 得到前N个文档，按照创建时间倒序。
        /// </summary>
        /// <param name="path">目录。</param>
        /// <param name="topRecords">返回的个数。</param>
        /// <returns>文档列表。</returns>
        public static DocumentCollection GetDocuments(string path, int topRecords)
        {
            // Top-N is page 0 with the requested count as the page size, so it shares cache
            // entries with the paged overload for page 0.
            return GetDocuments(path, 0, topRecords, SortDocumentsBy.CreationDate, SortOrder.Descending).Documents;
        }
        /// <summary>
        /// 得到前N个文档。
        /// </summary>
        /// <param name="path">目录。</param>
        /// <param name="topRecords">找回的文档数量。</param>
        /// <param name="orderBy">排序类型。</param>
        /// <param name="sortOrder">排序方法。</param>
        /// <returns>文档列表。</returns>
        public static DocumentCollection GetDocuments(string path, int topRecords, SortDocumentsBy orderBy, SortOrder sortOrder)
        {
            return GetDocuments(path, 0, topRecords, orderBy, sortOrder).Documents;
        }
        /// <summary>
        /// 分页方式得到文档，按照创建时间倒序。
        /// </summary>
        /// <param name="path">目录。</param>
        /// <param name="pageIndex">当前页。</param>
        /// <param name="pageSize">每页数量。</param>
        /// <returns>文档列表。</returns>
        public static DocumentSet GetDocuments(string path, int pageIndex, int pageSize)
        {
            // Defaults to CreationDate descending, so it shares cache entries with the full
            // overload called with those values.
            return GetDocuments(path, pageIndex, pageSize, SortDocumentsBy.CreationDate, SortOrder.Descending);
        }
        /// <summary>
        /// 分页方式得到文档。
        /// </summary>
        /// <param name="path">目录。</param>
        /// <param name="pageIndex">当前页。</param>
        /// <param name="pageSize">每页数量。</param>
        /// <param name="orderBy">排序类型。</param>
        /// <param name="sortOrder">排序方法。</param>
        /// <returns>文档列表。</returns>
        public static DocumentSet GetDocuments(string path, int pageIndex, int pageSize, SortDocumentsBy orderBy, SortOrder sortOrder)
        {
            #region 检查当前用户对此分类是否有读取的权限
            Category category = CategoryController.GetCategory(path);
            if (category != null)
            {
                if (!category.IsAuthorization(PermissionController.ListDocuments))
                {
                    string message = RESXLib.ResourceManager.GetString("List_document_access_denied", System.Threading.Thread.CurrentThread.CurrentCulture);
                    throw new DocumentAccessDeniedException(string.Format(message, path));
                }
            }
            else
            {
                string message = RESXLib.ResourceManager.GetString("Category_is_null", System.Threading.Thread.CurrentThread.CurrentCulture);
                throw new CategoryNotFoundException(string.Format(message, path));
            }
            #endregion
            #region 构造缓存 & 检查缓存
            // The enums are formatted by name here, while InsertDocumentsToCache passes the enum
            // values straight to string.Format; both produce the member name, so the lookup key
            // and the stored key match.
            string cacheKey = string.Format(_DocumentsCacheKey, path, null, pageIndex, pageSize, "", orderBy.ToString(), sortOrder.ToString());
            DocumentSet ds = (DocumentSet)DataCache.GetItem(cacheKey);
            #endregion
            #region 缓存为空则到DataProvider中查询
            if (ds == null)
            {
                int totalCount;
                // The set is sized by the provider's out totalCount, not by the number of
                // documents on this page.
                DocumentCollection documents = DataProvider.Instance().GetDocuments(path, pageIndex, pageSize, orderBy, sortOrder, out totalCount);
                ds = new DocumentSet(totalCount);
                ds.Documents.Add(documents);
                // Stored under the key built above, because a null type name and a null user name
                // format as the same empty text that the lookup used.
                InsertDocumentsToCache(path, null, pageIndex, pageSize, null, orderBy, sortOrder, ds);
            }
            #endregion
            return ds;
        }
        /// <summary>
        /// 得到前N个文档。
        /// </summary>
        /// <param name="path">目录。</param>
        /// <param name="typeName">文档类型。</param>
        /// <param name="topRecords">返回的个数。</param>
        /// <returns>文档列表。</returns>
        public static DocumentCollection GetDocuments(string path, string typeName, int topRecords)
        {
            return GetDocuments(path, typeName, 0, topRecords, SortDocumentsBy.CreationDate, SortOrder.Descending).Documents;
        }
        /// <summary>
        /// 得到前N个文档。
        /// </summary>
        /// <param name="path">目录。</param>
        /// <param name="typeName">文档类型。</param>
        /// <param name="topRecords">返回的个数。</param>
        /// <param name="orderBy">文档排序类型：根据点击、评论、时间排序。</param>
        /// <param name="sortOrder">排序方式：顺序排列、逆序排列。</param>
        /// <returns>文档列表。</returns>
        public static DocumentCollection GetDocuments(string path, string typeName, int topRecords, SortDocumentsBy orderBy, SortOrder sortOrder)
        {
            return GetDocuments(path, typeName, 0, topRecords, orderBy, sortOrder).Documents;
        }
        /// <summary>
        /// 分页方式得到文档。
        /// </summary>
        /// <param name="path">目录。</param>
        /// <param name="typeName">文档类型。</param>
        /// <param name="pageIndex">当前页。</param>
        /// <param name="pageSize">每页数量。</param>
        /// <returns>文档列表。</returns>
        public static DocumentSet GetDocuments(string path, string typeName, int pageIndex, int pageSize)
        {
            return GetDocuments(path, typeName, pageIndex, pageSize, SortDocumentsBy.CreationDate, SortOrder.Descending);
        }
        /// <summary>
        /// 分页方式得到文档。
        /// </summary>
        /// <param name="path">目录路径。</param>
        /// <param name="typeName">文档类型。</param>
        /// <param name="pageIndex">当前页。</param>
        /// <param name="pageSize">每页数量。</param>
        /// <param name="orderBy">文档排序类型：根据点击、评论、时间排序。</param>
        /// <param name="sortOrder">排序方式：顺序排列、逆序排列。</param>
        /// <returns>文档列表。</returns>
        public static DocumentSet GetDocuments(string path, string typeName, int pageIndex, int pageSize, SortDocumentsBy orderBy, SortOrder sortOrder)
        {
            #region 检查当前用户对此分类是否有读取的权限
            Category category = CategoryController.GetCategory(path);
            if (category != null)
            {
                if (!category.IsAuthorization(PermissionController.ListDocuments))
                {
                    string message = RESXLib.ResourceManager.GetString("List_document_access_denied", System.Threading.Thread.CurrentThread.CurrentCulture);
                    throw new DocumentAccessDeniedException(string.Format(message, path));
                }
            }
            else
            {
                string message = RESXLib.ResourceManager.GetString("Category_is_null", System.Threading.Thread.CurrentThread.CurrentCulture);
                throw new CategoryNotFoundException(string.Format(message, path));
            }
            #endregion
            #region 当typeName为空则返回无约束分页查询文档
            // With no type name the call forwards to the untyped overload, which repeats the
            // permission check and uses the untyped cache key.
            if (string.IsNullOrEmpty(typeName))
            {
                return GetDocuments(path, pageIndex, pageSize, orderBy, sortOrder);
            }
            #endregion
            #region 构造缓存 & 检查缓存
            // The type name fills the typeName slot, so each name gets its own entries;
            // RemoveDocumentsCacheByPathPattern matches any typeName text and clears these
            // together with the untyped lists.
            string cacheKey = string.Format(_DocumentsCacheKey, path, typeName, pageIndex, pageSize, "", orderBy.ToString(), sortOrder.ToString());
            DocumentSet ds = (DocumentSet)DataCache.GetItem(cacheKey);
            #endregion
            #region 缓存为空则到DataProvider中查询
            if (ds == null)
            {
                // The type is resolved only on a miss: the provider is queried by TypeID while the
                // cache is keyed by the name, and an unknown name throws TypeNotFoundException
                // before anything is stored.
                TypeInfo t = null;
                //找到类型
                t = TypeController.GetType(path, typeName);
                if (t == null)
                {
                    string message = RESXLib.ResourceManager.GetString("Type_not_found", System.Threading.Thread.CurrentThread.CurrentCulture);
                    throw new TypeNotFoundException(string.Format(message, path, typeName));
                }
                int typeId = t.TypeID;
                int totalCount;
                DocumentCollection documents = DataProvider.Instance().GetDocuments(path, typeId, pageIndex, pageSize, orderBy, sortOrder, out totalCount);
                ds = new DocumentSet(totalCount);
                ds.Documents.Add(documents);
                InsertDocumentsToCache(path, typeName, pageIndex, pageSize, null, orderBy, sortOrder, ds);
            }
            #endregion
            return ds;
        }
        /// <summary>
        /// 得到文档组合
        /// </summary>
        /// <param name="path">目录</param>
        /// <param name="typeNames">文档类型</param>
        /// <param name="topRecords">返回记录数</param>
        /// <returns>文档组合</returns>
        public static DocumentCollection GetDocuments(string path, string[] typeNames, int topRecords)
        {
            return GetDocuments(path, typeNames, 0, topRecords, SortDocumentsBy.CreationDate, SortOrder.Descending).Documents;
        }
        /// <summary>
        /// 得到文档组合
        /// </summary>
        /// <param name="path">目录</param>
        /// <param name="typeNames">文档类型</param>
        /// <param name="topRecords">返回记录数</param>
        /// <param name="orderBy">排序</param>
        /// <param name="sortOrder">排序方式</param>
        /// <returns>文档组合</returns>
        public static DocumentCollection GetDocuments(string path, string[] typeNames, int topRecords, SortDocumentsBy orderBy, SortOrder sortOrder)
        {
            return GetDocuments(path, typeNames, 0, topRecords, orderBy, sortOrder).Documents;
        }
        /// <summary>
        /// 得到文档组合
        /// </summary>
        /// <param name="path">目录</param>
        /// <param name="typeNames">文档类型</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页面大小</param>
        /// <returns>文档集对象</returns>
        public static DocumentSet GetDocuments(string path, string[] typeNames, int pageIndex, int pageSize)
        {
            return GetDocuments(path, typeNames, pageIndex, pageSize, SortDocumentsBy.CreationDate, SortOrder.Descending);
        }
        /// <summary>
        /// 得到文档组合
        /// </summary>
        /// <param name="path">目录</param>
        /// <param name="typeNames">文档类型</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页面大小</param>
        /// <param name="orderBy">排序</param>
        /// <param name="sortOrder">排序方式</param>
        /// <returns>文档集对象</returns>
        public static DocumentSet GetDocuments(string path, string[] typeNames, int pageIndex, int pageSize, SortDocumentsBy orderBy, SortOrder sortOrder)
        {
            #region 处理typeNames.Length==1的情况
            // A single name goes to the string overload before any check here, so it uses that
            // overload's permission check and its key, which has no trailing comma.
            if (typeNames.Length == 1)
            {
                return GetDocuments(path, typeNames[0], pageIndex, pageSize, orderBy, sortOrder);
            }
            #endregion
            #region 检查当前用户对此分类是否有读取的权限
            Category category = CategoryController.GetCategory(path);
            if (category != null)
            {
                if (!category.IsAuthorization(PermissionController.ListDocuments))
                {
                    string message = RESXLib.ResourceManager.GetString("List_document_access_denied", System.Threading.Thread.CurrentThread.CurrentCulture);
                    throw new DocumentAccessDeniedException(string.Format(message, path));
                }
            }
            else
            {
                string message = RESXLib.ResourceManager.GetString("Category_is_null", System.Threading.Thread.CurrentThread.CurrentCulture);
                throw new CategoryNotFoundException(string.Format(message, path));
            }
            #endregion
            #region 构造适合的typeName
            // Joins the names with a trailing comma, so {"news", "blog"} gives news,blog,. Order
            // matters: {"blog", "news"} builds a different key and a separate cache entry.
            string TypeNamesTotal = null;
            for (int i = 0; i < typeNames.Length; i++)
            {
                TypeNamesTotal += typeNames[i] + ",";
            }
            #endregion
            #region 构造缓存 & 检查缓存
            string cacheKey = string.Format(_DocumentsCacheKey, path, TypeNamesTotal, pageIndex, pageSize, "", orderBy.ToString(), sortOrder.ToString());
            DocumentSet ds = (DocumentSet)DataCache.GetItem(cacheKey);
            #endregion
            #region 缓存为空则到DataProvider中查询
            if (ds == null)
            {
                // Every name is resolved before the provider call, and typeIDs keeps the order of
                // typeNames; the first unknown name throws TypeNotFoundException and nothing is
                // cached.
                int[] typeIDs = new int[typeNames.Length];
                for (int i = 0; i < typeNames.Length; i++)
                {
                    TypeInfo t = null;
                    //找到类型
                    t = TypeController.GetType(path, typeNames[i]);
                    if (t == null)
                    {
                        string message = RESXLib.ResourceManager.GetString("Type_not_found", System.Threading.Thread.CurrentThread.CurrentCulture);
                        throw new TypeNotFoundException(string.Format(message, path, typeNames[i]));
                    }
                    typeIDs[i] = t.TypeID;
                }
                int totalCount;
                DocumentCollection documents = DataProvider.Instance().GetDocuments(path, typeIDs, pageIndex, pageSize, orderBy, sortOrder, out totalCount);
                ds = new DocumentSet(totalCount);
                ds.Documents.Add(documents);
                // Stored under the joined names so that it matches the lookup key above.
                InsertDocumentsToCache(path, TypeNamesTotal, pageIndex, pageSize, null, orderBy, sortOrder, ds);
            }
            #endregion
            return ds;
        }
        /// <summary>
        /// 根据UserName查找文件夹下的文档,返回文档集。
        /// </summary>
        /// <param name="path">文件夹路径</param>
        /// <param name="userName">用户名</param>
        /// <param name="topRecords">查询数量</param>
        /// <returns>文档集</returns>
        public static DocumentCollection FindDocumentsByUserName(string path, string userName, int topRecords)
        {
            // Top-N is page 0 with the requested count as the page size, so it reuses the paged
            // overload's cache entry for page 0.
            return FindDocumentsByUserName(path, userName, 0, topRecords).Documents;
        }
        /// <summary>
        /// 根据UserName查找文件夹下的文档，返回文档集；
        /// </summary>
        /// <param name="path">文件夹路径</param>
        /// <param name="userName">用户名</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">每页数量</param>
        /// <returns>文档集</returns>
        public static DocumentSet FindDocumentsByUserName(string path, string userName, int pageIndex, int pageSize)
        {
            #region 检查当前用户对此分类是否有读取的权限
            Category category = CategoryController.GetCategory(path);
            if (category != null)
            {
                if (!category.IsAuthorization(PermissionController.ListDocuments))
                {
                    string message = RESXLib.ResourceManager.GetString("List_document_access_denied", System.Threading.Thread.CurrentThread.CurrentCulture);
                    throw new DocumentAccessDeniedException(string.Format(message, path));
                }
            }
            else
            {
                string message = RESXLib.ResourceManager.GetString("Category_is_null", System.Threading.Thread.CurrentThread.CurrentCulture);
                throw new CategoryNotFoundException(string.Format(message, path));
            }
            #endregion
            #region 构造缓存 & 检查缓存
            // The user name fills the UN slot and the type slot stays empty. The sort slots are
            // fixed to CreationDate descending, and the provider call takes no sort arguments.
            string cacheKey = string.Format(_DocumentsCacheKey, path, null, pageIndex, pageSize, userName, SortDocumentsBy.CreationDate, SortOrder.Descending);
            DocumentSet ds = (DocumentSet)DataCache.GetItem(cacheKey);
            #endregion
            #region 缓存为空则到DataProvider中查询
            if (ds == null)
            {
                int totalCount;
                DocumentCollection documents = DataProvider.Instance().FindDocumentsByUserName(path, userName, pageIndex, pageSize, out totalCount);
                ds = new DocumentSet(totalCount);
                ds.Documents.Add(documents);
                InsertDocumentsToCache(path, null, pageIndex, pageSize, userName, SortDocumentsBy.CreationDate, SortOrder.Descending, ds);
            }
            #endregion
            return ds;
        }
        #endregion
        #region 新建Document,并更新(公共方法)
        /// <summary>
        /// 创建文档
        /// </summary>
        /// <param name="path">分类路径</param>
        /// <param name="subject">文档主题</param>
        public static void Create(string path, string subject)
        {
            Document document = new Document();
            document.Path = path;
            document.Subject = subject;
            document.Create();
        }
        #endregion
        #region 删除Document
        /// <summary>
        /// 删除文档.
        /// </summary>
        /// <param name="path">文件系统路径。</param>
        /// <param name="name">文档全名。</param>
        public static void Delete(string path, string name)
        {
            // Because this goes through GetDocument, deleting needs ReadDocument permission and
            // may act on a cached copy; a missing document makes the call do nothing, and a denied
            // one throws before Delete runs.
            Document doc = GetDocument(path, name);
            if (doc != null)
                doc.Delete();
        }
        #endregion
        #region 文档缓存（内部方法）
        /// <summary>
        /// Accepts any DocumentBase and stores it under the same single-document key that
        /// GetDocument reads.
        /// </summary>
        internal static void InsertDocumentToCache(string path, string name, DocumentBase d)
        {
            string cacheKey = string.Format(_SingleDocumentCacheKey, path, name);
            DataCache.Insert(cacheKey, d);
        }
        /// <summary>
        /// Enum arguments are formatted by member name and null strings as empty text, which
        /// matches the keys the public reads build.
        /// </summary>
        internal static void InsertDocumentsToCache(string path, string typeName, int pageIndex, int pageSize, string userName, SortDocumentsBy sortBy, SortOrder sortOrder, DocumentSet ds)
        {
            string cacheKey = string.Format(_DocumentsCacheKey, path, typeName, pageIndex, pageSize, userName, sortBy, sortOrder);
            DataCache.Insert(cacheKey, ds);
        }
        /// <summary>
        /// Removes one exact entry, so path and name must be the same text used when it was stored;
        /// no path repair is applied here.
        /// </summary>
        internal static void RemoveDocumentCache(string path, string name)
        {
            string cacheKey = string.Format(_SingleDocumentCacheKey, path, name);
            DataCache.Remove(cacheKey);
        }
        /// <summary>
        /// Runs one removal per path returned by GetParentPaths. The pattern fixes the path
        /// directly before -typeName:, so each pass removes the lists of exactly that path for
        /// every type, page, user name and sort.
        /// </summary>
        internal static void RemoveDocumentsCacheByPathPattern(string path)
        {
            //删除所有父节点分类下文档列表的缓存
            Stack<string> paths = Path.GetParentPaths(path);
            foreach (string p in paths)
            {
                // The path is escaped, so it is matched as written.
                string pattern = string.Format(_RemoveDocumentsCacheByPathPattern, System.Text.RegularExpressions.Regex.Escape(p));
                DataCache.RemoveByPattern(pattern);
            }
        }
        /// <summary>
        /// No delimiter follows the path in the pattern, so it removes single documents of this
        /// path and of any path that begins with it; for path P, a key for path Psub also matches.
        /// The document-path: prefix does not match list keys, which start with documents-path:.
        /// </summary>
        internal static void RemoveDocumentCacheByPattern(string path)
        {
            string pattern = string.Format(_RemoveDocumentCacheByPattern, System.Text.RegularExpressions.Regex.Escape(path));
            DataCache.RemoveByPattern(pattern);
        }
        #endregion

    }

    /// <summary>
    /// 文档信息的集合。
    /// </summary>
    [Serializable]
    public sealed class DocumentCollection : System.Collections.ICollection
    {
        /// <summary>
        /// Maps each document's FullPath to its position in _Values, compared case-insensitively
        /// under the current culture; every mutation must keep it in step with _Values.
        /// </summary>
        private System.Collections.Hashtable _Indices;
        /// <summary>
        /// Once set, Add and Remove throw NotSupportedException.
        /// </summary>
        private bool _ReadOnly;
        /// <summary>
        /// Documents in insertion order; SetReadOnly replaces this with a read-only wrapper.
        /// </summary>
        private ArrayList _Values;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DocumentCollection()
        {
            // Because of this comparer, two documents whose full paths differ only in case count
            // as duplicates.
            _Indices = new Hashtable(10, StringComparer.CurrentCultureIgnoreCase);
            _Values = new ArrayList();
        }

        /// <summary>
        /// 添加节点
        /// </summary>
        /// <param name="document">Document</param>
        public void Add(Document document)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (_ReadOnly)
                throw new NotSupportedException();
            // The list add comes first to get the position. If the index add then throws, for
            // example ArgumentException on a duplicate FullPath, the list entry is removed again
            // so that both structures hold the same members.
            int index = _Values.Add(document);
            try
            {
                _Indices.Add(document.FullPath, index);
            }
            catch
            {
                _Values.RemoveAt(index);
                throw;
            }
        }
        /// <summary>
        /// 将文档列表添加到此集合中
        /// </summary>
        /// <param name="documents">文档列表</param>
        public void Add(DocumentCollection documents)
        {
            // A duplicate partway through throws and leaves the documents before it already added.
            foreach (Document document in documents)
            {
                Add(document);
            }
        }
        /// <summary>
        /// 清除所有节点
        /// </summary>
        public void Clear()
        {
            // After SetReadOnly the wrapped list throws NotSupportedException here, before the
            // index is cleared.
            _Values.Clear();
            _Indices.Clear();
        }

        /// <summary>
        /// 得到迭代器
        /// </summary>
        /// <returns>迭代器</returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Enumerates in insertion order; the index plays no part.
            return _Values.GetEnumerator();
        }
        /// <summary>
        /// 删除指定Path下文档
        /// </summary>
        /// <param name="path">文档路径</param>
        /// <param name="name">文档全名</param>
        public void Remove(string path, string name)
        {

            // The lookup uses path + name against the FullPath keys, case-insensitively; an
            // unknown name leaves the collection unchanged.
            if (_ReadOnly)
                throw new NotSupportedException();
            //合成指定文档url
            string fullPath = path + name;

            //获取该文档在ArrayList中的位置（primary）
            object index = _Indices[fullPath];
            if (index != null && index is int)
            {
                int i = (int)index;
                // After position i is removed, every stored position greater than i is decremented
                // so it still points at its document: with A=0, B=1 and C=2, removing B leaves A=0
                // and C=1.
                if (i < _Values.Count)
                {
                    //在ArrayList中删除之
                    _Values.RemoveAt(i);
                    //再从_Indices中删除之
                    _Indices.Remove(fullPath);

                    //调整_Inices中的索引值
                    ArrayList keysOfChanged = new ArrayList();
                    // The keys are collected first and updated in a second loop so the Hashtable
                    // is not modified while it is being enumerated.
                    foreach (System.Collections.DictionaryEntry de in _Indices)
                    {
                        if ((int)de.Value > i)
                        {
                            keysOfChanged.Add(de.Key);
                        }
                    }
                    foreach (string key in keysOfChanged)
                    {
                        //直接不删除，而是作索引调整；
                        _Indices[key] = (int)_Indices[key] - 1;
                    }
                }
            }

        }
        /// <summary>
        /// 设置为只读集合
        /// </summary>
        public void SetReadOnly()
        {
            if (!_ReadOnly)
            {
                _ReadOnly = true;
                // Wrapping the list makes direct list calls such as Clear fail as well, not only
                // the calls guarded by _ReadOnly. Calling this again does nothing.
                _Values = ArrayList.ReadOnly(_Values);
            }
        }

        /// <summary>
        /// The explicit ICollection.CopyTo accepts an array of any type; the public CopyTo below
        /// takes a Document array.
        /// </summary>
        void System.Collections.ICollection.CopyTo(Array array, int index)
        {
            _Values.CopyTo(array, index);
        }
        /// <summary>
        /// 根据索引返回对应的节点
        /// </summary>
        public Document this[string fullName]
        {
            get
            {
                // An unknown name or a stored position past the end returns null instead of
                // throwing.
                object index = _Indices[fullName];
                if (index == null || !(index is int))
                    return null;
                int i = (int)index;
                if (i >= _Values.Count)
                    return null;
                return (Document)_Values[i];
            }
        }
        /// <summary>
        /// 根据索引返回对应的节点
        /// </summary>
        public Document this[int index]
        {
            get
            {
                // Unlike the string indexer, an out-of-range position throws
                // ArgumentOutOfRangeException from ArrayList.
                return (Document)_Values[index];
            }
        }

        #region 基本实现
        public void CopyTo(Document[] array, int index)
        {
            _Values.CopyTo(array, index);
        }

        public int Count
        {
            get
            {
                return _Values.Count;
            }
        }
        public bool IsSynchronized
        {
            get
            {
                // No locking is done; SyncRoot returns the collection itself for callers that lock
                // externally.
                return false;
            }
        }
        public object SyncRoot
        {
            get
            {
                return this;
            }
        }
        #endregion

    }
}
