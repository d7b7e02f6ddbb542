using System;
using System.Threading;
using lanvoto.reader.Common;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using Xunit;

namespace TeacherSpace.Tests.Reader
{
    /// <summary>The reviewer's verdicts on textbook pages, posted by AuditingHelper to a local review server.</summary>
    public class AuditingTests
    {
        private const string Ok = "{\"_APP_RESULT_OPT_CODE\":110}";

        private static AuditModel Post(TestServer server, AuditModel model)
        {
            AuditModel result = null;
            using (var done = new ManualResetEventSlim())
            {
                System.EventHandler<AuditingEventArgs> handler = (s, e) =>
                {
                    result = e.AuditingModel;
                    done.Set();
                };
                AuditingHelper.AuditingResultEvnetHandler += handler;
                ConfigHelper.WebServerUrl = server.Url;
                try
                {
                    AuditingHelper.AuditingRes(model);
                    Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
                }
                finally
                {
                    AuditingHelper.AuditingResultEvnetHandler -= handler;
                    ConfigHelper.WebServerUrl = null;
                }
            }
            return result;
        }

        [Fact]
        public void PassedPageIsPostedAsResult()
        {
            using (var server = new TestServer(r => Ok))
            {
                var model = new AuditModel { State = 1, TbId = "tb-1", ObjectId = "tb-1", ObjectType = (int)AuditingObjectType.PageInfo, PageNum = 7 };

                var result = Post(server, model);

                Assert.Equal("ok", result.Msg);
                Assert.Equal("500110", result.ResultCode);
                var request = Assert.Single(server.Requests);
                Assert.Equal("POST", request.Method);
                Assert.Equal("/review/page/result.json", request.Path);
                Assert.Contains("tb_id=tb-1", request.Body);
                Assert.Contains("page=7", request.Body);
                Assert.Contains("about_type=1", request.Body);
                Assert.Contains("state=1", request.Body);
            }
        }

        [Fact]
        public void SentBackResourceCarriesRemarkAndAttachment()
        {
            using (var server = new TestServer(r => Ok))
            {
                var model = new AuditModel
                {
                    State = 2, ObjectId = "1234567890123-res", ObjectType = (int)AuditingObjectType.Resource,
                    AuditContent = "wrong picture", ImageFileUrl = "/mycloud/c/u/photo/a.png"
                };

                Post(server, model);

                var request = Assert.Single(server.Requests);
                Assert.Equal("/review/page/question.json", request.Path);
                // without a book id the book is the first 13 characters of the object id
                Assert.Contains("tb_id=1234567890123&", request.Body);
                Assert.Contains("res_id=1234567890123-res", request.Body);
                Assert.Contains("res_type=2", request.Body);
                Assert.Contains("resume=wrong+picture", request.Body);
                Assert.Contains("attach_file_path=%2Fmycloud%2Fc%2Fu%2Fphoto%2Fa.png", request.Body);
                Assert.DoesNotContain("state=", request.Body);
            }
        }

        [Fact]
        public void RefusedOrFailedPostIsReported()
        {
            using (var server = new TestServer(r => r.Body.Contains("page=1&") ? "{\"_APP_RESULT_OPT_CODE\":500}" : null))
            {
                var refused = Post(server, new AuditModel { State = 1, TbId = "tb-1", ObjectType = (int)AuditingObjectType.PageInfo, PageNum = 1 });
                Assert.Equal("0", refused.ResultCode);
                Assert.Equal("返回错误码:500", refused.Msg);

                var failed = Post(server, new AuditModel { State = 1, TbId = "tb-1", ObjectType = (int)AuditingObjectType.PageInfo, PageNum = 2 });
                Assert.Equal("0", failed.ResultCode);
                Assert.Equal("error", failed.Msg);
            }
        }

        [Fact]
        public void AllPagesPassIsPostedForTheBook()
        {
            using (var server = new TestServer(r => Ok))
            {
                bool? passed = null;
                string message = null;
                using (var done = new ManualResetEventSlim())
                {
                    AuditingHelper.AuditingAllPagePassResultEvnetHandler = (ok, msg) =>
                    {
                        passed = ok;
                        message = msg;
                        done.Set();
                    };
                    ConfigHelper.WebServerUrl = server.Url;
                    try
                    {
                        AuditingHelper.SetAllTextbookPagePass("tb-9");
                        Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
                    }
                    finally
                    {
                        AuditingHelper.AuditingAllPagePassResultEvnetHandler = null;
                        ConfigHelper.WebServerUrl = null;
                    }
                }

                Assert.True(passed);
                Assert.Equal("操作成功", message);
                var request = Assert.Single(server.Requests);
                Assert.Equal("/review/page/passAll.json", request.Path);
                Assert.Contains("tb_id=tb-9", request.Body);
            }
        }
    }
}
