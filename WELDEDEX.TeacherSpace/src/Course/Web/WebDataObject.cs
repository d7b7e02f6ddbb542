/*
 * Gives web page script a set of methods and turns each call into a Prism event or a change to
 * DataManager.Instance state. SetUser and Logout drive login and logout. DownloadCourse and
 * GetDownloadProgress share two collections: the WaitDownloadCourses queue of requested IDs and
 * the DownloadCourses map of started downloads. The Add, Edit and Sync resource calls only publish
 * RefreshResourceEvent, while RemoveResource edits the saved courseware record and deletes the
 * local file itself. Some events go out through the injected aggregator _event and others through
 * BoundObject._ea.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WELDEDEX.TeacherSpace.CefSharp;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Interface;
using EVDEVAN.TeacherSpace.Application;
using System.IO;
using Newtonsoft.Json;
using Prism.Ioc;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Login.ViewModels;
using Prism.Events;
using WELDEDEX.TeacherSpace.Event;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Application.Event;
using WELDEDEX.TeacherSpace.Application.WebSocketData;
using System.Windows.Forms;

namespace WELDEDEX.TeacherSpace.Course.Web
{
    /// <summary>
    /// 网页数据对象
    /// </summary>
    public class WebDataObject : BoundObject
    {
        private ILog _logger;
        private IEventAggregator _event;

        public WebDataObject(ILog logger, IEventAggregator ea)
        {
            _logger = logger;
            _event = ea;
        }

        /// <summary>
        /// JS调用设置用户信息
        /// </summary>
        /// <param name="userInfo"></param>
        public void SetUser(string userInfo)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(userInfo))
                {
                    // Empty or whitespace user info is treated as a logout, so no user is stored.
                    BoundObject._ea.GetEvent<LogoutEvent>().Publish("");
                    return;
                }
                // Invalid JSON throws here before any state changes; the catch logs it and no
                // LoginEvent is published.
                User user = JsonConvert.DeserializeObject<User>(userInfo);
                // The login user and request token are set before LoginEvent is published, so
                // subscribers already see the new user and token.
                DataManager.Instance.LoginUser = user;
                RequestService.UpdateToken(user.Token);
                LoginArgs loginArgs = new LoginArgs();
                loginArgs.UserInfo = new UserInfo();
                loginArgs.UserInfo.user = new UserLogin();
                loginArgs.UserInfo.user.humanName = user.HumanName;
                loginArgs.UserInfo.user.id = user.ID;
                loginArgs.UserInfo.user.token = user.Token;
                // The login type is always reported as Account, whatever way the page logged in.
                loginArgs.LoginType = LoginType.Account;
                _event.GetEvent<LoginEvent>().Publish(loginArgs);
            }
            catch(Exception ex)
            {
                _logger.Error(ex,"设置用户信息");
            }
        }
        /// <summary>
        /// JS调用退出
        /// </summary>
        public void Logout()
        {
            BoundObject._ea.GetEvent<LogoutEvent>().Publish("");
        }

        /// <summary>
        /// 获取下载进度
        /// </summary>
        /// <param name="courseID"></param>
        /// <returns></returns>
        public int GetDownloadProgress(string courseID)
        {
            // Result codes: -1 for an unknown course or any exception, 0 for a course still
            // waiting in the queue, otherwise whatever the download entry's GetProgress returns.
            int state = -1;
            try
            {
                if (DataManager.Instance.DownloadCourses.ContainsKey(courseID))
                {
                    DownloadInfo info = DataManager.Instance.DownloadCourses[courseID];
                    state = info.GetProgress();
                    // A progress of -1 or 100 sets HasWebRequest on the entry; any other value
                    // leaves the flag as it was.
                    if (state == -1 || state == 100)
                    {
                        info.HasWebRequest = true;
                    }
                }
                else if (DataManager.Instance.WaitDownloadCourses.Contains(courseID))
                {
                    // A queued course has not started yet, so it reports 0 rather than -1.
                    state = 0;
                }
            }
            catch (Exception)
            {
                state = -1;
            }
            return state;
        }
        /// <summary>
        /// 下载课件
        /// </summary>
        /// <param name="courseID"></param>
        /// <returns></returns>
        public bool DownloadCourse(string courseID)
        {
            // Duplicate requests are refused: for example, calling this twice with "c1" returns
            // true and queues it the first time, then returns false while "c1" is still queued or
            // downloading.
            if (DataManager.Instance.WaitDownloadCourses.Contains(courseID)||DataManager.Instance.DownloadCourses.ContainsKey(courseID))
            {
                return false;
            }
            DataManager.Instance.WaitDownloadCourses.Enqueue(courseID);
            return true;
        }

        public string GetVersion()
        {
            return "10003";
        }
        public void ChangeVersion(string isNew, string isCollapse)
        {
        }

        public void ShowMobileTeach()
        {
            // The big-data message is sent before ShowMobileCodeEvent is published with true.
            var bigMessage = DataManager.Instance.GetMessageInfo("teacher_click_homepage_telteaching", "", "");
            BigDataService service = new BigDataService();
            service.SendMessageAsync(bigMessage);
            _event.GetEvent<ShowMobileCodeEvent>().Publish(true);
        }

        /// <summary>
        /// H5页面加载完成
        /// </summary>
        public void LoadEnd()
        {
            // The payload is an empty string; only the event itself carries meaning.
            _event.GetEvent<LoadEndEvent>().Publish("");
        }
        /// <summary>
        /// 请求资源状态
        /// </summary>
        /// <param name="courseId"></param>
        public void GetResourceState(string courseId)
        {
            // Nothing is returned; any answer has to come from the subscribers of
            // RefreshResourceEvent.
            _ea.GetEvent<RefreshResourceStateEvent>().Publish(courseId);
        }
        /// <summary>
        /// 添加资源
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        public bool AddResource(string courseId)
        {

            // Add, Edit and Sync differ only in DataType and whether a ResourceId is sent. Each
            // returns true because the result of the publish is never checked.
            _ea.GetEvent<RefreshResourceEvent>().Publish(new RefreshResourceData()
            {
                CourseId = courseId,
                DataType = ERefreshResource.Add
            });
            return true;
        }
        /// <summary>
        /// 修改资源
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        public bool EditResource(string courseId, string resourceId)
        {
            _ea.GetEvent<RefreshResourceEvent>().Publish(new RefreshResourceData()
            {
                CourseId = courseId,
                DataType = ERefreshResource.Edit,
                ResourceId = resourceId
            });
            return true;
        }
        /// <summary>
        /// 同步资源
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        public bool SyncResource(string courseId,string resourceId)
        {
            _ea.GetEvent<RefreshResourceEvent>().Publish(new RefreshResourceData()
            {
                CourseId = courseId,
                DataType = ERefreshResource.Sync,
                ResourceId= resourceId
            });
            return true;
        }
        /// <summary>
        /// 删除资源
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        public bool RemoveResource(string courseId, string resourceId)
        {
            try
            {
                // The record is saved before the file is deleted, so if the delete throws, the
                // item is already gone from the record and the method returns false. An unknown
                // resourceId changes nothing and still returns true.
                var courseRecord = DataManager.Instance.LoadCourseWareRecord(courseId);
                var courseFileItem = courseRecord.Items.FirstOrDefault(p => p.ResourceId == resourceId);
                if (courseFileItem != null)
                {
                    courseRecord.Items.Remove(courseFileItem);
                    DataManager.Instance.SaveCourseWareRecord(courseRecord);
                    System.IO.File.Delete(courseFileItem.LocalPath);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "删除资源");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 打开课件
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        public bool OpenCourse(string courseId, string resourceId, string classId)
        {
            // Two events are published with the same IDs, OpenCourseEvent first and then
            // ActionEvent carrying an ActionGoClass.
            OpenCourseData data = new OpenCourseData() { CourseId = courseId, ResourceId = resourceId ,ClassId = classId};
            _event.GetEvent<OpenCourseEvent>().Publish(data);
            _event.GetEvent<ActionEvent>().Publish(new ActionGoClass() { CourseId = courseId, ResourceId = resourceId ,ClassId = classId});
            return true;
        }

    }
}
