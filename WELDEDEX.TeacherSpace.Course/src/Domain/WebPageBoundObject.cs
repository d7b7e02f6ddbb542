/*
 * Carries data for a page shown in CefSharpView. ResourceViewManager fills ExamData with clip JSON
 * and passes instances to RegisterObj, and the getters return the stored values. SetVideoState and
 * changedPage republish calls as Prism events through the aggregator given to the three-argument
 * constructor.
 */
using Newtonsoft.Json;
using Prism.Events;
using WELDEDEX.TeacherSpace.Application.Event;
using WELDEDEX.TeacherSpace.CefSharp;
using WELDEDEX.TeacherSpace.Core;

namespace WELDEDEX.TeacherSpace.Course.Domain
{
    public class WebPageBoundObject : BoundObject
    {
        /// <summary>
        /// Set only by the three-argument constructor, and both publishing methods depend on it.
        /// </summary>
        private IEventAggregator _event;
        public string VideoPath { get; set; }
        public bool IsVideo { get; set; }

        public string BaseAddress { get; set; }
        public string Token { get; set; }

        public WebPageBoundObject(string address,string token,IEventAggregator eaAggregator)
        {
            BaseAddress = address;
            Token = token;
            _event = eaAggregator;
        }
        public WebPageBoundObject()
        {

        }

        public void SetVideoPath(string vPath,bool isVideo)
        {
            // Turns Windows separators into forward slashes, e.g. C:\v\a.mp4 → C:/v/a.mp4.
            string v = vPath.Replace('\\', '/');
            VideoPath = v;
            IsVideo = isVideo;
        }

        public string GetVideoPath()
        {
            // Returns a JSON object such as {"p1":"C:/v/a.mp4","p2":true}.
            return JsonConvert.SerializeObject(new { p1 = VideoPath , p2 = IsVideo });
        }

        public string ExamData { get; set; }

        public string GetExamData()
        {
            return ExamData;
        }

        /// <summary>
        /// 前端调用，初始化教师端调用内容再用户自定义移动试题情况下调整界面
        /// </summary>
        /// <returns>
        /// 0 相范围移动  1任意范围移动
        /// </returns>
        public int getInitTypeData()
        {
            return 0;
        }

        /// <summary>
        /// 获取登录信息
        /// </summary>
        /// <returns></returns>
        public LoginData GetLoginData()
        {
            // Token is null when no user was logged in at construction, since ResourceViewManager
            // passes LoginUser?.Token.
            return new LoginData() { Url = this.BaseAddress, Token = this.Token };
        }

        public void SetVideoState(string resourceId, int state)
        {
            // Wraps the resource id and the integer state into an AudioPlayerData payload.
            _event.GetEvent<AudioPlayerEvent>().Publish(
                new AudioPlayerData()
                {
                    ResourceId = resourceId,
                    PlayState = state
                });
        }

        public void changedPage(string data)
        {
            _event.GetEvent<PPTPageChangedEvent>().Publish(data);
        }
    }

    public class LoginData
    {
        public string Url { get; set; }
        public string Token { get; set; }

        public LoginData()
        {
        }
    }
}
