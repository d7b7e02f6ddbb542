/*
 * Wraps another stream so callers see only the content after a package header. Position, Length,
 * Seek and SetLength are shifted by the meta's HeaderLength, while Read, Write and Flush pass
 * straight through. The read constructor tries to parse a header at the start of the stream and
 * falls back to an empty meta with HeaderLength 0. The write constructor takes a meta whose
 * HeaderLength is already set and only moves past that space. The wrapper owns the inner stream:
 * disposing it disposes the inner one, and every later call that goes through CheckDisposed
 * throws.
 */
using System;
using System.IO;

namespace lanvoto.utility.Package
{
    /// <summary>
    /// 带文件头的文件流.
    /// </summary>
    public class PackageStream : Stream
    {
        #region 数据成员

        private Stream mUnderlyingStream;

        private readonly PackageMeta mMeta;

        #endregion

        #region 构造函数
#pragma warning disable 0169
        /// <summary>
        /// 用于读取.
        /// </summary>
        /// <param name="underlyingStream"></param>
        public PackageStream(Stream underlyingStream)
        {
            this.mUnderlyingStream = underlyingStream;
            // 读出文件头；没有文件头时整个流都是内容
            PackageMeta meta;
            // The header is parsed from the start, so the position is reset no matter where the
            // caller left it.
            this.mUnderlyingStream.Position = 0;
            // Only a result of 0 counts as a parsed header; any other result gives an empty meta
            // with HeaderLength 0, so the whole stream is treated as content.
            this.mMeta = PackageUtil.TryReadHeader(underlyingStream, out meta) == 0 ? meta : new PackageMeta();

            // With a 120-byte header, the inner position becomes 120 and this wrapper's Position
            // reads 0.
            this.mUnderlyingStream.Position = this.mMeta.HeaderLength;
        }

        /// <summary>
        /// 用于写入.
        /// </summary>
        /// <param name="underlyingStream"></param>
        public PackageStream(Stream underlyingStream, PackageMeta meta)
        {
            this.mUnderlyingStream = underlyingStream;
            this.mMeta = meta;
            // Nothing here writes the header bytes; the position only skips the space HeaderLength
            // reserves.
            this.mUnderlyingStream.Position = meta.HeaderLength;

        }

#pragma warning restore 0169


        #endregion

        #region 属性

        /// <summary>
        /// 文件头.
        /// </summary>
        public PackageMeta FileMeta
        {
            get { return this.mMeta; }
        }

        #endregion

        #region Stream接口实现

        /// <summary>
        /// true.
        /// </summary>
        public override bool CanRead
        {
            get { return true; }
        }

        /// <summary>
        /// true.
        /// </summary>
        public override bool CanSeek
        {
            get { return true; }
        }

        /// <summary>
        /// true.
        /// </summary>
        public override bool CanWrite
        {
            get { return true; }
        }

        /// <summary>
        /// 单位：字节.
        /// </summary>
        public override long Length
        {
            get
            {
                // An inner length of 1000 with a 120-byte header gives 880 content bytes.
                return this.mUnderlyingStream.Length - this.mMeta.HeaderLength;
            }
        }

        public override long Position
        {
            get
            {
                return this.mUnderlyingStream.Position - this.mMeta.HeaderLength;
            }
            set
            {
                // Setting Position to 10 with a 120-byte header puts the inner stream at 130.
                this.mUnderlyingStream.Position = value + this.mMeta.HeaderLength;
            }
        }

        public override void Flush()
        {
            this.CheckDisposed();

            this.mUnderlyingStream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            this.CheckDisposed();

            return this.mUnderlyingStream.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            this.CheckDisposed();

            if (origin == SeekOrigin.Begin)
            {
                // Only Begin offsets need shifting: Seek(0, Begin) with a 120-byte header moves
                // the inner stream to 120 and returns 0.
                return this.mUnderlyingStream.Seek(this.mMeta.HeaderLength + offset, SeekOrigin.Begin) - this.mMeta.HeaderLength;
            }
            else
            {
                // Current and End offsets are already relative, so only the returned position is
                // translated back.
                return this.mUnderlyingStream.Seek(offset, origin) - this.mMeta.HeaderLength;
            }
        }

        public override void SetLength(long value)
        {
            this.CheckDisposed();

            // SetLength(500) with a 120-byte header sets the inner length to 620, so the header is
            // kept.
            this.mUnderlyingStream.SetLength(this.mMeta.HeaderLength + value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            this.CheckDisposed();

            this.mUnderlyingStream.Write(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            if (this.mUnderlyingStream != null)
            {
                this.mUnderlyingStream.Dispose();
                // Clearing the reference makes a second Dispose do nothing and is the state
                // CheckDisposed tests for.
                this.mUnderlyingStream = null;
            }

            base.Dispose(disposing);
        }

        private void CheckDisposed()
        {
            if (this.mUnderlyingStream == null)
            {
                throw new NullReferenceException("Stream is disposed or closed");
            }
        }

        #endregion
    }
}
