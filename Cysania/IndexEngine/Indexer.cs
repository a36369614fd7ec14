/*
 * Wraps a Lucene index writer that adds documents to the index held in one folder. The constructor
 * creates a new index when the folder has no segments file, and otherwise opens the existing index
 * and adds to it. Close optimizes the index and then closes the writer and the directory, and only
 * the first call does this; Dispose calls Close, so a using block releases the index.
 */
using System;

namespace Cysania.IndexEngine
{
    public class Indexer : IDisposable
    {
        protected Lucene.Net.Store.Directory dir = null;
        protected Lucene.Net.Index.IndexWriter writer = null;
        private bool disposed = false;
        public Indexer(string physicalPath)
        {
            bool firstTime = false;
            // The segments file shows that an index already exists; when it is missing, firstTime
            // makes both the directory and the writer create a new index.
            if (!System.IO.File.Exists(physicalPath + "\\segments"))
            {
                firstTime = true;
            }

            dir = Lucene.Net.Store.FSDirectory.GetDirectory(physicalPath, firstTime);
            writer = new Lucene.Net.Index.IndexWriter(
                dir,
                new Lucene.Net.Analysis.Standard.StandardAnalyzer(),
                firstTime
                );
            // With a merge factor of 15, segments are merged less often while documents are added,
            // so more segments build up until Optimize runs.
            writer.mergeFactor = 15;
        }

        public void AddDocument(Lucene.Net.Documents.Document doc)
        {
            writer.AddDocument(doc);
        }

        public void Close()
        {
            // The flag makes later calls to Close or Dispose do nothing; if Optimize throws, the
            // flag stays false and the writer stays open.
            if (!disposed)
            {
                // Optimize merges the index into one segment before closing, which can take a long
                // time on a large index.
                writer.Optimize();
                writer.Close();
                dir.Close();

                disposed = true;
            }
        }

        #region IDisposable 成员

        public void Dispose()
        {
            Close();
        }

        #endregion
    }
}
