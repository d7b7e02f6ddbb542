/*
 * Defines the message format exchanged with the mobile client during a class. Every message is an
 * ActionData envelope: its action field names the operation, and its data field holds the action
 * object serialized again as a JSON string. ToActionStr builds that envelope from an ActionBase
 * subclass. ToAction reads one back, picking the subclass from the action name. Subclass
 * constructors set Action to the matching constant, which is how a parsed object regains its name.
 * Anything malformed or unknown becomes null rather than an exception.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
namespace WELDEDEX.TeacherSpace.Application.WebSocketData
{
    /// <summary>
    /// 方法 数据结构
    /// </summary>
    public class ActionData
    {
        /// <summary>
        /// Action carries the name that selects the subclass. Data is itself a JSON string, not a
        /// nested object, so it is parsed a second time.
        /// </summary>
        public string Action { get; set; }
        public string Data { get; set; }
    }

    /// <summary>
    /// 方法 基类
    /// </summary>
    public class ActionBase
    {
        //Connect操作，客户端连接服务端
        public const string Action_Connect = "connect";

        //startClass操作，手机端进入上课界面
        public const string Action_StartClass = "startClass";

        //endClass操作，手机端退出上课界面
        public const string Action_EndClass = "endClass";

        //syncCourse操作，直接跳转到当前状态
        public const string Action_SyncCourse = "syncCourse";

        //pptBack上一页，手机端发送上一页指令  
        public const string Action_PPTBack = "pptBack";

        //pptNext下一页，手机端发送下一页指令  
        public const string Action_PPTNext = "pptNext";

        //resourceBack上一个资源，手机端发送上一个资源指令  
        public const string Action_ResourceBack = "resourceBack";

        //resourceNext下一个资源，手机端发送下一个资源指令  
        public const string Action_ResourceNext = "resourceNext";


        //uploadImages ，课中：手机端拍照后，把拍照图片上传屏幕(LED)服务端，（有可能多张，分批次上传）  
        public const string Action_UploadImages = "uploadImages";

        //showImage	 ，课中：手机端拍照后，把拍照图片上传屏幕(LED)服务端，让服务端显示哪一张图片（当有多张时，指定显示哪一张）
        public const string Action_ShowImage = "showImage";

        //backImage	 ，课中：从放大的拍照图片界面，返回到总的缩略图界面	
        public const string Action_ReturnImage = "backImage";

        //closeImage，课中：手机端关闭拍照界面后，发送消息通知服务端，服务端关闭拍照界面  
        public const string Action_CloseImage = "closeImage";

        //toolSet	打开/关闭工具栏
        public const string Action_ToolSet = "toolSet";
        //penSet	画笔设置
        public const string Action_PenSet = "penSet";
        //penBrush	笔刷画图
        public const string Action_PenBrush = "penBrush";

        //videoSet	启关视频播放暂停
        public const string Action_VideoSet = "videoSet";

        //penUndo	撤回上一步操作
        public const string Action_Penundo = "penUndo";
        //penRedo	重做被撤回的操作
        public const string Action_Penredo = "penRedo";

        /// <summary>
        /// Each instance gets a new 32-character hexadecimal GUID without hyphens. Because ActionID
        /// is ignored by JSON, an object rebuilt by ToAction also gets a fresh one rather than the
        /// sender's.
        /// </summary>
        public ActionBase()
        {
            ActionID = Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// JsonIgnore keeps the ID out of the data string, so it identifies an object only within
        /// this process.
        /// </summary>
        [JsonIgnore]
        public string ActionID { get; set; }
        /// <summary>
        /// Left out of the data string because the envelope already carries it. After parsing, the
        /// value comes from the subclass constructor, not from the message.
        /// </summary>
        [JsonIgnore]
        public string Action { get; set; }

        //生成对应的Action消息
        public virtual string ToActionStr()
        {
            // The camel-case resolver applies to both the inner object and the envelope, so keys
            // go out as "action", "data", "imageNum", "pptTotal" and so on.
            var settings = new JsonSerializerSettings();
            settings.ContractResolver = new CamelCasePropertyNamesContractResolver();

            // Serializes twice: an ActionShowImage with ImageNum 3 becomes
            // {"action":"showImage","data":"{\"imageNum\":3}"}.
            return JsonConvert.SerializeObject(new ActionData() { Action = Action, Data = JsonConvert.SerializeObject(this, settings) }, settings);
        }

        public static ActionBase ToAction(string msgData)
        {
            ActionBase resultValue = null;

            // Also rejects the literal text "null", which would otherwise deserialize to a null
            // envelope.
            if (string.IsNullOrWhiteSpace(msgData) || msgData == "null") return null;

            try
            {
                // Newtonsoft matches JSON keys to properties without regard to case by default, so
                // the camel-case keys written by ToActionStr land in Action and Data here, and in
                // the subclass properties below.
                var data = JsonConvert.DeserializeObject<ActionData>(msgData);

                if (data != null)
                {
                    // A message with no data is treated as "{}", so {"action":"pptNext"} still
                    // yields an ActionPPTNext with default fields.
                    if (data.Data == null) data.Data = new JObject().ToString();

                    // The switch compares exact strings, so "PPTNext" or any other casing of a
                    // name matches no case, and the result is null.
                    switch (data.Action)
                    {
                        case Action_Connect:
                            // Deserializing into the subclass runs its constructor, which sets
                            // Action; the inner JSON never supplies it.
                            resultValue = JsonConvert.DeserializeObject<ActionConnect>(data.Data);
                            break;

                        case Action_StartClass:
                            resultValue = JsonConvert.DeserializeObject<ActionGoClass>(data.Data);
                            break;
                        case Action_EndClass:
                            resultValue = JsonConvert.DeserializeObject<ActionEndClass>(data.Data);
                            break;
                        case Action_SyncCourse:
                            resultValue = JsonConvert.DeserializeObject<ActionSyncCourse>(data.Data);
                            break;

                        case Action_PPTBack:
                            resultValue = JsonConvert.DeserializeObject<ActionPPTBack>(data.Data);
                            break;
                        case Action_PPTNext:
                            resultValue = JsonConvert.DeserializeObject<ActionPPTNext>(data.Data);
                            break;
                        case Action_ResourceBack:
                            resultValue = JsonConvert.DeserializeObject<ActionResourceBack>(data.Data);
                            break;
                        case Action_ResourceNext:
                            resultValue = JsonConvert.DeserializeObject<ActionResourceNext>(data.Data);
                            break;

                        case Action_UploadImages:
                            resultValue = JsonConvert.DeserializeObject<ActionUploadImage>(data.Data);
                            break;
                        case Action_ShowImage:
                            resultValue = JsonConvert.DeserializeObject<ActionShowImage>(data.Data);
                            break;
                        case Action_ReturnImage:
                            resultValue = JsonConvert.DeserializeObject<ActionReturnImage>(data.Data);
                            break;
                        case Action_CloseImage:
                            resultValue = JsonConvert.DeserializeObject<ActionCloseImage>(data.Data);
                            break;
                        case Action_ToolSet:
                            resultValue = JsonConvert.DeserializeObject<ActionToolSet>(data.Data);
                            break;
                        case Action_PenSet:
                            resultValue = JsonConvert.DeserializeObject<ActionPenSet>(data.Data);
                            break;
                        case Action_PenBrush:
                            resultValue = JsonConvert.DeserializeObject<ActionPenBrush>(data.Data);
                            break;
                        case Action_VideoSet:
                            resultValue = JsonConvert.DeserializeObject<ActionVideoSet>(data.Data);
                            break;
                        // Undo and redo carry no fields, so they come back as a plain ActionBase
                        // with Action set by hand. ToAction<T> with any subclass type returns null
                        // for them.
                        case Action_Penundo:
                        case Action_Penredo:
                            // 撤回/重做没有参数，只带 Action 名
                            resultValue = new ActionBase { Action = data.Action };
                            break;
                        // Unknown names, including the empty name used by ActionResult, leave the
                        // result null.
                        default:
                            break;
                    }
                }
            }
            catch (Exception) { }
            // Malformed JSON, including a data string that is not valid JSON, is swallowed by the
            // catch and also ends here as null.
            return resultValue;
        }

        /// <summary>
        /// The as cast returns null when parsing failed or the message is a different action, e.g.
        /// ToAction&lt;ActionPPTNext&gt; on a showImage message.
        /// </summary>
        public static T ToAction<T>(string msgData) where T : ActionBase
        {
            return ToAction(msgData) as T;
        }
    }
    /// <summary>
    /// Ack消息
    /// </summary>
    public class ActionResult : ActionBase
    {
        /// <summary>
        /// The empty Action means an acknowledgement can be written with ToActionStr but is not
        /// recognized by ToAction, which has no case for an empty name.
        /// </summary>
        public ActionResult()
        {
            Action = string.Empty;
        }

        /// <summary>
        /// Written into the data string as "success" and "message".
        /// </summary>
        public bool Success { get; set; }
        public string Message { get; set; }
    }


    //Connect操作，手机端连接服务端
    /// <summary>
    /// 手机端连接服务端
    /// </summary>
    public class ActionConnect : ActionBase
    {
        /// <summary>
        /// The fields below travel in the data string as "platform", "screenWidth", "screenHeight",
        /// "account" and "time".
        /// </summary>
        public ActionConnect()
        {
            this.Action = Action_Connect;
        }
        public string Platform { get; set; }
        public int ScreenWidth { get; set; }
        public int ScreenHeight { get; set; }
        //扫码所得的账号和时间
        public string Account { get; set; }
        /// <summary>
        /// Time is kept as the string the client sends; it is not parsed here.
        /// </summary>
        public string Time { get; set; }
    }

    //startClass操作，手机端进入上课界面
    /// <summary>
    /// Start Class action.
    /// </summary>
    public class ActionGoClass : ActionBase
    {
        /// <summary>
        /// Carries the same three identifiers that OpenCourseData holds for OpenCourseEvent.
        /// </summary>
        public ActionGoClass()
        {
            this.Action = Action_StartClass;
        }
        public string CourseId { get; set; }
        public string ResourceId { get; set; }
        public string ClassId { get; set; }
    }

    //endClass操作，手机端退出上课界面
    /// <summary>
    /// End Class action.
    /// </summary>
    public class ActionEndClass : ActionBase
    {
        public ActionEndClass()
        {
            this.Action = Action_EndClass;
        }
        public string CourseId { get; set; }
    }


    //syncCourse操作，直接跳转到当前状态
    /// <summary>
    /// Sync Course action.
    /// </summary>
    public class ActionSyncCourse : ActionBase
    {
        public ActionSyncCourse()
        {
            this.Action = Action_SyncCourse;
        }

        /// <summary>
        /// Six integer counters with no range checks, each defaulting to 0 when absent.
        /// ResoureTotal keeps that spelling on the wire as "resoureTotal".
        /// </summary>
        public int PPTTotal { get; set; }
        public int PPTIndex { get; set; }
        public int PPTTotalSlide { get; set; }
        public int PPTCurSlide { get; set; }
        public int ResoureTotal { get; set; }
        public int ResourceIndex { get; set; }
    }
    //pptBack上一页，手机端发送上一页指令
    /// <summary>
    ///  PPT Back action.
    /// </summary>
    public class ActionPPTBack : ActionBase
    {
        /// <summary>
        /// Marker actions like this one have no fields, so their data string is just "{}".
        /// </summary>
        public ActionPPTBack()
        {
            this.Action = Action_PPTBack;
        }
    }

    //pptNext下一页，手机端发送下一页指令
    /// <summary>
    /// PPTNext action.
    /// </summary>
    public class ActionPPTNext : ActionBase
    {
        public ActionPPTNext()
        {
            this.Action = Action_PPTNext;
        }
    }

    //resourceBack上一个资源，手机端发送上一个资源指令
    /// <summary>
    /// Resource Back action.
    /// </summary>
    public class ActionResourceBack : ActionBase
    {
        public ActionResourceBack()
        {
            this.Action = Action_ResourceBack;
        }
    }

    //resourceNext下一个资源，手机端发送下一个资源指令
    /// <summary>
    /// Resource Next action.
    /// </summary>
    public class ActionResourceNext : ActionBase
    {
        public ActionResourceNext()
        {
            this.Action = Action_ResourceNext;
        }
    }

    //uploadImages ，课中：手机端拍照后，把拍照图片上传屏幕(LED)服务端，（有可能多张，分批次上传）
    /// <summary>
    ///  Upload Image action.
    /// </summary>
    public class ActionUploadImage : ActionBase
    {
        public ActionUploadImage()
        {
            this.Action = Action_UploadImages;
        }
        /// <summary>
        /// Total and Index describe the upload batch. Images starts as an empty list, so a new
        /// instance can be filled without a null check.
        /// </summary>
        public int Total { get; set; }
        public int Index { get; set; }
        public List<string> Images { get; set; } = new List<string>();
    }

    //showImage	 ，课中：手机端拍照后，把拍照图片上传屏幕(LED)服务端，让服务端显示哪一张图片（当有多张时，指定显示哪一张）
    /// <summary>
    ///  Show Image action.
    /// </summary>
    public class ActionShowImage : ActionBase
    {
        public ActionShowImage()
        {
            this.Action = Action_ShowImage;
        }
        /// <summary>
        /// Chooses which uploaded image to show; no bounds check happens here.
        /// </summary>
        public int ImageNum { get; set; }
    }

    //backImage	 ，课中：从放大的拍照图片界面，返回到总的缩略图界面
    /// <summary>
    ///  Return Image action.
    /// </summary>
    public class ActionReturnImage : ActionBase
    {
        public ActionReturnImage()
        {
            this.Action = Action_ReturnImage;
        }
    }

    //closeImage，课中：手机端关闭拍照界面后，发送消息通知服务端，服务端关闭拍照界面
    /// <summary>
    ///  Close Image action.
    /// </summary>
    public class ActionCloseImage : ActionBase
    {
        public ActionCloseImage()
        {
            this.Action = Action_CloseImage;
        }
    }

    //toolSet	打开/关闭工具栏
    /// <summary>
    /// Tool set action.
    /// </summary>
    public class ActionToolSet : ActionBase
    {
        /// <summary>
        /// This class's own Data property is written inside the data string as a "data" key,
        /// separate from the envelope's data, e.g.
        /// {"action":"toolSet","data":"{\"status\":\"open\",\"data\":\"x\"}"}.
        /// </summary>
        public ActionToolSet()
        {
            this.Action = Action_ToolSet;
        }
        //状态 status: open / close
        public string Status { get; set; }
        //具体参数 data: 数据
        public string Data { get; set; }
    }

    //penSet	画笔设置
    /// <summary>
    /// Pen Set action.
    /// </summary>
    public class ActionPenSet : ActionBase
    {
        /// <summary>
        /// The widths are plain ints with no range checks, so a penSet message that omits some of
        /// them leaves those at 0.
        /// </summary>
        public ActionPenSet()
        {
            this.Action = Action_PenSet;
        }
        //画笔的最大宽度
        public int MaxPenWidth { get; set; }
        //橡皮太的最大宽度
        public int MaxEraserWidth { get; set; }

        //画笔颜色
        public string PenColor { get; set; }
        //画笔的宽度
        public int PenWidth { get; set; }
        //橡皮擦的宽度
        public int EraserWidth { get; set; }
    }

    //penBrush	笔触画图
    /// <summary>
    /// Pen Brush action.
    /// </summary>
    public class ActionPenBrush : ActionBase
    {
        /// <summary>
        /// Status is a free string such as begin, move or end, and is not validated here. X and Y
        /// are written as "x" and "y".
        /// </summary>
        public ActionPenBrush()
        {
            this.Action = Action_PenBrush;
        }
        //状态 status: begin/ move / end
        public string Status { get; set; }
        //坐标 坐标
        public double X { get; set; }

        /// <summary>
        /// Coordinates are passed through as doubles exactly as received; nothing here scales or
        /// clamps them.
        /// </summary>
        public double Y { get; set; }
    }

    //videoSet	启关视频播放暂停
    /// <summary>
    /// Video Set action.
    /// </summary>
    public class ActionVideoSet : ActionBase
    {
        /// <summary>
        /// As with ActionToolSet, its Data property nests as a "data" key inside the data string.
        /// Status is a free string such as "play" or "pause" and is not validated.
        /// </summary>
        public ActionVideoSet()
        {
            this.Action = Action_VideoSet;
        }
        //状态 status: play/pause
        public string Status { get; set; }
        //具体参数 data: 数据
        public string Data { get; set; }
    }
}
