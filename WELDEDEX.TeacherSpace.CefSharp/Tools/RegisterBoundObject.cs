using Newtonsoft.Json;
using Prism.Events;

namespace WELDEDEX.TeacherSpace.CefSharp.Tools
{
    /// <summary>
    /// 绑定到本地注册页（webdata\exam\index.html）：页面读取客户端中选定的服务器、学校和注册码，
    /// 完成时通知，随即关闭其所在窗口
    /// </summary>
    public class RegisterBoundObject : BoundObject
    {
        private readonly IEventAggregator _event;
        private readonly string _baseAddress;
        private readonly string _unitId;
        private readonly string _unitName;
        private readonly string _code;

        public RegisterBoundObject(IEventAggregator ea, string baseAddress, string unitId, string unitName, string code)
        {
            _event = ea;
            _baseAddress = baseAddress;
            _unitId = unitId;
            _unitName = unitName;
            _code = code;
        }

        public string GetRegisterData()
        {
            return JsonConvert.SerializeObject(new { baseAddress = _baseAddress, unitId = _unitId, unitName = _unitName, code = _code });
        }

        public void CloseRegister()
        {
            _event.GetEvent<RegisterCloseEvent>().Publish();
        }
    }

    public class RegisterCloseEvent : PubSubEvent
    {
    }
}
