using System;

namespace SELMELIO.DataAnalytics.Activity
{
    /// <summary>One usage event: action id, the object acted on (Passive), where it came from and details.</summary>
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
