using System.Threading;

namespace Cysania.IndexEngine
{
	/// <summary>
	/// 负责搜索引擎文件所上的锁。
	/// </summary>
	public class SearchLock	
	{
		private SearchLock()
		{}
		
		private static ReaderWriterLock rwl = null;
		static SearchLock()
		{
			rwl = new ReaderWriterLock();
		}

		/// <summary>
		/// 上 RW 锁中的 R 锁。
		/// </summary>
		/// <param name="timeout">超时秒数。</param>
		public static void AquireReader(int timeout)
		{
			// The timeout is in seconds, and the lock call expects milliseconds. If the lock is
			// not taken in time, ReaderWriterLock throws ApplicationException.
			rwl.AcquireReaderLock(timeout*1000);
		}

		/// <summary>
		/// 释放 RW 锁中的 R 锁。
		/// </summary>
		public static void ReleaseReader()
		{
			// This must be called on the same thread that took the reader lock, once for each time
			// it was taken.
			rwl.ReleaseReaderLock();
		}

		/// <summary>
		/// 释放 RW 锁中的 W 锁。
		/// </summary>
		public static void ReleaseWriter()
		{
			rwl.ReleaseWriterLock();
		}

		/// <summary>
		/// 上 RW 锁中的 W 锁。
		/// </summary>
		/// <param name="timeout">超时秒数。</param>
		public static void AquireWriter(int timeout)
		{
			// A thread that already holds the reader lock cannot take the writer lock this way and
			// will wait until it times out.
			rwl.AcquireWriterLock(timeout*1000);
		}
	}
}
