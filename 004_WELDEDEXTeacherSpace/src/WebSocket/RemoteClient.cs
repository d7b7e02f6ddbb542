using SuperSocket.WebSocket;

namespace WELDEDEX.TeacherSpace.WebSocket
{
    /// <summary>
    /// The phone connected as remote control, with its screen size for mapping its pen strokes.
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
