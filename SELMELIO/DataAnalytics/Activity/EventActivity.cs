using System;

namespace SELMELIO.DataAnalytics.Activity
{
    /// <summary>一条使用事件：动作id、操作对象（Passive）、来源位置及详情</summary>
    public class EventActivity
    {
        public string ActionId { get; set; }

        public string Passive { get; set; }

        public string FromPos { get; set; }

        public string Params { get; set; }

        public string Request { get; set; }

        public string RetCode { get; set; }

        public DateTime Time { get; set; } = DateTime.Now;
    }
}
