using System;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using System.Threading.Tasks;

namespace IxneRix.Common
{
    public class PipeClientHelper
    {
        /// <summary>
        /// 管道名称
        /// </summary>
        public string PipeName { get; private set; }

        /// <summary>
        /// 数据接收事件
        /// </summary>
        public event Action<string> Received;

        /// <summary>
        /// 关闭事件
        /// </summary>
        public event Action Closed;

        StreamWriter sender;

        readonly object sendLock = new object();
        Task sendTask = Task.FromResult(0);

        /// <summary>
        /// 客户端构建
        /// </summary>
        /// <param name="pipeName">通道名称</param>
        public PipeClientHelper(string pipeName)
        {
            this.PipeName = pipeName;
        }

        NamedPipeClientStream clientStream;
        /// <summary>
        /// 连接服务端
        /// </summary>
        /// <param name="timeout">超时时间</param>
        /// <returns></returns>
        public bool Connect(int timeout = 5000)
        {
            try
            {
                clientStream = new NamedPipeClientStream(
                      ".",
                      PipeName,
                      PipeDirection.InOut,
                      PipeOptions.Asynchronous);
                clientStream.Connect(timeout);
                var reader = new StreamReader(clientStream);
                sender = new StreamWriter(clientStream);
                sender.AutoFlush = true;
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null && clientStream.IsConnected)
                        {
                            if (!string.IsNullOrWhiteSpace(line))
                            {
                                Received?.Invoke(line);
                            }
                        }
                        this.Closed?.Invoke();
                        clientStream.Close();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("server " + ex.Message);
                        this.Closed?.Invoke();
                        try { clientStream.Close(); } catch (Exception) { }
                    }
                });
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public void SendMsg(string msgData)
        {
            if (!string.IsNullOrWhiteSpace(msgData) && sender != null)
            {
                lock (sendLock)
                {
                    sendTask = sendTask.ContinueWith(_ =>
                    {
                        try
                        {
                            sender.WriteLine(msgData);
                        }
                        catch (Exception)
                        {
                        }
                    });
                }
            }
        }

        public void Close()
        {
            try
            {
                clientStream.Close();
            }
            catch (Exception) { }
        }
    }
}
