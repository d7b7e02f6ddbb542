using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using SELMELIO.Models;

namespace SELMELIO.SelvaRa.Common
{
    /// <summary>
    /// 多线程断点下载
    /// </summary>
    public partial class HttpHelper
    {
        private readonly List<Thread> downThreads = new List<Thread>();

        /// <summary>
        /// 断点下载的分段 (线程) 数
        /// </summary>
        private int GetDownloadSaveMultUnit()
        {
            return 4;
        }

        private void OnDownChildTransfering(TransferFileModel transFile, long transSize, int transState, string message)
        {
            HttpDownLoadEvent?.Invoke(transFile, transSize, transState);
        }

        /// <summary>
        /// 文件分成 multiCount 段, 每段一个线程以 Range 请求下载并写到文件中的对应位置.
        /// 每段已下载的字节数记在 cfgName (空时为 文件名.cfg) 中, 一行一段; 有记录时从记录处继续, 全部完成后删除记录.
        /// unitSize 为段长 (0 时按远程文件长度计算). 有段失败时抛出异常.
        /// </summary>
        private void MultiResumeDownFileThred(string url, string fileFullName, int unitSize, string cfgName, int multiCount)
        {
            if (string.IsNullOrEmpty(cfgName))
            {
                cfgName = fileFullName + ".cfg";
            }
            var head = (HttpWebRequest)WebRequest.Create(url);
            head.Method = "HEAD";
            long total;
            using (var response = head.GetResponse())
            {
                total = response.ContentLength;
            }
            long[] done = new long[multiCount];
            string[] lines = File.Exists(cfgName) ? File.ReadAllLines(cfgName) : new string[0];
            if (lines.Length == multiCount && File.Exists(fileFullName) && new FileInfo(fileFullName).Length == total)
            {
                done = lines.Select(long.Parse).ToArray();
            }
            else
            {
                using (var fs = new FileStream(fileFullName, FileMode.Create, FileAccess.Write))
                {
                    fs.SetLength(total);
                }
            }
            long unit = unitSize > 0 ? unitSize : total / multiCount;
            bool failed = false;
            for (int i = 0; i < multiCount; i++)
            {
                int part = i;
                long start = part * unit;
                long end = part == multiCount - 1 ? total - 1 : start + unit - 1;
                if (start + done[part] > end)
                {
                    continue;
                }
                var thread = new Thread(() =>
                {
                    try
                    {
                        var request = (HttpWebRequest)WebRequest.Create(url);
                        request.UserAgent = "Mozilla/5.0 (compatible; MSIE 9.0; Windows NT 6.1)";
                        request.AddRange(start + done[part], end);
                        using (var response = request.GetResponse())
                        using (var rs = response.GetResponseStream())
                        using (var fs = new FileStream(fileFullName, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                        {
                            fs.Position = start + done[part];
                            byte[] buffer = new byte[65536];
                            int size;
                            while ((size = rs.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                fs.Write(buffer, 0, size);
                                fs.Flush();
                                lock (downThreads)
                                {
                                    done[part] += size;
                                    File.WriteAllLines(cfgName, done.Select(d => d.ToString()));
                                    transportFinishSize?.Invoke(done.Sum());
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        failed = true;
                        SdkConstant.Log.Error("MultiResumeDownFileThred:" + url, ex);
                    }
                });
                downThreads.Add(thread);
                thread.Start();
            }
            foreach (var thread in downThreads.ToArray())
            {
                thread.Join();
            }
            if (failed || done.Sum() < total)
            {
                throw new IOException("Download incomplete: " + url);
            }
            File.Delete(cfgName);
        }
    }
}
