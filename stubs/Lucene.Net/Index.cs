// Stands in for the Lucene.Net 1.x API (Lucene.Net.Index) that the index engine calls, and hands
// the work on to Lucene.Net 4.8.
extern alias lucene48;
using L = lucene48::Lucene.Net;
using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using Lucene.Net.Store;

namespace Lucene.Net.Index
{
    public sealed class Term
    {
        internal readonly L.Index.Term inner;

        public Term(string field, string text) { inner = new L.Index.Term(field, text); }
    }

    /// <summary>
    /// Adds documents to an index; with create a new, empty index replaces whatever was there.
    /// The 4.8 writer (and its write lock) is taken at first use, so mergeFactor may be set after
    /// construction and an IndexReader may still delete before the first document is added.
    /// </summary>
    public class IndexWriter
    {
        /// <summary>How many segments gather before they are merged.</summary>
        public int mergeFactor = L.Index.LogMergePolicy.DEFAULT_MERGE_FACTOR;

        private readonly Directory dir;
        private readonly Analyzer analyzer;
        private readonly bool create;
        private L.Index.IndexWriter writer;

        public IndexWriter(Directory d, Analyzer a, bool create)
        {
            dir = d;
            analyzer = a;
            this.create = create;
            d.AddRef();
        }

        private L.Index.IndexWriter W
        {
            get { return writer ?? (writer = Open(dir.inner, dir.path, analyzer, create, mergeFactor)); }
        }

        public void AddDocument(Document doc) { W.AddDocument(doc.inner); }

        /// <summary>Merges the index into one segment.</summary>
        public void Optimize() { W.ForceMerge(1); }

        /// <summary>Commits and releases the write lock.</summary>
        public void Close()
        {
            Close(W, dir.path);
            dir.Close();
        }

        internal static L.Index.IndexWriter Open(L.Store.Directory d, string path, Analyzer a, bool create, int mergeFactor)
        {
            L.Index.LogByteSizeMergePolicy policy = new L.Index.LogByteSizeMergePolicy();
            policy.MergeFactor = mergeFactor;
            L.Index.IndexWriterConfig config = new L.Index.IndexWriterConfig(L.Util.LuceneVersion.LUCENE_48, a.inner);
            config.OpenMode = create ? L.Index.OpenMode.CREATE : L.Index.OpenMode.APPEND;
            config.MergePolicy = policy;
            L.Index.IndexWriter w = new L.Index.IndexWriter(d, config);
            if (create) w.Commit();
            Mark(path);
            return w;
        }

        internal static void Close(L.Index.IndexWriter w, string path)
        {
            w.Dispose();
            Mark(path);
        }

        // 4.8 keeps its commits in segments_N; the empty file "segments" is the sign, tested by the
        // callers and IndexReader.IndexExists, that the folder holds an index. 4.8 removes it when
        // a writer opens, so it is written again after each open and close.
        private static void Mark(string path)
        {
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(path, "segments"), new byte[0]);
        }
    }

    /// <summary>Deletes documents from an existing index; the deletions are committed on Close.</summary>
    public class IndexReader
    {
        private string path;
        private L.Store.Directory dir;
        private L.Index.IndexWriter writer;

        private IndexReader() { }

        public static IndexReader Open(string path)
        {
            IndexReader r = new IndexReader();
            r.path = path;
            r.dir = L.Store.FSDirectory.Open(path);
            return r;
        }

        public static bool IndexExists(string path)
        {
            return System.IO.File.Exists(System.IO.Path.Combine(path, "segments"));
        }

        /// <summary>Deletes every document holding the term.</summary>
        public void Delete(Term term)
        {
            if (writer == null)
                writer = IndexWriter.Open(dir, path, new Analysis.Standard.StandardAnalyzer(), false, L.Index.LogMergePolicy.DEFAULT_MERGE_FACTOR);
            writer.DeleteDocuments(term.inner);
        }

        public void Close()
        {
            if (writer != null) IndexWriter.Close(writer, path);
            dir.Dispose();
        }
    }
}
