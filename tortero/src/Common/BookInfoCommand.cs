using Newtonsoft.Json;
using System;

namespace IxneRix.Common
{
    public class MsgData
    {
        public string Command { get; set; }
        public string Data { get; set; }
    }

    /// <summary>
    /// 管道中传输的消息类  从Reader发送给baseService
    /// </summary>
    public abstract class BookInfoCommand
    {
        public const string Command_OPENBOOK = "OPENBOOK";
        public const string Command_OPENBOOK_LIVE = "OPENBOOKLIVE";
        public const string Command_EXPORT = "EXPORT";
        public const string Command_BOOKINFO = "BOOKINFO";
        public const string Command_DOWNLOAD_PROGRESS = "EXPORT_DOWNLOADPROGRESS";
        public const string Command_PACK_PROGRESS = "EXPORT_PACKPROGRESS";

        public const string Command_IMPORT = "IMPORT";
        public const string Command_IMPORT_PROGRESS = "IMPORT_PACKPROGRESS";

        public const string Command_EXIT = "EXIT";

        public const string Command_ERROR = "ERROR";

        public const string Command_RESPONSE = "RESPONSE";


        public BookInfoCommand()
        {
            this.CommandID = Guid.NewGuid().ToString("N");
        }
        public string CommandID { get; set; }
        public virtual string Command { get; set; }
        /// <summary>
        /// 命令执行结果
        /// </summary>
        public bool Success { get; set; } = true;

        public string Data { get; set; }

        public virtual string ToMsgDataStr()
        {
            return JsonConvert.SerializeObject(new MsgData()
            {
                Command = this.Command,
                Data = JsonConvert.SerializeObject(this),
            });
        }

        public static BookInfoCommand ToCommand(string msgData)
        {
            BookInfoCommand bookInfoCommand = null;
            try
            {
                var msgParse = JsonConvert.DeserializeObject<MsgData>(msgData);
                if(msgParse != null)
                {
                    switch (msgParse.Command)
                    {
                        case BookInfoCommand.Command_OPENBOOK:
                            bookInfoCommand = JsonConvert.DeserializeObject<OpenBookCmd>(msgParse.Data);
                            break;
                        case BookInfoCommand.Command_OPENBOOK_LIVE:
                            bookInfoCommand = JsonConvert.DeserializeObject<OpenBookLiveCmd>(msgParse.Data);
                            break;
                        case BookInfoCommand.Command_BOOKINFO:
                            bookInfoCommand = JsonConvert.DeserializeObject<BookInfoCmd>(msgParse.Data);
                            break;
                        case BookInfoCommand.Command_EXPORT:
                            bookInfoCommand = JsonConvert.DeserializeObject<ExportBookCmd>(msgParse.Data);
                            break;
                        case BookInfoCommand.Command_DOWNLOAD_PROGRESS:
                            bookInfoCommand = JsonConvert.DeserializeObject<DownloadProgressCmd>(msgParse.Data);
                            break;
                        case BookInfoCommand.Command_PACK_PROGRESS:
                            bookInfoCommand = JsonConvert.DeserializeObject<PackProgressCmd>(msgParse.Data);
                            break;
                        case BookInfoCommand.Command_IMPORT:
                            bookInfoCommand = JsonConvert.DeserializeObject<ImportBookCmd>(msgParse.Data);
                            break;
                        case BookInfoCommand.Command_IMPORT_PROGRESS:
                            bookInfoCommand = JsonConvert.DeserializeObject<ImportProgressCmd>(msgParse.Data);
                            break;
                        case BookInfoCommand.Command_ERROR:
                            bookInfoCommand = JsonConvert.DeserializeObject<ErrorInfoCmd>(msgParse.Data);
                            break;
                        case BookInfoCommand.Command_EXIT:
                            bookInfoCommand = JsonConvert.DeserializeObject<ExitReaderCmd>(msgParse.Data);
                            break;
                        case BookInfoCommand.Command_RESPONSE:
                            bookInfoCommand = JsonConvert.DeserializeObject<ResponseCmd>(msgParse.Data);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
            return bookInfoCommand;
        }

        public static T ToCommand<T>(string msgData) where T : BookInfoCommand
        {
            BookInfoCommand bookInfoCommand = ToCommand(msgData);
            return bookInfoCommand as T;
        }
    }

}
