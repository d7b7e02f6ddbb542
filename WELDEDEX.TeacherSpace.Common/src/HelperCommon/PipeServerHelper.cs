/*
 * Runs a named pipe server that accepts any number of clients and reads newline-delimited text
 * from each. StartServer launches one background thread that loops forever. On each pass it
 * creates a new pipe instance, blocks until a client connects, registers the connection in
 * AllServers and hands it to a task. That task reads lines and raises Received with a writer for
 * replying on the same connection. StopServer closes every registered connection and aborts the
 * accept thread. The thread field and the pipe security object are static, so all instances of the
 * class share them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace WELDEDEX.TeacherSpace.Common.HelperCommon
{
    /// <summary>
    /// 服务端
    /// </summary>
    public class PipeServerHelper
    {


        /// <summary>
        /// 管道名称
        /// </summary>
        public string PipeName { get; private set; }

        /// <summary>
        /// 运行状态
        /// </summary>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// 收到消息
        /// </summary>
        public event Action<StreamWriter, string> Received;
        public event Action Closed;
        public PipeServerHelper(string pipeName)
        {
            PipeName = pipeName;
            AllServers = new List<PipeStream>();
        }
        /// <summary>
        /// Because this field is static, StartServer on any instance returns at once while another
        /// instance's thread is running.
        /// </summary>
        static Thread serverThread;
        static PipeSecurity pipeSec = null;
        public void StartServer()
        {
            if (serverThread != null)//没有退出
            {
                return;
            }
            serverThread = new Thread(new ThreadStart(StartServerProc));
            serverThread.IsBackground = true;
            serverThread.Start();
        }

        /// <summary>
        /// Holds the open connections. The list itself is the lock for every add, remove and close
        /// loop.
        /// </summary>
        public List<PipeStream> AllServers { get; set; }
        public void StopServer()
        {
            lock (AllServers)
            {
                // Close errors are ignored so that one failing stream does not stop the rest from
                // closing.
                AllServers.ForEach(p =>
                {
                    try
                    {
                        p.Close();
                    }
                    catch (Exception)
                    {
                    }
                });
            }
            try
            {
                // Abort raises ThreadAbortException in the accept thread, and StartServerProc's
                // catch handles it. Clearing the field lets StartServer start a new thread
                // afterwards.
                serverThread.Abort();
                serverThread = null;
            }
            catch (Exception)
            {
            }
        }

        static PipeSecurity CreateSystemIOPipeSecurity()
        {
            // The security object is built once and reused for every pipe instance across all
            // servers.
            if (pipeSec != null)
            {
                return pipeSec;
            }
            pipeSec = new PipeSecurity();

            // Allow authenticated users full control of the pipe.
            var pipeUsers = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
            // Gives the Authenticated Users group full control, so clients running under other
            // logged-on accounts can connect too.
            pipeSec.SetAccessRule(new PipeAccessRule(pipeUsers, PipeAccessRights.FullControl, AccessControlType.Allow));
            return pipeSec;
        }

        private void StartServerProc()
        {
            try
            {
                while (true)
                {
                    // -1 is the MaxAllowedServerInstances value, so only system resources limit
                    // the number of simultaneous instances.
                    int maxInstances = -1;
                    var server = new NamedPipeServerStream(PipeName,
                        PipeDirection.InOut,
                        maxInstances,
                        PipeTransmissionMode.Message,
                        PipeOptions.Asynchronous,
                        16 * 1024,
                        16 * 1024,
                        CreateSystemIOPipeSecurity(),
                        System.IO.HandleInheritability.Inheritable);
                    // IsRunning becomes true when the first instance is created and is reset only
                    // when the accept loop fails.
                    IsRunning = true;
                    // A fresh instance is created before each wait, so one instance is always
                    // listening while earlier clients are served by their own tasks.
                    server.WaitForConnection();
                    lock (AllServers)
                    {
                        AllServers.Add(server);
                    }

                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            StreamReader sr = new StreamReader(server);
                            // The writer is bound to this connection and flushes automatically, so
                            // a handler's WriteLine reaches this client at once. Reads stay
                            // line-based even though the pipe uses message mode.
                            StreamWriter sw = new StreamWriter(server);
                            sw.AutoFlush = true;
                            string data;
                            while ((data = sr.ReadLine()) != null && server.IsConnected)
                            {
                                if (!string.IsNullOrWhiteSpace(data))
                                {
                                    Received?.Invoke(sw, data);
                                }
                            }
                            Closed?.Invoke();
                            server.Close();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("server " + ex.Message);
                        }
                        finally
                        {
                            // The stream is closed again and dropped from AllServers in every
                            // case: when the client hangs up, when an error occurs, or when
                            // StopServer closes it.
                            server.Close();
                            lock (AllServers)
                            {
                                AllServers.Remove(server);
                            }
                        }
                    });
                }
            }
            catch (Exception)
            {
                // Any exception from creating an instance or waiting for a client ends the accept
                // loop. The field is cleared only if it still points to this thread, so a newer
                // thread keeps its slot.
                IsRunning = false;
                if (serverThread == Thread.CurrentThread)
                {
                    serverThread = null;
                }
            }

        }




    }
}
