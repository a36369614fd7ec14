using System;
using System.Text.RegularExpressions;
using Cysania.FileSystem;
using Cysania.Data;

namespace Cysania.IndexEngine
{
    /// <summary>
    /// 建立索引的数据来源：每次只索引上次索引完成之后的文档，并先删除已被删除文档的索引。
    /// </summary>
    public abstract class EntryData
    {
        /// <summary>
        /// 匹配 HTML 标记。
        /// </summary>
        protected static readonly Regex RegexStripHTML = new Regex("<[^>]*>", RegexOptions.Compiled);

        /// <summary>
        /// 由文档生成索引文档。
        /// </summary>
        protected abstract Lucene.Net.Documents.Document CreateDoc(DocumentBase d);

        /// <summary>
        /// 把 indexCategoryPath 下需要索引的文档加入 indexer。
        /// </summary>
        public virtual void BuildItems(string indexCategoryPath, string indexFilePath, Indexer indexer)
        {
            // Deletions go first: the indexer takes the index's write lock at its first document.
            Search.Delete(indexCategoryPath);

            // The time of the last completed indexing is kept in the index folder, so a new
            // (emptied) index starts again from the earliest date SQL Server takes.
            string lastIndexFile = System.IO.Path.Combine(indexFilePath, "lastIndexCompleted");
            DateTime lastIndexCompleted = System.IO.File.Exists(lastIndexFile)
                ? new DateTime(long.Parse(System.IO.File.ReadAllText(lastIndexFile)))
                : System.Data.SqlTypes.SqlDateTime.MinValue.Value;

            DateTime lastDocumentCreateDate;
            DocumentCollection documents = DataProvider.Instance().GetIndexDocuments(indexCategoryPath, lastIndexCompleted, out lastDocumentCreateDate);
            foreach (DocumentBase d in documents)
            {
                // documentID and path are what Search deletes by and reads back.
                Lucene.Net.Documents.Document doc = CreateDoc(d);
                doc.Add(Lucene.Net.Documents.Field.Keyword("documentID", d.DocumentID.ToString()));
                doc.Add(Lucene.Net.Documents.Field.Keyword("path", d.Path));
                indexer.AddDocument(doc);
                DataProvider.Instance().Indexer_AddDocument(d.DocumentID, indexCategoryPath);
            }

            System.IO.File.WriteAllText(lastIndexFile, lastDocumentCreateDate.Ticks.ToString());
        }
    }
}
