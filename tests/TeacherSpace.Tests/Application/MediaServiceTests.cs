using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Application.RequestData;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using Xunit;

namespace TeacherSpace.Tests.Application
{
    [Collection("AppVersion")]
    public class MediaServiceTests
    {
        [Fact]
        public async Task UploadCourseware_SignsPutsTheFileAndCallsBack()
        {
            string signedUrl = null;
            using (var server = new TestServer(r =>
            {
                switch (r.Path)
                {
                    case "/api/media/api/v1/media/getSignatureUrl": return TestServer.Ok(new { FileId = "f1", SignedUrl = signedUrl });
                    case "/obs/f1": return "";
                    case "/api/media/api/v1/media/callback": return TestServer.Ok(new { Id = "f1", fileName = "a.pptx" });
                }
                return null;
            }))
            {
                signedUrl = server.Url + "obs/f1?signature=s";
                AppVersion.SetLoginUrl(server.Url);
                var file = Path.GetTempFileName();
                File.WriteAllText(file, "slides");
                var media = AppServices.Resolve<IMediaService>();

                var signature = media.GetSignatureUrl(new MediaSignature { fileName = "a.pptx", mediaType = "" });
                Assert.True(await media.UploadFileToObs(signature.Result.SignedUrl, file));
                var callback = media.MediaCallback(signature.Result.FileId);

                Assert.Equal("f1", callback.Result.Id);
                Assert.Contains("a.pptx", server.Requests.Single(r => r.Path.EndsWith("/getSignatureUrl")).Body);
                var put = server.Requests.Single(r => r.Method == "PUT");
                Assert.Equal("slides", put.Body);
                Assert.Contains("id=f1", server.Requests.Single(r => r.Path.EndsWith("/callback")).Query);
                File.Delete(file);
            }
        }

        [Fact]
        public async Task Upload_RefusedByTheStorage_IsReportedAsFailed()
        {
            using (var server = new TestServer(r => null))
            {
                var file = Path.GetTempFileName();
                File.WriteAllText(file, "slides");

                Assert.False(await AppServices.Resolve<IMediaService>().UploadFileToObs(server.Url + "obs/f1?signature=s", file));
                File.Delete(file);
            }
        }

        [Fact]
        public void Signature_RefusedByTheServer_GivesNoUploadAddress()
        {
            using (var server = new TestServer(r => "{\"code\":1,\"message\":\"no\"}"))
            {
                AppVersion.SetLoginUrl(server.Url);

                var signature = AppServices.Resolve<IMediaService>().GetSignatureUrl(new MediaSignature { fileName = "a.pptx" });

                Assert.Null(signature.Result);
            }
        }
    }
}
