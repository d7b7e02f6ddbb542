/*
 * Runs a SuperSocket WebSocket server that links one phone client to the desktop teaching app.
 * Start binds the local IP on a free port and subscribes SendDataToMobile to ActionEvent, so any
 * action published there is forwarded to the connected phone. Incoming text is parsed with
 * ActionBase.ToAction. A connect action is accepted only if it carries the account and time that
 * GetConnectAddress embedded, so GetConnectAddress must run before a phone can pair. Other actions
 * are accepted only from a registered session, and any work on WPF windows is queued onto the
 * dispatcher. NeedNotifyPhone is cleared while a phone command is applied, so the desktop change
 * events it triggers are not echoed back to the phone.
 */
using Prism.Events;
using Prism.Ioc;
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Config;
using SuperSocket.SocketBase.Logging;
using SuperSocket.WebSocket;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using WELDEDEX.TeacherBoard.CommonUI.ViewModels;
using WELDEDEX.TeacherBoard.CommonUI.Views;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Application.Event;
using WELDEDEX.TeacherSpace.Application.WebSocketData;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Interface;
using WELDEDEX.TeacherSpace.Player;

namespace WELDEDEX.TeacherSpace.WebSocket
{
    public class WebSocketHelper
    {
        /// <summary>
        /// Shared instance created when the type is initialized; GetConnectAddress reads IPAddress
        /// and Port from it.
        /// </summary>
        public static WebSocketHelper Instance { get; private set; } = new WebSocketHelper();

        private WebSocketServer server;
        /// <summary>
        /// Static lock taken around the reads and writes of Clients in the session handlers, the
        /// connect path, VideoSet and SendDataToMobile.
        /// </summary>
        private static object LockClientObj = new object();
        private ImagesWnd imageWnd;
        private PlayerWindow playerWnd;
        /// <summary>
        /// One slot per image of an upload batch, indexed by the chunk's Index; null between
        /// batches and reset after the batch is handed to the image window.
        /// </summary>
        public List<string> Images;
        public IEventAggregator Eventor { get; set; }
        public IContainerProvider Container { get; set; }
        public WELDEDEX.TeacherSpace.Interface.ILog Logger { get; set; }

        public string IPAddress { get; private set; }
        public int Port { get; private set; }
        public System.Drawing.Size LocalScreen { get; set; }

        /// <summary>
        /// Maps the phone's tool status strings to desktop command names; ToolSet reads it forward
        /// and ToolSet_CommandChanged looks it up in reverse, so each value must stay unique.
        /// </summary>
        public Dictionary<string, string> ActionMap = new Dictionary<string, string>();
        /// <summary>
        /// Holds at most one entry, because a connect from a new address clears the list before
        /// adding its client.
        /// </summary>
        public List<RemoteClient> Clients = new List<RemoteClient>();

        /// <summary>
        /// True except while a phone command is being applied; the desktop event handlers publish
        /// back to the phone only while it is true.
        /// </summary>
        private bool NeedNotifyPhone = true;
        /// <summary>
        /// Full path of the live server executable; it is also used to build the .yml config paths
        /// and the process name that CloseVideo and PlayerWnd_Closed terminate.
        /// </summary>
        private string liveServerAddress = string.Empty;
        public string PlayAddress = string.Empty;
        public string ImagePath = string.Empty;
        /// <summary>
        /// Time of the last accepted orientation message; used to drop orientation changes that
        /// come within 500 ms of each other.
        /// </summary>
        private DateTime LastRotateTime = DateTime.Now;
        /// <summary>
        /// Last orientation received; applied to the player window when playback starts.
        /// </summary>
        public int LastOrient = 1;
        /// <summary>
        /// Null until GetConnectAddress runs; a connect request must echo this exact value, so each
        /// new address makes older codes invalid.
        /// </summary>
        private string connectTime = null;

        /// <summary>
        /// Fills the tool map and resolves the live server path; it does not start the server.
        /// </summary>
        public WebSocketHelper()
        {
            ActionMap.Add("selected", "Arrow");
            ActionMap.Add("pen", "Pen");
            ActionMap.Add("eraser", "Eraser");
            ActionMap.Add("zoomOut", "ZoomOut");
            ActionMap.Add("zoomIn", "ZoomIn");
            ActionMap.Add("rotate", "Rotate");
            ActionMap.Add("move", "Move");
            ActionMap.Add("moveEnd", "MoveEnd");
            ActionMap.Add("clear", "Clear");
            ActionMap.Add("undo", "Undo");
            ActionMap.Add("redo", "Redo");

            // The executable lives under the third-party library folder returned by
            // TeacherSpaceCoreConst.GetThirdlib.
            string dataPath = Path.Combine(TeacherSpaceCoreConst.GetThirdlib(), "liveserver\\zjyzliveserver.exe");
            liveServerAddress = dataPath;
        }

        /// <summary>
        /// Returns true only when the server is listening; Eventor must be set before this is
        /// called, and GetConnectAddress relies on the IPAddress and Port stored here.
        /// </summary>
        public bool Start()
        {
            try
            {
                // The server binds this single local address, not every interface.
                IPAddress = Common.NetHelper.GetLocalIPFromSocket();
                int port = 8080;

                bool isStart = false;
                int tries = 0;
                // One root config is shared by all attempts; performance data collection is turned
                // off.
                RootConfig rootConfig = new RootConfig() { DisablePerformanceDataCollector=true};
                // Makes up to 100 attempts, raising the port after each failure; for example, if
                // 8080 and 8081 both fail, the third attempt starts from 8082.
                do
                {
                    // A fresh server is created for each attempt because one that failed to start
                    // is discarded.
                    server = new WebSocketServer();

                    // The port returned by NetHelper, not the candidate, is the one configured and
                    // later stored in Port.
                    port = Common.NetHelper.GetValidatePort(port, true, false);
                    ServerConfig config = new ServerConfig();
                    config.Port = port;
                    config.Ip = IPAddress;
                    config.MaxConnectionNumber = 100;
                    // 1024*1024*100 is 104,857,600 bytes, the largest message the server accepts;
                    // image uploads arrive as base64 text inside messages.
                    config.MaxRequestLength = 1024*1024*100;
                    config.Name = "SuperWebSocket Server";
                    server.Setup(rootConfig, config, null, null,new Log4NetLogFactory());

                    isStart = server.Start();

                    if (!isStart)
                    {
                        System.Console.WriteLine($"server start {server.State} on {IPAddress}:{port}");
                        port = port + 1;

                    }
                } while (isStart == false && ++tries < 100);
                if (!isStart)
                {
                    Logger?.Error($"server did not start on {IPAddress}, ports up to {port}");
                    return false;
                }

                // Port is set only after a successful start.
                Port = port;
                Logger?.Info($"server start {server.State} on {IPAddress}:{port}");

                // Handlers are attached once the server has started.
                server.NewSessionConnected += Server_NewSessionConnected;
                server.NewMessageReceived += Server_NewMessageReceived;
                server.NewDataReceived += Server_NewDataReceived;
                server.SessionClosed += Server_SessionClosed;

            }
            catch (Exception ex)
            {
                Logger.Error(ex, "start server");
                return false;
            }

            // Subscribed on a background thread with a strong reference, so every ActionEvent
            // published anywhere in the app is forwarded to the phone even if nothing else holds
            // this handler.
            Eventor.GetEvent<WELDEDEX.TeacherSpace.Application.Event.ActionEvent>().Subscribe(SendDataToMobile, ThreadOption.BackgroundThread, true);

            return true;
        }

        /// <summary>
        /// Runs for every closed session, including ones closed by a newer connection or rejected
        /// connect codes, and always closes the image and video windows.
        /// </summary>
        private void Server_SessionClosed(WebSocketSession session, CloseReason value)
        {
            Logger?.Info("close : " + session.SessionID);
            lock (LockClientObj)
            {
                var client = Clients.FirstOrDefault(p => p.SessionID == session.SessionID);
                if (client != null)
                {
                    Clients.Remove(client);
                }
                // Queued to the UI thread because it touches WPF windows; it runs after the lock
                // is released. CloseImage and CloseVideo clear NeedNotifyPhone, so the phone is
                // not told about these closes.
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    CloseImage();
                    CloseVideo();
                });
            }
        }

        /// <summary>
        /// Binary frames are only logged; every command comes in as a text message.
        /// </summary>
        private void Server_NewDataReceived(WebSocketSession session, byte[] value)
        {
            Logger?.Debug($"data:{session.SessionID}, {value}");
        }

        /// <summary>
        /// The outer try covers only the synchronous part; lambdas queued to the dispatcher run
        /// later and are not protected by it.
        /// </summary>
        private void Server_NewMessageReceived(WebSocketSession session, string value)
        {
            try
            {
                Logger?.Debug("receive:" + session.SessionID + ", " + value);

                // Parses the text into the matching ActionBase subclass; the type checks below
                // choose the branch.
                ActionBase action = ActionBase.ToAction(value);

                // Connect is the only action allowed from a session that is not yet in Clients.
                bool isAction1 = action is ActionConnect;
                if (!isAction1)
                {
                    //根据sessionID查找，没找到直接返回
                    RemoteClient item;
                    lock (LockClientObj)
                    {
                        item = Clients.FirstOrDefault(p => p.SessionID == session.SessionID);
                    }
                    if (item == null)
                    {
                        Logger?.Error("请先扫码连接:" + session.SessionID + ", " + value);
                        return;
                    }
                }


                if (isAction1)
                {
                    // The time and account must match those written into the address by
                    // GetConnectAddress; if no address has been generated yet, connectTime is null
                    // and every connect is rejected.
                    ActionConnect actCon = action as ActionConnect;
                    Logger.Info("receive:" + value);
                    //须带扫码所得的账号和时间
                    if (connectTime == null || actCon.Time != connectTime || actCon.Account != DataManager.Instance.LoginUser?.ID)
                    {
                        Logger.Error("连接码无效:" + session.SessionID);
                        session.Close(CloseReason.ProtocolError);
                        return;
                    }
                    // The reply carries this machine's name as Platform, and the same value is
                    // stored on the client below.
                    actCon.Platform = System.Environment.MachineName;
                    string remoteIP = session.RemoteEndPoint.Address.ToString();
                    RemoteClient client;
                    lock (LockClientObj)
                    {
                        // A reconnect from an address already in Clients updates that entry
                        // instead of dropping the existing session.
                        client = Clients.FirstOrDefault(p => p.Session != null && p.Session.RemoteEndPoint.Address.ToString() == remoteIP);
                    }
                    if (client == null)
                    {
                        // A phone from a new address replaces every existing client.
                        client = new RemoteClient();
                        //新的连接来了,应关闭其他手机的客户端
                        List<RemoteClient> tempClients;
                        lock (LockClientObj)
                        {
                            // Works on a copy so the lock is not held while closing sessions,
                            // whose close handler takes the same lock and changes the list.
                            tempClients = Clients.ToList();
                        }
                        foreach (var item in tempClients)
                        {
                            if (item != null && item.Session != null)
                            {
                                try
                                {
                                    Logger.Info("关闭其他移动端的连接 " + item.SessionID);
                                    item.Session.Close(CloseReason.InternalError);
                                }
                                catch (Exception e2)
                                {
                                    Logger.Error(e2, "关闭移动端连接出错");
                                }
                            }
                        }
                        // The list is cleared after the old sessions are closed, so it ends up
                        // holding only the new client.
                        lock (LockClientObj)
                        {
                            Clients.Clear();
                            Clients.Add(client);
                        }

                    }

                    // Both the new and the reused client get the current session and the phone's
                    // screen size, which is stored before actCon's size is overwritten below.
                    client.SessionID = session.SessionID;
                    client.Platform = actCon.Platform;
                    client.ScreenWidth = actCon.ScreenWidth;
                    client.ScreenHeight = actCon.ScreenHeight;
                    client.Session = session;

                    // The reply carries the desktop size in scaled units; for example, a 3840x2160
                    // primary screen at scale 2.0 gives 1920x1080, which is also kept in
                    // LocalScreen for later size conversions.
                    var rect = WpfScreenHelper.Screen.PrimaryScreen.Bounds;
                    var scale = WELDEDEX.TeacherBoard.CommonUI.UI.ScreenHelper.GetScalingForPoint(new System.Drawing.Point(0, 0));
                    actCon.ScreenWidth = (int)(rect.Width / scale);
                    actCon.ScreenHeight = (int)(rect.Height / scale);
                    LocalScreen = new System.Drawing.Size(actCon.ScreenWidth, actCon.ScreenHeight);
                    session.Send(actCon.ToActionStr());
                    Logger.Info($"Local:{actCon.ScreenWidth}, {actCon.ScreenHeight},scale:{scale}");

                    // If a class is already open, its details are published on ActionEvent, which
                    // SendDataToMobile forwards to the newly connected phone.
                    if (DataManager.Instance.IsGoClass)
                    {
                        ActionGoClass actGoClass = new ActionGoClass();
                        actGoClass.CourseId = DataManager.Instance.GoClassItem?.CourseId;
                        actGoClass.ResourceId = DataManager.Instance.GoClassItem?.ResourceId;
                        actGoClass.ClassId = DataManager.Instance.GoClassItem?.ClassId;
                        Eventor.GetEvent<ActionEvent>().Publish(actGoClass);
                    }

                    // Pairing is done, so the connect code is hidden.
                    Eventor.GetEvent<ShowMobileCodeEvent>().Publish(false);
                }
                else if (action is ActionGoClass)
                {
                    // The phone asks the desktop to open a course; OpenCourseEvent carries the
                    // course, resource and class IDs.
                    ActionGoClass actGoClass = action as ActionGoClass;
                    System.Console.WriteLine("receive:" + actGoClass.Action + ", " + actGoClass.CourseId);
                    Eventor.GetEvent<OpenCourseEvent>().Publish(new OpenCourseData() { CourseId = actGoClass.CourseId, ResourceId = actGoClass.ResourceId, ClassId = actGoClass.ClassId });

                }
                else if (action is ActionEndClass)
                {
                    // Publishes LeaveCourseEvent with the course ID from the phone.
                    ActionEndClass actEndClass = action as ActionEndClass;
                    Eventor.GetEvent<LeaveCourseEvent>().Publish(actEndClass.CourseId);
                }
                else if (action is ActionSyncCourse)
                {
                }
                else if (action is ActionPPTBack || action is ActionPPTNext || action is ActionResourceBack || action is ActionResourceNext)
                {
                    // Slide and resource navigation is passed on by its action string only.
                    Eventor.GetEvent<SyncCourseActionEvent>().Publish(action.Action);
                }
                else if (action is ActionUploadImage)
                {
                    // Images arrive one chunk per message, with Index counting from 0 up to Total
                    // - 1.
                    ActionUploadImage actUploadImage = action as ActionUploadImage;
                    // Out-of-range chunks are dropped with no reply; for example, Total 3 with
                    // Index 3 is ignored.
                    if (actUploadImage.Total <= 0 || actUploadImage.Index < 0 || actUploadImage.Index >= actUploadImage.Total)
                    {
                        return;
                    }
                    // Index 0, or no open batch, starts a new batch with its own folder named by a
                    // GUID under the temp folder, so earlier batches on disk are left in place.
                    if (Images == null || actUploadImage.Index == 0)
                    {
                        Images = new string[actUploadImage.Total].ToList();
                        //新建一个新的目录
                        string folderTemp = TeacherSpaceCoreConst.GetTempFolder();
                        folderTemp = Path.Combine(folderTemp, Guid.NewGuid().ToString(format: "N"));
                        if (!Directory.Exists(folderTemp))
                        {
                            Directory.CreateDirectory(folderTemp);
                        }
                        ImagePath = folderTemp;
                    }

                    // Every image in this message is written into the same Images slot, so the
                    // slot holds the last path saved for this Index.
                    foreach (var imageItem in actUploadImage.Images)
                    {
                        try
                        {
                            // A bad base64 string throws here and is caught below; that image is
                            // skipped and the chunk is still acknowledged.
                            byte[] data = Convert.FromBase64String(imageItem);
                            string imagePath = Path.Combine(ImagePath, Common.DateTimeExtension.ToYMDHMSCode(DateTime.Now) + ".png");
                            imagePath = Common.HelperCommon.FileHelper.GetRecommentFileName(imagePath);
                            bool hasSaved = false;

                            try
                            {
                                // ImageProcessor applies the photo's orientation metadata and
                                // saves at quality 100; if that fails, the raw decoded bytes are
                                // written instead.
                                using (var imageFactory = new ImageProcessor.ImageFactory(false))
                                {
                                    imageFactory.Load(data).AutoRotate().Quality(100).Save(imagePath);
                                    hasSaved = true;
                                }
                            }
                            catch (Exception e)
                            {
                                Logger.Error(e, "save rotate Image");
                            }

                            if (!hasSaved)
                            {
                                File.WriteAllBytes(imagePath, data);
                            }
                            data = null;

                            // Files are named from the current time, so images saved within the
                            // same second rely on the recommended-name helper to differ.
                            Images[actUploadImage.Index] = imagePath;
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "save uploadImage");
                        }
                    }


                    // The last chunk hands the whole list to the image window on the UI thread and
                    // then clears Images so the next upload starts a new batch.
                    if (actUploadImage.Total - 1 == actUploadImage.Index)
                    {
                        System.Windows.Application.Current?.Dispatcher.InvokeAsync(() =>
                        {
                            UploadImage(Images);
                            Images = null;
                        });
                    }

                    // Every accepted chunk is acknowledged with its Index in Message, including
                    // chunks whose images failed to save.
                    ActionResult actionResult = new ActionResult();
                    actionResult.Action = "uploadImages";
                    actionResult.Success = true;
                    actionResult.Message = actUploadImage.Index.ToString();
                    session.Send(actionResult.ToActionStr());
                }
                else if (action is ActionShowImage)
                {
                    var receiveData = action as ActionShowImage;
                    // Showing, returning and closing images act on the image window, so they are
                    // queued to the UI thread.
                    System.Windows.Application.Current?.Dispatcher.InvokeAsync(() =>
                    {
                        ShowImage(receiveData.ImageNum);
                    });
                }
                else if (action is ActionReturnImage)
                {
                    var receiveData = action as ActionReturnImage;
                    System.Windows.Application.Current?.Dispatcher.InvokeAsync(() =>
                    {
                        ReturnImage();
                    });
                }
                else if (action is ActionCloseImage)
                {
                    System.Windows.Application.Current?.Dispatcher.InvokeAsync(() =>
                    {
                        CloseImage();
                    });
                }
                else if (action is ActionToolSet)
                {
                    System.Windows.Application.Current?.Dispatcher.InvokeAsync(() =>
                    {
                        // Unknown tool names, or a missing or hidden image window, are ignored
                        // inside ToolSet.
                        ToolSet(action as ActionToolSet);
                    });
                }
                else if (action is ActionPenSet)
                {
                    System.Windows.Application.Current?.Dispatcher.InvokeAsync(() =>
                    {
                        PenSet(action as ActionPenSet);
                    });
                }
                else if (action is ActionPenBrush)
                {
                    System.Windows.Application.Current?.Dispatcher.InvokeAsync(() =>
                    {
                        PenBrush(session.SessionID, action as ActionPenBrush);
                    });
                }
                else if (action is ActionVideoSet)
                {
                    System.Windows.Application.Current?.Dispatcher.InvokeAsync(() =>
                    {
                        // Caught here because an exception thrown inside the dispatcher callback
                        // would not reach the outer handler.
                        try
                        {
                            VideoSet(session.SessionID, action as ActionVideoSet);
                        }
                        catch (Exception e)
                        {
                            Logger?.Error(e, "VideoSet");
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Parse errors and errors in the synchronous branches are logged; the session
                // stays open.
                Logger.Error(ex, nameof(Server_NewMessageReceived));
            }
        }

        /// <summary>
        /// Only logs the connection; a session counts as a client only after a valid connect
        /// action.
        /// </summary>
        private void Server_NewSessionConnected(WebSocketSession session)
        {
            System.Console.WriteLine($"client connect : {session.SessionID },{session.RemoteEndPoint.Address}: {session.RemoteEndPoint.Port}");
        }

        /// <summary>
        /// Stops the server started by Start; Start must have run first.
        /// </summary>
        public void Stop()
        {
            server.Stop();
        }
        //发送消息到手机端
        public void SendDataToMobile(ActionBase action)
        {
            // Runs on the background thread chosen in Start; a null action is ignored.
            if (action != null)
            {

                // The lock is held during sends, so Clients cannot change while the action is
                // being sent.
                lock (LockClientObj)
                {
                    try
                    {
                        foreach (var item in Clients)
                        {
                            // A single try covers the loop, so if one send throws, the remaining
                            // clients are skipped.
                            string str = action.ToActionStr();
                            Logger.Debug("sender:" + str + " ");
                            item.Session.Send(str);


                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, nameof(SendDataToMobile));
                    }
                }


            }
        }

        /// <summary>
        /// Builds the address that a phone needs to pair; must be called after Start so IP and port
        /// are set, and every call issues a new time code.
        /// </summary>
        public string GetConnectAddress()
        {
            // Produces "{phoneAddress}?ip={ip}:{port}&account={user id}&time={ticks}", where
            // phoneAddress comes from the app settings.
            string url = ConfigurationManager.AppSettings["phoneAddress"];
            string address = $"{url}?ip={Instance.IPAddress}:{Instance.Port}";
            // This value is stored so the connect handler can compare it with the one the phone
            // sends back.
            connectTime = Common.DateTimeExtension.ToTicks(DateTime.Now).ToString();
            address += $"&account={DataManager.Instance.LoginUser?.ID}&time={connectTime}";
            return address;
        }

        /// <summary>
        /// Runs on the UI thread once an upload batch is complete.
        /// </summary>
        private void UploadImage(List<string> images)
        {
            // A visible earlier image window is closed first; NeedNotifyPhone is true here, so its
            // Closed handler tells the phone and shows the toolbox before this method hides it
            // again.
            if (imageWnd != null && imageWnd.IsVisible)
            {
                imageWnd.Close();
            }

            // A new window is resolved from the container for each batch and owned by the main
            // window, which is activated again when it closes.
            imageWnd = Container.Resolve<ImagesWnd>();
            imageWnd.Closed += ImageWnd_Closed;
            imageWnd.Owner = System.Windows.Application.Current.MainWindow;
            imageWnd.Closing += (sender, args) =>
            {
                imageWnd.Owner?.Activate();
            };
            imageWnd.UpdateImages(images);
            imageWnd.Show();

            imageWnd.Activate();
            // Handlers are attached to the edit window so its visibility changes, and the view
            // model events wired on Loaded, reach the phone.
            imageWnd.ImageEditWnd.IsVisibleChanged += ImageEditWnd_IsVisibleChanged;
            imageWnd.ImageEditWnd.Loaded += ImageEditWnd_Loaded;


            // Publishing false at the end hides the toolbox; ImageWnd_Closed shows it again.
            if (images.Count <= 1) //只有一张图片直接显示到战场
            {
                ShowImage(0);
            }


            //隐藏工具箱
            Eventor.GetEvent<ShowTeacherBoarderEvent>().Publish(false);
        }

        /// <summary>
        /// Follows the phone's image selection; notifications are muted so the window's
        /// ImageChanged does not send the same index back.
        /// </summary>
        private void ShowImage(int imageNum)
        {
            NeedNotifyPhone = false;
            if (imageWnd != null && imageWnd.IsVisible)
            {
                imageWnd.ShowImage(imageNum);
            }

            NeedNotifyPhone = true;
        }

        /// <summary>
        /// Leaves the edit view at the phone's request; with one image or fewer there is nothing to
        /// go back to, so the whole window is closed and dropped.
        /// </summary>
        private void ReturnImage()
        {
            NeedNotifyPhone = false;
            if (imageWnd != null && imageWnd.IsVisible)
            {
                imageWnd.ReturnImage();
                // Because NeedNotifyPhone is false, closing here shows the toolbox without sending
                // ActionCloseImage to the phone.
                if (imageWnd.Images.Count <= 1)
                {
                    imageWnd.Close();
                    imageWnd = null;
                }
            }
            NeedNotifyPhone = true;
        }

        /// <summary>
        /// Used for the phone's close request and for closed sessions; exceptions from Close are
        /// ignored so NeedNotifyPhone is always restored.
        /// </summary>
        private void CloseImage()
        {
            NeedNotifyPhone = false;

            try
            {
                if (imageWnd != null && imageWnd.IsVisible)
                {
                    imageWnd.Close();

                }
            }
            catch (Exception)
            {

            }
            NeedNotifyPhone = true;
        }

        /// <summary>
        /// Applies a tool command from the phone to the image edit view model; nothing happens
        /// without a visible image window.
        /// </summary>
        private void ToolSet(ActionToolSet toolSet)
        {
            if (toolSet == null)
            {
                return;
            }

            if (imageWnd == null || !imageWnd.IsVisible)
            {
                return;
            }
            // Muted so the CommandChanged event raised by the command does not come back to the
            // phone as a new ActionToolSet.
            NeedNotifyPhone = false;
            string action = string.Empty;

            var vm = imageWnd.ImageEditWnd.DataContext as ImageEditWindowViewModel;
            if (vm != null)
            {
                // A status not in ActionMap leaves the action empty, so the command is ignored.
                if (ActionMap.ContainsKey(toolSet.Status))
                {
                    action = ActionMap[toolSet.Status];
                }

                if (!string.IsNullOrWhiteSpace(action))
                {
                    string data = toolSet.Data;
                    var remoteClient = Clients.FirstOrDefault();
                    // Move needs a connected client and data of the form "x,y"; for example,
                    // "12.5,-3" moves the canvas by 12.5 and -3, while any other shape is ignored.
                    if (action == "Move" && remoteClient != null)
                    {
                        double x = 0, y = 0;
                        var arrData = data.Split(new char[] { ',' });
                        if (arrData.Length == 2)
                        {
                            if (double.TryParse(arrData[0], out x) && double.TryParse(arrData[1], out y))
                            {
                                vm.ToolSet.MoveCanvas(x, y);
                            }
                        }
                    }
                    else
                    {
                        // All other commands pass the phone's raw data string to the view model.
                        vm.ToolSet.ExecuteRemoteCommand(action, toolSet.Data);
                    }
                }
            }


            NeedNotifyPhone = true;
        }

        /// <summary>
        /// Converts the phone's pen and eraser sizes to the desktop ranges of 0–30 and 0–300 before
        /// applying them.
        /// </summary>
        private void PenSet(ActionPenSet penSet)
        {
            if (penSet == null)
            {
                return;
            }

            // Requires a visible image window.
            if (imageWnd == null || !imageWnd.IsVisible)
            {
                return;
            }
            NeedNotifyPhone = false;

            string action = string.Empty;
            var vm = imageWnd.ImageEditWnd.DataContext as ImageEditWindowViewModel;

            // For example, PenWidth 5 with MaxPenWidth 10 gives 15, and EraserWidth 50 with
            // MaxEraserWidth 100 gives 150; integer casts drop fractions.
            int penWidth = (int)(penSet.PenWidth * 30.0f / penSet.MaxPenWidth);
            int penSize2 = (int)(penSet.EraserWidth * 300.0f / penSet.MaxEraserWidth);
            vm.ToolSet.SetPen(penWidth, penSet.PenColor, penSize2);
            NeedNotifyPhone = true;
        }

        /// <summary>
        /// Replays one stroke point from the phone; it needs only an image window, which may be
        /// hidden, and a connected client.
        /// </summary>
        private void PenBrush(string sessionID, ActionPenBrush penBrush)
        {
            if (penBrush == null)
            {
                return;
            }

            if (imageWnd == null)
            {
                return;
            }
            NeedNotifyPhone = false;
            var remoteClient = Clients.FirstOrDefault();
            if (remoteClient != null)
            {
                var vm = imageWnd.ImageEditWnd.DataContext as ImageEditWindowViewModel;
                double scale1 = LocalScreen.Width / LocalScreen.Height;
                double scale2 = remoteClient.ScreenWidth / remoteClient.ScreenHeight;
                double x = LocalScreen.Width * penBrush.X / remoteClient.ScreenWidth;
                double y = LocalScreen.Height * penBrush.Y / remoteClient.ScreenHeight;
                // AddStroke gets the phone's status and coordinates as received.
                vm.ToolSet.AddStroke(penBrush.Status, penBrush.X, penBrush.Y);
            }

            NeedNotifyPhone = true;
        }

        //手机视频推流播放
        private void VideoSet(string sessionID, ActionVideoSet videoSet)
        {
            // Handles the phone's video stream commands: open, play, pause, close and orientation;
            // other statuses do nothing.
            if (videoSet == null)
            {
                return;
            }
            NeedNotifyPhone = false;

            if (videoSet.Status == "open")
            {

                // 8554 is the default RTSP port and 8000 the default RTP port; RTCP uses the RTP
                // port plus one.
                int port1 = 8554;
                int port2 = 8000;

                int port1New =Common.NetHelper.GetValidatePort(port1,true);
                int port2New = Common.NetHelper.GetValidatePort(port2,false,true);
                // The RTP port must be even so RTCP gets the odd port after it; for example, if
                // 8001 comes back, the loop moves to 8002 and checks it again.
                while (port2New % 2 != 0)
                {
                    port2New++;
                    port2New = Common.NetHelper.GetValidatePort(port2New,false,true);
                }

                string fileName2 = Path.GetFileNameWithoutExtension(liveServerAddress);
                string folder = Path.GetDirectoryName(liveServerAddress);
                string configFile2 = Path.Combine(folder, fileName2 + ".yml");
                // The shipped .yml is used as is when both default ports are free; otherwise a
                // copy named "_config.yml" is written with the new ports and the original is left
                // unchanged.
                if (port1New != port1 || port2New != port2)
                {
                    //修改配置文件地址
                    string[] arrData = File.ReadAllLines(configFile2);
                    // Lines are matched by their key at the start of the line.
                    for (int i = 0; i < arrData.Length; i++)
                    {
                        var item = arrData[i];

                        if (item.IndexOf("rtspAddress:") == 0)
                        {
                            arrData[i] = $"rtspAddress: :{port1New}";
                            continue;
                        }
                        else if (item.IndexOf("rtpAddress:") == 0)
                        {
                            arrData[i] = $"rtpAddress: :{port2New}";
                            continue;
                        }
                        else if (item.IndexOf("rtcpAddress:") == 0)
                        {
                            arrData[i] = $"rtcpAddress: :{port2New + 1}";
                            // Scanning stops at the rtcpAddress line, so its key must come after
                            // the other two in the file.
                            break;
                        }
                    }
                    configFile2 = Path.Combine(folder, fileName2 + "_config.yml");
                    File.WriteAllLines(configFile2, arrData);
                }
                // Starts the live server with whichever config file was chosen above.
                DataManager.Instance.RunExe(liveServerAddress, configFile2, false, true);
                // The stream path is StreamPhone on this machine's IP and the RTSP port actually
                // used.
                PlayAddress = $"rtsp://{IPAddress}:{port1New}/StreamPhone";
                Logger?.Info($"playAddress {PlayAddress}, udpport:{port2New}");

                ActionVideoSet action = new ActionVideoSet();
                action.Status = "open";
                action.Data = PlayAddress;
                // The play address goes to the phone through ActionEvent and SendDataToMobile.
                Eventor.GetEvent<ActionEvent>().Publish(action);

                RemoteClient client;
                lock (LockClientObj)
                {
                    client = Clients.FirstOrDefault(p => p.SessionID == sessionID);
                }
                if (client != null)
                {
                    // Only one player window exists at a time; a second open message reuses it.
                    if (playerWnd == null)
                    {
                        playerWnd = new PlayerWindow();
                        playerWnd.Closed += PlayerWnd_Closed;
                        // Width takes the phone's height and height takes the phone's width;
                        // PhoneSize records these swapped values.
                        playerWnd.Width = client.ScreenHeight;
                        playerWnd.Height = client.ScreenWidth;
                        var scale = WELDEDEX.TeacherSpace.CommonUI.Common.ScreenHelper.GetScalingForPoint(new System.Drawing.Point(0, 0));
                        playerWnd.Left = LocalScreen.Width - (playerWnd.Width + 60); //60是为了与手机菜单重叠
                        playerWnd.Top = (LocalScreen.Height - playerWnd.Height) / 2.0;
                        playerWnd.LocalScreen = new System.Windows.Size(LocalScreen.Width, LocalScreen.Height);
                        playerWnd.PhoneSize = new System.Windows.Size(playerWnd.Width, playerWnd.Height);
                        Logger.Debug($"scale:{scale},left:{playerWnd.Left},top:{playerWnd.Top},{playerWnd.Width},{playerWnd.Height}");
                        // The position set above is logged, then the window is maximized; the
                        // scaling value is only logged.
                        playerWnd.WindowState = WindowState.Maximized;
                        playerWnd.Show();
                        playerWnd.Activate();
                    }

                }

            }
            else if (videoSet.Status == "play")
            {
                // The last orientation is applied before playback, so a rotation received earlier
                // is kept.
                if (playerWnd != null)
                {
                    playerWnd.Orient = LastOrient;
                }
                playerWnd?.PlayAsync(PlayAddress);
            }
            else if (videoSet.Status == "pause")
            {
                playerWnd?.Pause();
            }
            else if (videoSet.Status == "close")
            {
                CloseVideo();
            }
            else if (videoSet.Status == "orientation")
            {
                // Rotations within 500 ms of the last accepted one are dropped; for example, a
                // second message 300 ms later is ignored.
                if ((DateTime.Now - LastRotateTime).TotalMilliseconds > 500)
                {
                    LastRotateTime = DateTime.Now;

                    int orientation = 1;
                    // Data that does not parse still updates LastRotateTime but changes nothing
                    // else.
                    if (int.TryParse(videoSet.Data, out orientation))
                    {
                        LastOrient = orientation;
                        playerWnd?.RotatePlayer(orientation);
                    }
                }
            }

            NeedNotifyPhone = true;
        }


        /// <summary>
        /// Subscribes through the current imageWnd rather than the sender, so imageWnd must still
        /// be set when Loaded fires.
        /// </summary>
        private void ImageEditWnd_Loaded(object sender, RoutedEventArgs e)
        {
            //注册事件
            var vm = imageWnd.ImageEditWnd.DataContext as ImageEditWindowViewModel;
            if (vm != null)
            {
                // Removing before adding keeps a handler from being registered twice if Loaded is
                // raised again.
                vm.ImageChanged -= ImageEditWndVM_ImageChanged;
                vm.ImageChanged += ImageEditWndVM_ImageChanged;
                vm.ToolSet.CommandChanged -= ToolSet_CommandChanged;
                vm.ToolSet.CommandChanged += ToolSet_CommandChanged;
                vm.ToolSet.PenSet.PenSetChanged -= PenSet_PenSetChanged;
                vm.ToolSet.PenSet.PenSetChanged += PenSet_PenSetChanged;
                vm.ToolSet.StrokeChanged -= ToolSet_StrokeChanged;
                vm.ToolSet.StrokeChanged += ToolSet_StrokeChanged;
            }
        }

        /// <summary>
        /// ActionCloseImage goes to the phone only when the desktop closed the window; the toolbox
        /// is shown in either case.
        /// </summary>
        private void ImageWnd_Closed(object sender, EventArgs e)
        {
            if (NeedNotifyPhone)
            {
                Eventor.GetEvent<ActionEvent>().Publish(new ActionCloseImage());
            }
            //显示工具箱
            Eventor.GetEvent<ShowTeacherBoarderEvent>().Publish(true);
        }

        /// <summary>
        /// Sends the image index selected on the desktop to the phone.
        /// </summary>
        private void ImageEditWndVM_ImageChanged(int obj)
        {
            if (NeedNotifyPhone)
            {
                Eventor.GetEvent<ActionEvent>().Publish(new ActionShowImage() { ImageNum = obj });
            }
        }

        /// <summary>
        /// When the edit window is hidden from the desktop side, the phone is told to return; a
        /// window with one image or fewer is then closed completely.
        /// </summary>
        private void ImageEditWnd_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (NeedNotifyPhone)
            {
                if ((bool?)e.NewValue != true) //关闭的时候
                {
                    Eventor.GetEvent<ActionEvent>().Publish(new ActionReturnImage());
                    // NeedNotifyPhone is still true here, so this close also sends
                    // ActionCloseImage through ImageWnd_Closed.
                    if (imageWnd != null && imageWnd.IsVisible && imageWnd.Images.Count <= 1)
                    {
                        imageWnd.Close();
                        imageWnd = null;
                    }
                }
            }
        }

        /// <summary>
        /// Turns a desktop tool command back into the phone's status name, for example "Pen" into
        /// "pen"; commands not in ActionMap are not sent.
        /// </summary>
        private void ToolSet_CommandChanged(global::TeacherBoard.ViewModels.CommandChangedArgs args)
        {
            System.Console.WriteLine("receive:" + args.Command + ", " + args.Data);
            if (NeedNotifyPhone)
            {
                if (ActionMap.ContainsValue(args.Command))
                {
                    string action = ActionMap.FirstOrDefault(p => p.Value == args.Command).Key;
                    Eventor.GetEvent<ActionEvent>().Publish(new ActionToolSet() { Status = action, Data = args.Data });
                }
            }
        }

        /// <summary>
        /// Sends pen settings with fixed maxima of 30 and 300, the same ranges PenSet scales
        /// incoming values to.
        /// </summary>
        private void PenSet_PenSetChanged(PenSetViewModel obj)
        {
            if (NeedNotifyPhone)
            {
                Eventor.GetEvent<ActionEvent>().Publish(new ActionPenSet() { PenWidth = obj.PenWidth, EraserWidth = obj.EraserWidth, PenColor = obj.PenColor ,MaxEraserWidth= 300 , MaxPenWidth=30});
            }
        }

        /// <summary>
        /// Sends each desktop stroke point to the phone with its status and coordinates.
        /// </summary>
        private void ToolSet_StrokeChanged(global::TeacherBoard.ViewModels.PenPointChangedArgs obj)
        {
            if (NeedNotifyPhone)
            {
                Eventor.GetEvent<ActionEvent>().Publish(new ActionPenBrush() { Status = obj.Status, X = obj.X, Y = obj.Y });
            }
        }

        /// <summary>
        /// Only a close started from the desktop tells the phone and ends the live server here;
        /// closes started by CloseVideo clear NeedNotifyPhone and do this cleanup themselves.
        /// </summary>
        private void PlayerWnd_Closed(object sender, EventArgs e)
        {
            if (NeedNotifyPhone)
            {
                Eventor.GetEvent<ActionEvent>().Publish(new ActionVideoSet() { Status = "close" });
                playerWnd = null;

                string fileName2 = Path.GetFileNameWithoutExtension(liveServerAddress);
                // The live server process is looked up by the executable's name without extension.
                DataManager.Instance.ClearProcessForce(fileName2);
            }
        }
        /// <summary>
        /// 关闭直播视频，并且结束视频服务端
        /// </summary>
        private void CloseVideo()
        {
            // Muted so the player's Closed handler does not send a close back to the phone.
            NeedNotifyPhone = false;
            try
            {
                if (playerWnd != null)
                {
                    playerWnd.Close();
                    playerWnd = null;
                }
                // The live server process is ended even when no player window exists.
                string fileName2 = Path.GetFileNameWithoutExtension(liveServerAddress);
                DataManager.Instance.ClearProcessForce(fileName2);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "closevideo");
                playerWnd = null;
            }
            NeedNotifyPhone = true;
        }
    }


}
