// Stands in for the Lucene.Net 1.x API (Lucene.Net.Search) that the index engine calls, and hands
// the work on to Lucene.Net 4.8.
extern alias lucene48;
using System;
using L = lucene48::Lucene.Net;
using Lucene.Net.Documents;
using Lucene.Net.Index;

namespace Lucene.Net.Search
{
    public abstract class Query
    {
        internal L.Search.Query inner;
    }

    /// <summary>Matches documents with a term of the field that starts with the given text.</summary>
    public class PrefixQuery : Query
    {
        public PrefixQuery(Term prefix) { inner = new L.Search.PrefixQuery(prefix.inner); }
    }

    /// <summary>Orders hits by the terms of one untokenized field, as strings.</summary>
    public class Sort
    {
        internal readonly L.Search.Sort inner;

        public Sort(string field, bool reverse)
        {
            inner = new L.Search.Sort(new L.Search.SortField(field, L.Search.SortFieldType.STRING, reverse));
        }
    }

    /// <summary>Searches the index in a folder as it was when opened.</summary>
    public class IndexSearcher
    {
        private readonly L.Store.Directory dir;
        private readonly L.Index.DirectoryReader reader;
        private readonly L.Search.IndexSearcher searcher;

        public IndexSearcher(string path)
        {
            dir = L.Store.FSDirectory.Open(path);
            reader = L.Index.DirectoryReader.Open(dir);
            searcher = new L.Search.IndexSearcher(reader);
        }

        /// <summary>All hits, best score first.</summary>
        public Hits Search(Query query) { return Search(query, null); }

        /// <summary>All hits in the order of sort.</summary>
        public Hits Search(Query query, Sort sort)
        {
            int n = Math.Max(1, reader.MaxDoc);
            L.Search.TopDocs top = sort == null ? searcher.Search(query.inner, n) : searcher.Search(query.inner, n, sort.inner);
            return new Hits(searcher, top.ScoreDocs);
        }

        public void Close()
        {
            reader.Dispose();
            dir.Dispose();
        }
    }

    /// <summary>The hits of a search; documents are read while the searcher is open.</summary>
    public sealed class Hits
    {
        private readonly L.Search.IndexSearcher searcher;
        private readonly L.Search.ScoreDoc[] docs;

        internal Hits(L.Search.IndexSearcher searcher, L.Search.ScoreDoc[] docs)
        {
            this.searcher = searcher;
            this.docs = docs;
        }

        public int Length() { return docs.Length; }

        public Document Doc(int n) { return new Document(searcher.Doc(docs[n].Doc)); }
    }
}
