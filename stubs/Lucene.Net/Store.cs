// Stands in for the Lucene.Net 1.x API (Lucene.Net.Store) that the index engine calls, and hands
// the work on to Lucene.Net 4.8.
extern alias lucene48;
using L = lucene48::Lucene.Net;

namespace Lucene.Net.Store
{
    /// <summary>An index folder. Closing it releases the 4.8 directory once no writer still uses it.</summary>
    public abstract class Directory
    {
        internal string path;
        internal L.Store.Directory inner;
        private int refs = 1;

        internal void AddRef() { refs++; }

        /// <summary>Releases this handle; a writer opened on it keeps working until it is closed.</summary>
        public void Close()
        {
            if (--refs == 0) inner.Dispose();
        }
    }

    public class FSDirectory : Directory
    {
        private FSDirectory() { }

        /// <summary>Opens the folder; with create, makes it if missing and deletes every file in it.</summary>
        public static FSDirectory GetDirectory(string path, bool create)
        {
            if (create)
            {
                System.IO.Directory.CreateDirectory(path);
                foreach (string file in System.IO.Directory.GetFiles(path)) System.IO.File.Delete(file);
            }
            FSDirectory d = new FSDirectory();
            d.path = path;
            d.inner = L.Store.FSDirectory.Open(path);
            return d;
        }
    }
}
