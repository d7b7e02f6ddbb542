using SuperSocket.WebSocket;

namespace WELDEDEX.TeacherSpace.WebSocket
{
    /// <summary>
    /// 作为遥控器连接的手机，及其屏幕尺寸（用于换算其笔迹）
    /// </summary>
    public class RemoteClient
    {
        public string SessionID { get; set; }
        public string Platform { get; set; }
        public int ScreenWidth { get; set; }
        public int ScreenHeight { get; set; }
        public WebSocketSession Session { get; set; }
    }
}
