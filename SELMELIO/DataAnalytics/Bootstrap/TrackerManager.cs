using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.DataAnalytics.Tracker;
using SELMELIO.Logs;

namespace SELMELIO.DataAnalytics.Bootstrap
{
    public static class TrackerManager
    {
        public static ITracker Tracker { get; } = new LocalTracker();
    }

    /// <summary>
    /// 使用事件只保存在本机：OnEvent把事件放入队列，NotifySync把队列追加到日志目录下的events_yyyyMMdd.jsonl，不向外发送
    /// </summary>
    public class LocalTracker : ITracker
    {
        private readonly List<EventActivity> mPending = new List<EventActivity>();

        public void OnEvent(EventActivity activity)
        {
            if (activity == null)
            {
                return;
            }
            lock (mPending)
            {
                mPending.Add(activity);
            }
        }

        public void NotifySync()
        {
            EventActivity[] items;
            lock (mPending)
            {
                items = mPending.ToArray();
                mPending.Clear();
            }
            if (items.Length == 0)
            {
                return;
            }
            try
            {
                var sb = new StringBuilder();
                foreach (var item in items)
                {
                    sb.AppendLine(JsonConvert.SerializeObject(item));
                }
                Directory.CreateDirectory(LogHelper.LogFolder);
                File.AppendAllText(Path.Combine(LogHelper.LogFolder, "events_" + System.DateTime.Now.ToString("yyyyMMdd") + ".jsonl"), sb.ToString(), Encoding.UTF8);
            }
            catch (IOException ex)
            {
                LogHelper.Instance.Error(ex);
            }
        }
    }
}
