using System;
using System.IO;
using System.Text;
using SELMELIO.HttpProxy.Files;
using SELMELIO.Utilities;
using Xunit;

namespace TeacherSpace.Tests
{
    /// <summary>MD5 of uploads and the encryption of packages, textbooks and cached text.</summary>
    public class CryptoTests : IDisposable
    {
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "selmelio-crypto-" + Guid.NewGuid().ToString("N"));

        public CryptoTests()
        {
            Directory.CreateDirectory(mDir);
        }

        public void Dispose()
        {
            Directory.Delete(mDir, true);
        }

        [Fact]
        public void Md5IsLowerCaseHexOfUtf8TextAndOfFileBytes()
        {
            var md5 = new Md5Helper();
            string file = Path.Combine(mDir, "a.txt");
            File.WriteAllText(file, "abc");

            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", md5.GetStringMd5Value("abc"));
            Assert.Equal(md5.GetMd5("abc"), md5.GetFileMd5Value(file));
            Assert.Equal(string.Empty, md5.GetFileMd5Value(Path.Combine(mDir, "missing")));
        }

        [Fact]
        public void EncryptedFileDecryptsToFileAndToMemory()
        {
            string plain = Path.Combine(mDir, "book.pdf");
            string enc = Path.Combine(mDir, "book.enc");
            string dec = Path.Combine(mDir, "book.dec");
            byte[] data = new byte[200000];
            new Random(1).NextBytes(data);
            File.WriteAllBytes(plain, data);
            var helper = new EncryptorHelper();

            helper.EncryptFileAES(plain, enc);
            helper.DecryptFileAES(enc, dec);

            Assert.NotEqual(data, File.ReadAllBytes(enc));
            Assert.Equal(data, File.ReadAllBytes(dec));
            Assert.Equal(data, helper.FileDecrypt(enc));
        }

        [Fact]
        public void DecryptorReadsBase64CipherText()
        {
            string plain = Path.Combine(mDir, "cache.txt");
            string enc = Path.Combine(mDir, "cache.enc");
            File.WriteAllText(plain, "教材缓存", new UTF8Encoding(false));
            var helper = new EncryptorHelper();
            helper.EncryptFileAES(plain, enc);

            Assert.Equal("教材缓存", helper.Decryptor(Convert.ToBase64String(File.ReadAllBytes(enc))));
        }

        [Fact]
        public void FileDecryptedStreamDecryptsAndPassesPlainFilesThrough()
        {
            string plain = Path.Combine(mDir, "p.bin");
            string enc = Path.Combine(mDir, "p.enc");
            File.WriteAllBytes(plain, Encoding.ASCII.GetBytes("resource bytes"));
            new EncryptorHelper().EncryptFileAES(plain, enc);

            using (var s = new FileDecryptedStream(File.OpenRead(enc)))
            using (var r = new StreamReader(s))
            {
                Assert.Equal("resource bytes", r.ReadToEnd());
            }
            using (var s = new FileDecryptedStream(File.OpenRead(plain)))
            using (var r = new StreamReader(s))
            {
                Assert.Equal("resource bytes", r.ReadToEnd());
            }
        }
    }
}
