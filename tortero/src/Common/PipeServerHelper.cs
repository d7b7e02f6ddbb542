using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace IxneRix.Common
{
    /// <summary>
    /// 管道服务端
    /// </summary>
    public class PipeServerHelper
    {
        /// <summary>
        /// 管道名称
        /// </summary>
        public string PipeName { get; private set; }
        /// <summary>
        /// 服务是否已启动
        /// </summary>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// 数据接收事件， 参数是服务端写入数据写入流
        /// </summary>
        public event Action<StreamWriter, string> Received;

        /// <summary>
        /// 关闭事件
        /// </summary>
        public event Action Closed;
        /// <summary>
        /// 所有服务端对象
        /// </summary>
        public List<PipeStream> AllServers { get; set; }

        public PipeServerHelper(string pipeName)
        {
            this.PipeName = pipeName;
            this.AllServers = new List<PipeStream>();
        }

        //维护一个线程服务端信息
        static Thread serverThread;

        /// <summary>
        /// 启动
        /// </summary>
        public void StartServer()
        {
            if (serverThread != null)
            {
                return;
            }
            serverThread = new Thread(StartServerProc);
            serverThread.IsBackground = true;
            serverThread.Start();
        }

        public void StopServer()
        {
            lock (this.AllServers)
            {
                this.AllServers.ForEach(p =>
                {
                    try
                    {
                        p.Close();
                    }
                    catch (Exception) { }
                });
            }
            try
            {
                serverThread.Abort();
                serverThread = null;
            }
            catch (Exception) { }
        }

        static PipeSecurity pipeSec;

        /// <summary>
        /// 创建管道的最大权限
        /// </summary>
        /// <returns></returns>
        private static PipeSecurity CreateSystemIOPipeSecurity()
        {
            if (pipeSec != null)
            {
                return pipeSec;
            }
            pipeSec = new PipeSecurity();
            var sid = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
            pipeSec.SetAccessRule(new PipeAccessRule(sid, PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
            return pipeSec;
        }

        /// <summary>
        /// 启动服务端处理线程
        /// </summary>
        void StartServerProc()
        {
            try
            {
                while (true)
                {
                    var maxServerInstance = -1;//NamedPipeServerStream.MaxAllowedServerInstances
                    var server = new NamedPipeServerStream(PipeName, PipeDirection.InOut, maxServerInstance, PipeTransmissionMode.Message, PipeOptions.Asynchronous,
                        16384, 16384,
                        CreateSystemIOPipeSecurity(),
                        HandleInheritability.Inheritable);
                    IsRunning = true;
                    server.WaitForConnection();
                    lock (this.AllServers)
                    {
                        this.AllServers.Add(server);
                    }
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            var reader = new StreamReader(server);
                            var sender = new StreamWriter(server);
                            sender.AutoFlush = true;
                            string line;
                            while ((line = reader.ReadLine()) != null && server.IsConnected)
                            {
                                if (!string.IsNullOrWhiteSpace(line))
                                {
                                    Received?.Invoke(sender, line);
                                }
                            }
                            this.Closed?.Invoke();
                            server.Close();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("server " + ex.Message);
                        }
                        finally
                        {
                            server.Close();
                            lock (this.AllServers)
                            {
                                this.AllServers.Remove(server);
                            }
                        }
                    });
                }
            }
            catch (Exception)
            {
                IsRunning = false;
                if (serverThread == Thread.CurrentThread)
                {
                    serverThread = null;
                }
            }
        }
    }
}
