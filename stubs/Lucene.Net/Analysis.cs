// Stands in for the Lucene.Net 1.x API (Lucene.Net.Analysis) that the index engine calls, and hands
// the work on to Lucene.Net 4.8.
extern alias lucene48;
using L = lucene48::Lucene.Net;

namespace Lucene.Net.Analysis
{
    public abstract class Analyzer
    {
        internal L.Analysis.Analyzer inner;
    }
}

namespace Lucene.Net.Analysis.Standard
{
    /// <summary>Splits text into words (each CJK character on its own), lower-cases them and drops English stop words.</summary>
    public class StandardAnalyzer : Lucene.Net.Analysis.Analyzer
    {
        public StandardAnalyzer()
        {
            inner = new L.Analysis.Standard.StandardAnalyzer(L.Util.LuceneVersion.LUCENE_48);
        }
    }
}
