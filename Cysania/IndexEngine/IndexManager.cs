/*
 * Builds a search index for a category folder. The index folder under the application root is
 * derived from the category path, and a writer lock is held around the build. The EntryData given
 * to the constructor fills an Indexer, which is closed even when filling fails.
 */
using System.Web;
using Cysania.FileSystem;
namespace Cysania.IndexEngine
{
    public class IndexManager
    {
        private EntryData _indexData;

        public static string GetIndexFilePath(string categoryPath)
        {
            // The index folder is the application root, then cysania_searchIndexFile, then the
            // repaired category path, then indexFiles.
            return HttpRuntime.AppDomainAppPath + "cysania_searchIndexFile" + Path.CheckRepairPath(categoryPath) + "indexFiles";
        }

        public IndexManager(EntryData indexData)
        {
            _indexData = indexData;
        }

        public virtual void BuildIndex(int lockSeconds, string categoryPath)
        {

            try
            {
                SearchLock.AquireWriter(lockSeconds);
                Build(categoryPath);

            }
            finally
            {
                // ReleaseWriter runs in finally, so the lock is released even when Build throws.
                SearchLock.ReleaseWriter();
            }
        }

        public virtual void BuildIndex(string categoryPath)
        {
            BuildIndex(30, categoryPath);
        }

        protected virtual void Build(string indexCategoryPath)
        {
            string indexFilePath = GetIndexFilePath(indexCategoryPath);
            Indexer indexer = new Indexer(indexFilePath);
            try
            {
                _indexData.BuildItems(indexCategoryPath, indexFilePath, indexer);
            }
            finally
            {
                indexer.Close();
            }

        }

    }
}
