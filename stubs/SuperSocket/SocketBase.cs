// Stand-in for SuperSocket 1.6 SocketBase (not served here): only the members this suite calls.
namespace SuperSocket.SocketBase
{
    public delegate void SessionHandler<TSession>(TSession session);

    public delegate void SessionHandler<TSession, TParam>(TSession session, TParam value);

    public enum ServerState
    {
        NotInitialized,
        NotStarted,
        Running
    }

    public enum CloseReason
    {
        ServerShutdown,
        ClientClosing,
        ProtocolError,
        SocketError,
        InternalError
    }
}

namespace SuperSocket.SocketBase.Config
{
    public class RootConfig
    {
        public bool DisablePerformanceDataCollector { get; set; }
    }

    public class ServerConfig
    {
        public string Name { get; set; }
        public string Ip { get; set; }
        public int Port { get; set; }
        public int MaxConnectionNumber { get; set; }
        public int MaxRequestLength { get; set; }
    }
}

namespace SuperSocket.SocketBase.Logging
{
    /// <summary>
    /// Log factory handed to Setup; this stand-in writes no log.
    /// </summary>
    public class Log4NetLogFactory
    {
    }
}
