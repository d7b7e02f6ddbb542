/*
 * Connects to a named pipe on the local machine and exchanges newline-delimited text with the
 * server. Connect must succeed before SendMsg does anything. Connect starts a background task that
 * reads lines, raises Received for each non-blank one and raises Closed when the server ends the
 * stream. Sends are queued on a chain of tasks, so writes go out one at a time in call order.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;

namespace WELDEDEX.TeacherSpace.Common.HelperCommon
{
    /// <summary>
    /// 客户端
    /// </summary>
    public class PipeClientHelper
    {

        StreamWriter sender;
        readonly object sendLock = new object();
        /// <summary>
        /// This completed task starts the send chain; each SendMsg continues from the latest task.
        /// </summary>
        Task sendTask = Task.FromResult(0);
        /// <summary>
        /// 管道名称
        /// </summary>
        public string PipeName { get;private set; }
       
        /// <summary>
        /// 收到消息
        /// </summary>
        public event Action<string> Received;
        public event Action Closed;
        NamedPipeClientStream clientStream;
        public PipeClientHelper(string pipeName)
        {
            PipeName = pipeName;
        }

 

        public bool Connect(int timeout = 5000)
        {

            try
            {
                clientStream = new NamedPipeClientStream(".", PipeName,
                    PipeDirection.InOut, PipeOptions.Asynchronous);
                // Blocks for up to timeout milliseconds; a timeout or any other failure makes
                // Connect return false.
                clientStream.Connect(timeout);
                StreamReader reader = new StreamReader(clientStream);
                sender = new StreamWriter(clientStream);
                sender.AutoFlush = true;

                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        string data;
                        // ReadLine returns null once the server closes its end, which ends the
                        // loop. Blank and whitespace-only lines are dropped.
                        while ((data = reader.ReadLine()) != null && clientStream.IsConnected)
                        {
                            if (!string.IsNullOrWhiteSpace(data))
                            {
                                Received?.Invoke(data);
                            }
                        }
                        Closed?.Invoke();
                        clientStream.Close();
                    }
                    catch (Exception ex)
                    {
                        // Errors from reading or from Received handlers are only written to the
                        // console, and Closed is not raised in that case.
                        Console.WriteLine("server " + ex.Message);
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
            // Blank messages, and calls made before a successful Connect, are silently ignored.
            if (string.IsNullOrWhiteSpace(msgData) || sender == null)
            {
                return;
            }
            lock (sendLock)
            {
                // The lock makes reading and replacing sendTask one step, so concurrent callers
                // each append to the end of the chain. Write errors are swallowed.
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

        public void Close()
        {
            try
            {
                // Closing the stream makes the reader task's pending ReadLine end or throw, which
                // stops that task.
                clientStream.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
