/*
 * Wraps an HttpListenerResponse. The constructor adds a wildcard CORS header and keeps the output
 * stream. WriteToClient ends the response with status 200. EndWrite copies a file into the
 * response through chained asynchronous reads.
 */
using System;
using System.IO;
using System.Net;

namespace IxneRix.action.httpserver
{
    class ResponseHelper
    {
        /// <summary>
        /// 输出流
        /// </summary>
        public Stream OutputStream { get; set; }

        private HttpListenerResponse response;

        public ResponseHelper(HttpListenerResponse response)
        {
            this.response = response;
            // Headers must be set before any body bytes are sent, which is why this is done here
            // in the constructor.
            response.AppendHeader("Access-Control-Allow-Origin", "*"); // CORS
            OutputStream = response.OutputStream;
        }

        public void WriteToClient(string msg)
        {
            // 设置响应状态码
            response.StatusCode = 200;
            // Closing the stream sends the response; nothing is written first, so the body is
            // empty.
            OutputStream.Close();
        }

        private void EndWrite(IAsyncResult ar)
        {
            // A caller starts the first BeginRead with EndWrite as the callback and a FileObject
            // as the state. Each pass writes the bytes just read and then reads again into the
            // same buffer, until a read returns 0 and both streams are closed.
            FileObject fileObject = ar.AsyncState as FileObject;
            // 结束异步的读
            int readLenght = fileObject.fs.EndRead(ar);
            // 将读取到文件流写入网络流
            OutputStream.Write(fileObject.buffer, 0, readLenght);
            if (readLenght < 1)
            {
                // 如果读取不到数据了 就销毁资源
                fileObject.fs.Close();
                OutputStream.Close();
            }
            else  // 继续从文件流读取数据
                fileObject.fs.BeginRead(fileObject.buffer, 0, fileObject.buffer.Length, new AsyncCallback(EndWrite), fileObject);
        }

        public class FileObject
        {
            public FileStream fs;

            public byte[] buffer;
        }
    }
}
