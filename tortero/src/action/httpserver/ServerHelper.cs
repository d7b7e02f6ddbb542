/*
 * Runs a local HTTP listener on a configured port and handles one request after another.
 * RequestHelper turns each request's URL into a message plus resource, user, client and page
 * values. ResponseHelper writes a reply, and then a new CommandDispatch receives the same values.
 * A URL with no known keyword becomes "connect" and gets an image back, while other requests get a
 * fixed HTML page. Setup must run first, because it creates and starts the listener that Receive
 * uses.
 */
using System;
using System.Net;
using IxneRix.constant;
using System.IO;
using System.Windows;
using IxneRix.WeldedexApplication;
using SELMELIO.SelvaRa.Common;

namespace IxneRix.action.httpserver
{
    public class ServerHelper
    {
        /// <summary>
        /// Created and started in Setup, then used by Receive and EndReceive for every later
        /// request.
        /// </summary>
        private HttpListener httpListener;

        /// <summary>
        /// Both helpers are replaced in Dispather on every request, so they always refer to the
        /// latest request.
        /// </summary>
        private RequestHelper RequestHelper;
        private ResponseHelper ResponseHelper;

        public void Setup()
        {
            // The port comes from the httpListenerPort setting, and int.Parse throws when that
            // value is not an integer, so the listener is never created.
            int HTTP_PORT = int.Parse(SELMELIO.SelvaRa.Common.ConfigHelper.GetConfigKeyValue("httpListenerPort"));

            httpListener = new HttpListener();
            // No client authentication is required.
            httpListener.AuthenticationSchemes = AuthenticationSchemes.Anonymous;
            httpListener.Prefixes.Add(String.Format("http://localhost:{0}/", HTTP_PORT));
            httpListener.Prefixes.Add(String.Format("http://127.0.0.1:{0}/", HTTP_PORT));
            httpListener.Start();
            // Starts the first wait, and every later wait is begun from EndReceive.
            Receive();
        }
        /// <summary>
        /// 监听
        /// </summary>
        private void Receive()
        {
            // Waits for one request without blocking, and EndReceive runs when it arrives.
            httpListener.BeginGetContext(new AsyncCallback(EndReceive), null);
        }

        //监听接受完成
        private void EndReceive(IAsyncResult ar)
        {
            var context = httpListener.EndGetContext(ar);
            Dispather(context);
            // The next wait begins only after Dispather returns, so requests are handled one at a
            // time.
            Receive();
        }

        //分发请求
        private void Dispather(HttpListenerContext context)
        {
            var dispatch = new CommandDispatch();
            var request = context.Request;
            var response = context.Response;

            RequestHelper = new RequestHelper(request);
            ResponseHelper = new ResponseHelper(response);
            // Runs once per request: the reply is written first, and then the same values go to
            // the dispatcher.
            RequestHelper.DispatchResources((msg, resourceId, userId, clientId, pageNumber) => {
                ResponseHelper.WriteToClient(msg);
                dispatch.dispatch(msg, resourceId, userId, clientId, pageNumber);
            });
            response.Close();
        }
    }

    class ResponseHelper
    {
        private HttpListenerResponse response;

        public ResponseHelper(HttpListenerResponse response)
        {
            this.response = response;
            // Lets pages from any origin read the reply; it is set before the body is written,
            // since headers cannot change once output starts.
            response.AppendHeader("Access-Control-Allow-Origin", "*");
            OutputStream = response.OutputStream;
        }

        public Stream OutputStream { get; set; }


        /// <summary>
        /// Pairs a file stream with its read buffer, so EndWrite gets both back through the async
        /// state.
        /// </summary>
        public class FileObject
        {
            public FileStream fs;
            public byte[] buffer;
        }
        /// <summary>
        /// 读图片
        /// </summary>
        /// <returns></returns>
        private byte[] ReadPic()
        {
            // Reads 1.png from the application base directory, and opening it throws if the file
            // is absent.
            using (FileStream fileStream = new FileStream(AppDomain.CurrentDomain.BaseDirectory + @"1.png", FileMode.Open, FileAccess.Read))
            using (BinaryReader binary = new BinaryReader(fileStream))
            {
                return binary.ReadBytes((int)fileStream.Length);
            }
        }

        //响应数据给客户端
        public void WriteToClient(string msg)
        {
            // "connect" is the message produced for URLs with no recognised keyword; it returns
            // the image bytes and closes the response.
            if ("connect".Equals(msg))
            {
                byte[] bytes = ReadPic();
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
                return;
            }
            // Every other message gets this fixed page, and msg itself is not written into it.
            string responseString = @"
            <html>
                <head><title>success</title></head>
                <body> 
                 <script>
                   document.domain = 'http://203.0.113.10:8811/';
                 </script>
                </body>
            </html>";

            // The length is the UTF-8 byte count rather than the character count, so it matches
            // the bytes the StreamWriter writes.
            response.ContentLength64 = System.Text.Encoding.UTF8.GetByteCount(responseString);
            response.ContentType = "text/html; charset=UTF-8";
            response.StatusCode = 200;
            StreamWriter writer = new StreamWriter(response.OutputStream);
            writer.Write(responseString);
            // Closing the writer flushes it and also closes the output stream.
            writer.Close();
        }

        /// <summary>
        /// 响应图片
        /// </summary>
        /// <param name="ar"></param>
        private void EndWrite(IAsyncResult ar)
        {
            // Copies a file in buffer-sized chunks: each finished read is written out and the next
            // read is started, until a read returns 0 bytes.
            var state = ar.AsyncState as FileObject;
            int idx = state.fs.EndRead(ar);
            this.OutputStream.Write(state.buffer, 0, idx);
            if (idx < 1)
            {
                state.fs.Close();
                this.OutputStream.Close();
                return;
            }
            state.fs.BeginRead(state.buffer, 0, state.buffer.Length, new AsyncCallback(EndWrite), state);
        }
    }

    class RequestHelper
    {
        private HttpListenerRequest request;


        public RequestHelper(HttpListenerRequest request)
        {
            this.request = request;
        }

        public Stream RequestStream { get; set; }

        public void ExtracHeader()
        {
            // Only keeps a reference to the input stream; the body is never read here.
            RequestStream = request.InputStream;
        }

        public delegate void ExecutingDispatch(String msg,string resourceId,string userId,string clientId,int pageNumber);

        /// <summary>
        /// Chooses a branch by substring of the raw URL, query included, testing openBook,
        /// operation and debug in that order. The first match wins, so "/x?debug=1" sends message
        /// "1", while a URL with none of them sends "connect".
        /// </summary>
        public void DispatchResources(ExecutingDispatch action)
        {
            string url = request.RawUrl;

            try
            {
                if (url.Contains("openBook"))
                {
                    // The bookId value is passed as the message, and sourceId is passed as the
                    // resource id.
                    string value = request.QueryString["bookId"];
                    string sourceId = request.QueryString["sourceId"];
                    string userId = request.QueryString["userId"];
                    string clientId = request.QueryString["clientId"];
                    // -1 stands for no page, and it is kept when the value is missing, empty or
                    // not a number.
                    int pageNumber = -1;
                    // Matches anywhere in the URL; for example, pageNumber=12 gives 12 and
                    // pageNumber=abc gives -1.
                    if (url.Contains("pageNumber"))
                    {
                        if (string.Empty.Equals(request.QueryString["pageNumber"]) || request.QueryString["pageNumber"] == null)
                        {
                            pageNumber = -1;
                        }
                        else
                        {
                            // TryParse sets the value to 0 when it fails, so it must be reset to
                            // -1.
                            if (!int.TryParse(request.QueryString["pageNumber"], out pageNumber))
                            {
                                pageNumber = -1;
                            }
                        }
                    }
                   
                    if (action != null)
                    {
                        action(value,sourceId,userId,clientId,pageNumber);
                    }
                }
                else if (url.Contains("operation")) {
                    // Only the action value is passed on, with null ids and page -1.
                    string value = request.QueryString["action"];
                    if (action != null)
                    {
                        action(value,null,null,null,-1);
                    }
                }
                else if (url.Contains("debug"))
                {
                    string value = request.QueryString["debug"];
                  
                    if (action != null)
                    {
                        action(value, null, null, null, -1);
                    }
                }
                else
                {
                    if (action != null)
                    {
                        action("connect",null,null,null,-1);
                    }
                }
            }
            catch (Exception ex)
            {
                // The dialog is shown on a thread-pool thread, so handling the request does not
                // wait for someone to close it.
                System.Threading.Tasks.Task.Run(() => MessageBox.Show(ex.ToString()));
            }
        }

        /// <summary>
        /// Sends every query key and its value to a handler chosen by the key.
        /// </summary>
        public void ResponseQuerys()
        {
            var values = request.QueryString;
            var keys = values.AllKeys;

            foreach (var key in keys)
            {
                VarityQuerys(key, values[key]);
            }
        }

        private void VarityQuerys(String key, String value)
        {
            // pic and text have their own handlers, and any other key goes to Defaults, including
            // the null key that AllKeys gives for a value with no name.
            switch (key)
            {
                case "pic":
                    Pictures(value);
                    break;
                case "text":
                    Texts(value);
                    break;
                default:
                    Defaults(value);
                    break;
            }
        }

        private void Pictures(String id)
        {

        }

        private void Texts(String id)
        {

        }

        private void Defaults(String id)
        {

        }
    }
}
