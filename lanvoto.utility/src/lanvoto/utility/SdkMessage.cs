using Newtonsoft.Json;

namespace lanvoto.utility
{
    /// <summary>
    /// SDK消息 (MessageBus 上广播的命令)
    /// </summary>
    public class SdkMessage
    {
        public SdkCommand Command { get; set; }

        public object[] Args { get; set; }

        public string RequestId { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// 由 JSON 文本还原消息
        /// </summary>
        public static SdkMessage Parse(string msg)
        {
            return JsonConvert.DeserializeObject<SdkMessage>(msg) ?? new SdkMessage();
        }
    }
}
