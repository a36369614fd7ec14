/*
 * Maintains and queries a Lucene index per category. One Delete overload removes index entries
 * whose path starts with a given prefix. The other removes entries the data provider reports as
 * deleted. Both delete by the documentID term while holding SearchLock's writer lock.
 * SearchDocuments runs a query with optional sorting, and GetResults turns one page of hits into a
 * DocumentSet of FileSystem documents, including their stored custom property values.
 */
using System;
using Lucene.Net.Search;
using Lucene.Net.Analysis;
using Lucene.Net.Index;
using Cysania.FileSystem;
using Cysania.Data;
using Lucene.Net.Documents;

namespace Cysania.IndexEngine
{
    public sealed class Search
    {
        /// <summary>
        /// 根据path删除索引中的document
        /// </summary>
        public static Hits Delete(string indexCategoryPath, string path)
        {
            string indexFilePath = IndexManager.GetIndexFilePath(Cysania.FileSystem.Path.CheckRepairPath(indexCategoryPath));

            // Because the query is a PrefixQuery, "/a" matches "/a/b" and also "/ab".
            Term term = new Term("path", path);
            Query query = new PrefixQuery(term);

            // The searcher only finds the matches; the deletion itself goes through a separate
            // IndexReader, keyed on each hit's documentID.
            IndexSearcher indexSearcher = new IndexSearcher(indexFilePath);
            Hits hits = indexSearcher.Search(query);

            IndexReader indexReader = IndexReader.Open(indexFilePath);
            bool locked = false;
            try
            {
                // 取得写锁, n毫秒超时
                SearchLock.AquireWriter(30);
                // The flag is set only after AquireWriter returns, so the finally block releases
                // only a lock that was actually obtained.
                locked = true;
                if (hits.Length() > 0)
                {
                    for (int i = 0; i < hits.Length(); i++)
                    {
                        // Deleting by the documentID term removes every index entry that carries
                        // that ID, not just the matched one.
                        string documentID = hits.Doc(i).Get("documentID");
                        indexReader.Delete(new Term("documentID", documentID));
                    }
                }
            }
            finally
            {
                indexReader.Close();
                indexSearcher.Close();
                if (locked) SearchLock.ReleaseWriter();
            }

            return hits;
        }

        /// <summary>
        /// 删除此分类下所有被删除的document
        /// </summary>
        public static void Delete(string indexCategoryPath)
        {
            string indexFilePath = IndexManager.GetIndexFilePath(Cysania.FileSystem.Path.CheckRepairPath(indexCategoryPath));

            // The IDs are fetched with the category path as passed in, while the index location
            // uses the repaired path.
            Guid[] documentIDs = DataProvider.Instance().Indexer_GetDeletedDocuments(indexCategoryPath);
            if (documentIDs.Length > 0)
            {
                // Nothing happens when there are no IDs, or when no index exists at that location.
                if (IndexReader.IndexExists(indexFilePath))
                {
                    // 取得写锁, n毫秒超时
                    SearchLock.AquireWriter(30);

                    IndexReader indexReader = null;
                    try
                    {
                        indexReader = IndexReader.Open(indexFilePath);
                        for (int i = 0; i < documentIDs.Length; i++)
                        {
                            indexReader.Delete(new Term("documentID", documentIDs[i].ToString()));
                        }
                    }
                    finally
                    {
                        if (indexReader != null) indexReader.Close();
                        SearchLock.ReleaseWriter();
                    }
                }
            }
        }

        /// <summary>
        /// 搜索Document,返回DocumentSet集合
        /// </summary>
        public static DocumentSet SearchDocuments(string indexCategoryPath, int pageIndex, int pageSize, Query query, string sortBy, bool reverse)
        {
            IndexSearcher indexSearcher = new IndexSearcher(IndexManager.GetIndexFilePath(indexCategoryPath));

            Hits hits;
            try
            {
                // A null or empty sortBy keeps Lucene's relevance order; otherwise results are
                // sorted by that field, and reverse flips the order.
                if (string.IsNullOrEmpty(sortBy))
                    hits = indexSearcher.Search(query);
                else
                    hits = indexSearcher.Search(query, new Sort(sortBy, reverse));

                // Paging runs before the finally block closes the searcher, because GetResults
                // reads stored fields through the hits.
                return GetResults(hits, pageIndex, pageSize);
            }
            finally
            {
                indexSearcher.Close();
            }
        }

        /// <summary>
        /// 根据搜索结果得到DocumentSet文档对象集合
        /// </summary>
        public static DocumentSet GetResults(Hits hits, int pageIndex, int pageSize)
        {
            // pageIndex is zero-based. Index 2 with size 10 covers hits 20 to 29; with 25 hits,
            // end clamps to 25 and five documents are built. If start is past the last hit, the
            // loop does not run.
            int start = pageIndex * pageSize;
            int end = start + pageSize;
            if (hits.Length() < end)
            {
                end = hits.Length();
            }

            // The set is sized with the total hit count, not the page length.
            DocumentSet documentSet = new DocumentSet(hits.Length());
            for (int i = start; i < end; i++)
            {
                Cysania.FileSystem.Document document = new Cysania.FileSystem.Document();
                document.Name = hits.Doc(i).Get("documentName");
                document.Subject = hits.Doc(i).Get("subject");
                document.CreationDate = DateField.StringToDate(hits.Doc(i).Get("creationDate"));
                document.UpdateDate = DateField.StringToDate(hits.Doc(i).Get("updateDate"));
                document.Path = hits.Doc(i).Get("path");
                document.UserName = hits.Doc(i).Get("userName");
                document.DocumentID = new Guid(hits.Doc(i).Get("documentID"));
                // Each stored field whose name equals a custom property's ID, as a string,
                // supplies that property's value by name; unstored fields are ignored.
                foreach (Field field in hits.Doc(i).Fields())
                {
                    Cysania.Custom.CustomPropertyCollection customProperties = document.Properties;
                    foreach (Cysania.Custom.CustomProperty customProperty in customProperties)
                    {
                        if (customProperty.CustomPropertyID.ToString() == field.Name() && field.IsStored())
                        {
                            document.SetPropertyValue(customProperty.Name, hits.Doc(i).Get(field.Name()));
                            break;
                        }
                    }
                }
                // If Add throws, the exception is swallowed, so that document is left out and the
                // page continues with the rest.
                try
                {
                    documentSet.Documents.Add(document);
                }
                catch { }
            }
            return documentSet;
        }
    }
}
