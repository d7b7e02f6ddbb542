using Newtonsoft.Json;
using Prism.Events;

namespace WELDEDEX.TeacherSpace.CefSharp.Tools
{
    /// <summary>
    /// Bound to the local registration page (webdata\exam\index.html): the page reads the server, the school and the
    /// registration code chosen in the client, and says when it is done, which closes the window around it.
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
