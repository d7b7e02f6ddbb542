using System;
using System.IO;
using CefSharp;
using WELDEDEX.TeacherSpace.CefSharp.RequestHandler;
using Xunit;

namespace TeacherSpace.Tests.CefWrapper
{
    public class LocalFolderSchemeHandlerFactoryTest : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "webdata-" + Guid.NewGuid().ToString("N"));

        public LocalFolderSchemeHandlerFactoryTest()
        {
            Directory.CreateDirectory(Path.Combine(folder, "exam"));
            File.WriteAllText(Path.Combine(folder, "exam", "my page.html"), "<html/>");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ServesFileOfTheFolderUnderTheAddressPath()
        {
            var handler = new LocalFolderSchemeHandlerFactory(folder).Create(null, null, "http", new Request("http://weldedex-webdata/exam/my%20page.html?x=1"));

            Assert.Equal("text/html", handler.MimeType);
            using (var reader = new StreamReader(handler.GetStream()))
            {
                Assert.Equal("<html/>", reader.ReadToEnd());
            }
        }

        [Fact]
        public void LeavesMissingFileToTheBrowser()
        {
            Assert.Null(new LocalFolderSchemeHandlerFactory(folder).Create(null, null, "http", new Request("http://weldedex-webdata/exam/none.html")));
        }

        private class Request : IRequest
        {
            public Request(string url)
            {
                Url = url;
            }

            public string Url { get; }
        }
    }
}
