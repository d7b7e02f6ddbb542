using System;
using System.IO;
using lanvoto.utility.Package;
using Xunit;

namespace TeacherSpace.Tests.Utility
{
    /// <summary>Package file header (lanvoto.utility.Package): written, then read back through PackageStream.</summary>
    public class PackageTests
    {
        [Fact]
        public void HeaderWrittenAndReadBack_StreamSkipsIt()
        {
            var created = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Local);
            var ms = new MemoryStream();
            var meta = new PackageMeta { Version = 3, CreateTime = created };
            PackageUtil.WriteHeader(ms, meta);
            Assert.Equal(PackageUtil.Mark.Length + 4 + 8, meta.HeaderLength);
            ms.Write(new byte[] { 1, 2, 3 }, 0, 3);

            var stream = new PackageStream(new MemoryStream(ms.ToArray()));

            Assert.Equal(3, stream.FileMeta.Version);
            Assert.Equal(created, stream.FileMeta.CreateTime);
            Assert.Equal(3, stream.Length);
            Assert.Equal(0, stream.Position);
            var content = new byte[3];
            Assert.Equal(3, stream.Read(content, 0, 3));
            Assert.Equal(new byte[] { 1, 2, 3 }, content);
        }

        [Fact]
        public void Seek_ReturnsPositionWithinContent()
        {
            var ms = new MemoryStream();
            PackageUtil.WriteHeader(ms, new PackageMeta { Version = 1, CreateTime = DateTime.Now });
            ms.Write(new byte[] { 1, 2, 3 }, 0, 3);
            var stream = new PackageStream(new MemoryStream(ms.ToArray()));

            Assert.Equal(1, stream.Seek(1, SeekOrigin.Begin));
            Assert.Equal(2, stream.Seek(1, SeekOrigin.Current));
            Assert.Equal(2, stream.Position);
        }

        [Fact]
        public void StreamWithoutHeader_IsAllContent()
        {
            PackageMeta meta;
            Assert.Equal(-1, PackageUtil.TryReadHeader(new MemoryStream(new byte[64]), out meta));

            var stream = new PackageStream(new MemoryStream(new byte[] { 9, 8 }));

            Assert.Equal(0, stream.FileMeta.HeaderLength);
            Assert.Equal(2, stream.Length);
        }
    }
}
