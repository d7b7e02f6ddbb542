/*
 * Defines the commands exchanged with the reader process and the two-layer JSON format they travel
 * in. Each concrete command sets its Command string in its constructor. ToMsgDataStr serializes
 * the whole command to JSON and wraps that text as Data in a MsgData envelope next to the command
 * name, so the payload is JSON-encoded twice. ToCommand reverses this: it reads the envelope,
 * picks the concrete type from the Command string, and deserializes the inner Data into that type.
 * Every new command gets its own CommandID, and Success starts as true.
 */
using System;
using Newtonsoft.Json;

namespace WELDEDEX.TeacherSpace.Application
{
    /// <summary>
    /// Payload carried nested inside BookInfoCmd.BookInfoObj. BookSize is a long but ChapterSize is
    /// a string. StartIndex and EndIndex are nullable, so unset values serialize as null rather
    /// than 0.
    /// </summary>
    public class BookInfoData
    {
        public string BookName { get; set; }
        public long BookSize { get; set; }
        public string ChapterId { get; set; }
        public string ChapterName { get; set; }
        public string ChapterSize { get; set; }
        public int? StartIndex { get; set; }
        public int? EndIndex { get; set; }

        public bool HasDownloadAuth { get; set; }
        public string ErrorMsg { get; set; }
    }

    /// <summary>
    /// Outer envelope. Command lets the receiver pick a type without parsing Data. Data holds the
    /// command's full JSON as a string, and that JSON repeats the Command field.
    /// </summary>
    public class MsgData
    {
        public string Command { get; set; }
        public string Data { get; set; }
    }
    /// <summary>
    /// 阅读器通信命令
    /// 1.点击【导出】作业，应用程序调用【阅读器】，并发送OPENBOOK
    /// 2.阅读器发送 EXPORT，请求应用程序导出数据
    /// 3.阅读器发送 DOWNLOADPROGRESS，显示(章节信息)下载进度条
    /// 4.阅读器发送 DOWNLOADPROGRESS-DONE
    /// 5.阅读器发送 PACKAGEPROGRESS，显示打包进度条
    /// 6.阅读器发送 PACKAGEPROGRESS-DONE，关闭阅读器
    /// 7.阅读器发送 EXIT，应用程序关闭阅读器进程
    /// </summary>
    public abstract class BookInfoCommand
    {
        /// <summary>
        /// Format "N" gives 32 hex digits with no hyphens. Derived constructors run after this one,
        /// which is where Command gets set.
        /// </summary>
        public BookInfoCommand()
        {
            CommandID = Guid.NewGuid().ToString("N");
        }
        /// <summary>
        /// 命令唯一ID
        /// </summary>
        public string CommandID { get; set; }
        /// <summary>
        /// Subclasses assign this in their constructors. On deserialization, Json.NET calls the
        /// default constructor first and then applies properties from the JSON, so a Command value
        /// in the inner JSON overwrites the constructor's value.
        /// </summary>
        public virtual string Command { get; set; }
        /// <summary>
        /// A free-form string on the command itself. It is separate from MsgData.Data, which holds
        /// the serialized command.
        /// </summary>
        public string Data { get; set; }
        /// <summary>
        /// 成功标识
        /// </summary>
        public bool Success { get; set; } = true;


        /// <summary>
        /// The inner SerializeObject uses the runtime type, so subclass properties are included
        /// along with CommandID, Command, Data and Success. An ExitReaderCmd, for example, becomes
        /// {"Command":"EXIT","Data":"{\"CommandID\":\"...\",\"Command\":\"EXIT\",...}"} with the
        /// inner JSON escaped as a string.
        /// </summary>
        public virtual string ToMsgDataStr()
        {
            MsgData msg = new MsgData()
            {
                Command = this.Command,
                Data = JsonConvert.SerializeObject(this)
            };

            return JsonConvert.SerializeObject(msg);
        }

        /// <summary>
        /// 打开书本的命令
        /// </summary>
        public const string Command_OPENBOOK = "OPENBOOK";
        /// <summary>
        /// 打开课堂直播
        /// </summary>
        public const string Command_OPENBOOK_LIVE = "OPENBOOKLIVE";
        /// <summary>
        /// 导出命令
        /// </summary>
        public const string Command_EXPORT = "EXPORT";
        /// <summary>
        /// 书本信息命令
        /// </summary>
        public const string Command_BOOKINFO = "BOOKINFO";
        /// <summary>
        /// 下载进度命令
        /// </summary>
        public const string Command_DOWNLOAD_PROGRESS = "EXPORT_DOWNLOADPROGRESS";
        /// <summary>
        /// 打包进度命令
        /// </summary>
        public const string Command_PACK_PROGRESS = "EXPORT_PACKPROGRESS";
        /// <summary>
        /// 导入命令
        /// </summary>
        public const string Command_IMPORT = "IMPORT";

        /// <summary>
        /// The wire value is IMPORT_PACKPROGRESS, and ToCommand maps it to ImportProgressCmd.
        /// </summary>
        public const string Command_IMPORT_PROGRESS = "IMPORT_PACKPROGRESS";

        /// <summary>
        /// 阅读器退出命令
        /// </summary>
        public const string Command_EXIT = "EXIT";
        /// <summary>
        /// 错误信息命令
        /// </summary>
        public const string Command_ERROR = "ERROR";

        /// <summary>
        /// Maps to ResponseCmd in ToCommand.
        /// </summary>
        public const string Command_RESPONSE = "RESPONSE";

        /// <summary>
        /// Returns null instead of throwing. That covers malformed JSON, a null envelope, an
        /// unrecognized Command, and a null or invalid inner Data, because every exception is
        /// caught and discarded. Callers must null-check the result.
        /// </summary>
        public static BookInfoCommand ToCommand(string msgData)
        {
            BookInfoCommand cmd = null;

            try
            {
                var msg = JsonConvert.DeserializeObject<MsgData>(msgData);
                if(msg != null)
                {
                    // Matching is exact and case-sensitive. An unknown name falls through with cmd
                    // still null. Only the envelope's Command chooses the type; the Command inside
                    // Data plays no part in that choice.
                    switch(msg.Command)
                    {
                        case Command_OPENBOOK:
                            cmd = JsonConvert.DeserializeObject<OpenBookCmd>(msg.Data);
                            break;
                        case Command_OPENBOOK_LIVE:
                            cmd = JsonConvert.DeserializeObject<OpenBookLiveCmd>(msg.Data);
                            break;
                        case Command_BOOKINFO:
                            cmd = JsonConvert.DeserializeObject<BookInfoCmd>(msg.Data);
                            break;
                        case Command_EXPORT:
                            cmd = JsonConvert.DeserializeObject<ExportBookCmd>(msg.Data);
                            break;
                        case Command_DOWNLOAD_PROGRESS:
                            cmd = JsonConvert.DeserializeObject<DownloadProgressCmd>(msg.Data);
                            break;
                        case Command_PACK_PROGRESS:
                            cmd = JsonConvert.DeserializeObject<PackProgressCmd>(msg.Data);
                            break;
                        case Command_IMPORT:
                            cmd = JsonConvert.DeserializeObject<ImportBookCmd>(msg.Data);
                            break;
                        case Command_IMPORT_PROGRESS:
                            cmd = JsonConvert.DeserializeObject<ImportProgressCmd>(msg.Data);
                            break;
                        case Command_ERROR:
                            cmd = JsonConvert.DeserializeObject<ErrorInfoCmd>(msg.Data);
                            break;
                        case Command_EXIT:
                            cmd = JsonConvert.DeserializeObject<ExitReaderCmd>(msg.Data);
                            break;
                        case Command_RESPONSE:
                            cmd = JsonConvert.DeserializeObject<ResponseCmd>(msg.Data);
                            break;
                    }
                }
                
            }
            catch (Exception)
            {
                
            }
            
            return cmd;
        }


        /// <summary>
        /// The "as" cast gives null both when parsing fails and when the message is a different
        /// command. For example, ToCommand&lt;ExportBookCmd&gt; on an EXIT message returns null.
        /// </summary>
        public static T ToCommand<T>(string msgData) where T : BookInfoCommand
        {
            return ToCommand(msgData) as T;
        }
    }

    /// <summary>
    /// Sent for OPENBOOK. BookUrl is its only added field.
    /// </summary>
    public class OpenBookCmd : BookInfoCommand
    {
        public OpenBookCmd()
        {
            Command = BookInfoCommand.Command_OPENBOOK;
        }

        public string BookUrl { get; set; }
    }

    /// <summary>
    /// BookInfoObj is serialized as a nested object inside the inner JSON string, not as a separate
    /// escaped layer.
    /// </summary>
    public class BookInfoCmd : BookInfoCommand
    {
        public BookInfoCmd() 
        {
            Command = BookInfoCommand.Command_BOOKINFO;
        }

        public BookInfoData BookInfoObj { get; set; }
        public string BookUrl { get; set; }
        public string ChapterId { get; set; }
    }


    /// <summary>
    /// Adds no properties. What it carries is limited to the base CommandID, Command, Data and
    /// Success.
    /// </summary>
    public class ErrorInfoCmd : BookInfoCommand
    {
        public ErrorInfoCmd()
        {
            Command = BookInfoCommand.Command_ERROR;
        }
    }
    /// <summary>
    /// 导出命令
    /// </summary>
    public class ExportBookCmd : BookInfoCommand
    {
        /// <summary>
        /// 文件保存路径
        /// </summary>
        public string SavePath { get; set; }

        /// <summary>
        /// 书本ID
        /// </summary>
        public string BookId { get; set; }
        /// <summary>
        /// A plain int with no values defined here. Both sides must agree on its meaning.
        /// </summary>
        public int DownloadType { get; set; }
        public string ChapterId { get; set; }

        /// <summary>
        /// Fixes Command to EXPORT so that ToMsgDataStr tags the envelope correctly.
        /// </summary>
        public ExportBookCmd()
        {
            Command = BookInfoCommand.Command_EXPORT;
        }
    }

    /// <summary>
    /// 打开教材班级或课堂直播
    /// </summary>
    public class ImportBookCmd : BookInfoCommand
    {
        /// <summary>
        /// URL
        /// </summary>
        public string BookUrl { get; set; }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string BookFile { get; set; }

        /// <summary>
        /// Carries either a BookUrl or a BookFile; neither is required by the code.
        /// </summary>
        public ImportBookCmd()
        {
            Command = BookInfoCommand.Command_IMPORT;
        }
    }

    /// <summary>
    /// 下载进度
    /// </summary>
    public class DownloadProgressCmd : BookInfoCommand
    {
        /// <summary>
        /// 书本ID
        /// </summary>
        public string BookID { get; set; }
        /// <summary>
        /// No range is enforced. Whatever integer the sender sets arrives unchanged.
        /// </summary>
        public int Progress { get; set; }

        public DownloadProgressCmd()
        {
            Command = BookInfoCommand.Command_DOWNLOAD_PROGRESS;
        }
    }

    /// <summary>
    /// 打包进度
    /// </summary>
    public class PackProgressCmd : BookInfoCommand
    {
        /// <summary>
        /// 书本ID
        /// </summary>
        public string BookID { get; set; }

        /// <summary>
        /// Unchecked integer, as in DownloadProgressCmd.
        /// </summary>
        public int Progress { get; set; }

        public PackProgressCmd()
        {
            Command = BookInfoCommand.Command_PACK_PROGRESS;
        }
    }
    /// <summary>
    /// 进度
    /// </summary>
    public class ImportProgressCmd : BookInfoCommand
    {
        /// <summary>
        /// 书本ID
        /// </summary>
        public string BookID { get; set; }

        /// <summary>
        /// Unchecked integer. It arrives under the IMPORT_PACKPROGRESS command name.
        /// </summary>
        public int Progress { get; set; }

        public ImportProgressCmd()
        {
            Command = BookInfoCommand.Command_IMPORT_PROGRESS;
        }
    }

    /// <summary>
    /// 阅读器退出命令
    /// </summary>
    public class ExitReaderCmd : BookInfoCommand
    {
        /// <summary>
        /// Adds no properties. Its only data is the base CommandID, Command, Data and Success.
        /// </summary>
        public ExitReaderCmd()
        {
            Command = BookInfoCommand.Command_EXIT;
        }
    }
    /// <summary>
    /// 打开课堂直播
    /// </summary>
    public class OpenBookLiveCmd : BookInfoCommand
    {
        /// <summary>
        /// Unlike OpenBookCmd, this also carries ChapterId and BookFile alongside BookUrl.
        /// </summary>
        public OpenBookLiveCmd()
        {
            Command = BookInfoCommand.Command_OPENBOOK_LIVE;
        }
        /// <summary>
        /// URL
        /// </summary>
        public string BookUrl { get; set; }
        /// <summary>
        /// 章节ID
        /// </summary>
        public string ChapterId { get; set; }
        /// <summary>
        /// 文件路径
        /// </summary>
        public string BookFile { get; set; }
    }
    /// <summary>
    /// 响应命令
    /// </summary>
    public class ResponseCmd : BookInfoCommand
    {
        /// <summary>
        /// Adds no properties. A reply can be told apart only by its base CommandID, Data and
        /// Success values.
        /// </summary>
        public ResponseCmd()
        {
            Command = BookInfoCommand.Command_RESPONSE;
        }
    }
}
