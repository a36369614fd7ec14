/*
 * A write-only stream used as a response filter: it copies every written byte both to the
 * downstream filter and to a static page file, so the page is sent and saved in one pass. Flush
 * and Close act on both streams, downstream first; reading, seeking and length are not supported.
 */
using System.IO;

namespace Cysania.HttpHandler.ToStaticPage
{
    /// <summary>
    /// 输出过滤流：把页面内容照常交给下游流，同时写入静态页文件。
    /// </summary>
    public class Filter : Stream
    {
        private readonly Stream _sink;
        private readonly FileStream _file;

        /// <param name="sink">原来的 Response.Filter</param>
        /// <param name="fileName">静态页的物理路径（目录不存在时创建）</param>
        public Filter(Stream sink, string fileName)
        {
            _sink = sink;
            // The target folder is created first; FileMode.Create overwrites any existing file at
            // fileName.
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            _file = new FileStream(fileName, FileMode.Create, FileAccess.Write);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Output to the client is written before the file, so a failing file write throws
            // after the client has already received this chunk.
            _sink.Write(buffer, offset, count);
            _file.Write(buffer, offset, count);
        }

        public override void Flush()
        {
            _sink.Flush();
            _file.Flush();
        }

        public override void Close()
        {
            _sink.Close();
            _file.Close();
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new System.NotSupportedException(); } }
        public override long Position
        {
            get { throw new System.NotSupportedException(); }
            set { throw new System.NotSupportedException(); }
        }
        public override int Read(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
        public override void SetLength(long value) { throw new System.NotSupportedException(); }
    }
}
