using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Core.Model;
using Xunit;

namespace TeacherSpace.Tests.Application
{
    [Collection("AppVersion")]
    public class CourseFileTests
    {
        [Fact]
        public async Task ExportCourse_PacksAnNbcThatParsesBack()
        {
            var courseId = "c" + Guid.NewGuid().ToString("N");
            using (var server = new TestServer(r =>
            {
                switch (r.Path)
                {
                    case "/api/course/api/v1/course/getCourseById":
                        return TestServer.Ok(new { id = courseId, CourseName = "Lesson", part = "1" });
                    case "/api/course/api/v1/courseRelateResource/getListByCourseId":
                        return TestServer.Ok(new[] { new {
                            id = "d1",
                            coursewareResourceList = new[] {
                                new { id = "r1", resourceId = "res1", resourceName = "Slides/1", fileName = "s.pptx", resourceType = "1", mediaType = "", CourseID = courseId },
                                new { id = "r2", resourceId = "res2", resourceName = "Notes", fileName = "n.pdf", resourceType = "1", mediaType = "pdf", CourseID = courseId } },
                            relateResourceList = new[] { new { id = "e1", resourceId = "exam1", resourceName = "Quiz", fileName = "", resourceType = "9", CourseID = courseId } } } });
                    case "/api/course/api/v1/courseOfflineRecord/getCourseUserConfig":
                        return TestServer.Ok(new { pcIds = new[] { "MAC1" }, courseOffLineExpirationDay = "7" });
                    case "/api/course/api/v1/courseResourceDownload/download":
                        return TestServer.Ok(new[] {
                            new { resourceId = "res1", commonFileDownloadFlag = true, downloadUrl = "files/s.pptx", fileSize = 6 },
                            new { resourceId = "res2", commonFileDownloadFlag = false, downloadUrl = "", fileSize = 5 } });
                    case "/api/course/api/v1/courseResource/necipub/getFile":
                        return TestServer.Ok(new { openUrl = "files/n.pdf" });
                    case "/files/n.pdf":
                        return "NOTES";
                    case "/files/s.pptx":
                        return "SLIDES";
                    case "/api/course/api/v1/courseExam/necipub/info":
                        return TestServer.Ok("<p><img src=\"img/q1.png\"></p>");
                    case "/img/q1.png":
                        return "PNG";
                }
                return null;
            }))
            {
                AppVersion.SetLoginUrl(server.Url);
                var courseFile = AppServices.Resolve<ICourseFile>();

                // as the home page exports: course, download addresses, files, pack
                var info = courseFile.GetCourseInfo(courseId, "t1", "u1", "Teacher");
                courseFile.UpdateDownloadUrl(info.Course.Details.SelectMany(d => d.coursewareResourceList).ToList());
                await courseFile.DownloadCourseFile(info);
                var nbc = Path.Combine(Path.GetTempPath(), courseId + ".nbc");
                Assert.Equal(nbc, courseFile.PackCourseFile(info, nbc));

                var parsed = courseFile.ParseCourseFile(nbc);
                File.Delete(nbc);

                Assert.Equal(courseId, parsed.CourseInfo.ID);
                Assert.Equal("u1", parsed.User.UserId);
                Assert.Equal(7, parsed.User.ExpireDate);
                Assert.Equal(new[] { "MAC1" }, parsed.User.MachineCode);
                var slides = parsed.CourseInfo.Files.Single(f => f.EndsWith(".pptx"));
                Assert.Equal("Slides1.pptx", Path.GetFileName(slides));
                Assert.Equal("SLIDES", File.ReadAllText(slides));
                Assert.Equal("NOTES", File.ReadAllText(parsed.CourseInfo.Files.Single(f => f.EndsWith("Notes.pdf"))));
                // the exam's image is fetched by its whole address and kept beside the exam page
                Assert.Contains(server.Requests, r => r.Path == "/img/q1.png");
                Assert.Contains($"src=\"./course/{courseId}/e1/q1.png\"", parsed.CourseInfo.GetResourceItem("e1").content);
                var image = Path.Combine(TeacherSpaceCoreConst.GetWebRootFolder(), "exam", "course", courseId, "e1", "q1.png");
                Assert.Equal("PNG", File.ReadAllText(image));
            }
        }

        [Fact]
        public void GetCourseInfo_UnknownCourse_GivesNoCourse()
        {
            using (var server = new TestServer(r => null))
            {
                AppVersion.SetLoginUrl(server.Url);

                var info = AppServices.Resolve<ICourseFile>().GetCourseInfo("missing", "t1", "u1", "Teacher");

                Assert.Null(info.Course);
                Assert.Null(info.User);
            }
        }

        /// <summary>A temporary course file whose first object (length-prefixed, as PackCourseFile writes it) is the one given.</summary>
        private static string CourseFileStartingWith(object first)
        {
            var file = Path.GetTempFileName();
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, first);
                File.WriteAllBytes(file, BitConverter.GetBytes((int)stream.Length).Concat(stream.ToArray()).ToArray());
            }
            return file;
        }

        [Fact]
        public void ParseCourseFile_ObjectOfAnotherType_IsNotRead()
        {
            var file = CourseFileStartingWith(new System.Collections.Hashtable { { "k", "v" } });

            Assert.Throws<SerializationException>(() => AppServices.Resolve<ICourseFile>().ParseCourseFile(file));
            File.Delete(file);
        }

        [Fact]
        public void ParseCourseFile_ForeignHeader_IsRefused()
        {
            var file = CourseFileStartingWith(new CourseHeader { Header = "other" });

            var error = Assert.Throws<Exception>(() => AppServices.Resolve<ICourseFile>().ParseCourseFile(file));

            Assert.Equal("非有效的课程文件", error.Message);
            File.Delete(file);
        }
    }
}
