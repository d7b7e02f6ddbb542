using System;
using System.IO;
using System.Security.Cryptography;
using SELMELIO.Utilities;

namespace SELMELIO.HttpProxy.Files
{
    /// <summary>
    /// 资源文件明文的只读可定位视图：打开时读取并解密内部流（EncryptorHelper格式），未加密的文件原样传出；
    /// 内部流会被关闭
    /// </summary>
    public class FileDecryptedStream : Stream
    {
        private readonly MemoryStream mPlain;

        public FileDecryptedStream(Stream encrypted)
        {
            byte[] raw;
            using (encrypted)
            using (var ms = new MemoryStream())
            {
                encrypted.CopyTo(ms);
                raw = ms.ToArray();
            }
            byte[] plain;
            try
            {
                plain = EncryptorHelper.DecryptBytes(raw);
            }
            catch (CryptographicException)
            {
                plain = raw;
            }
            mPlain = new MemoryStream(plain, false);
        }

        public override bool CanRead => true;

        public override bool CanSeek => true;

        public override bool CanWrite => false;

        public override long Length => mPlain.Length;

        public override long Position
        {
            get => mPlain.Position;
            set => mPlain.Position = value;
        }

        public override int Read(byte[] buffer, int offset, int count) => mPlain.Read(buffer, offset, count);

        public override long Seek(long offset, SeekOrigin origin) => mPlain.Seek(offset, origin);

        public override void Flush()
        {
        }

        public override void SetLength(long value) => throw new NotSupportedException();

        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mPlain.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
