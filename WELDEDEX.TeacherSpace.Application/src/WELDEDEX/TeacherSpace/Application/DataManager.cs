/*
 * Holds the teacher client's shared session state, reaching it through the single Instance that
 * the static constructor creates. Init starts a background thread that prunes finished downloads
 * from DownloadCourses and loads the saved course info, open records and install info from the
 * local data folder. UnInit sets IsExit, settles in-progress file states, saves everything, trims
 * old cached folders and then closes helper processes and the teacher board. Per-course courseware
 * records are cached in CourseWareRecords and read from and written to JSON files under the
 * lockDownloadCourse lock. Settings options are loaded once and kept.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using WELDEDEX.TeacherSpace.Application.Event;
using WELDEDEX.TeacherSpace.Application.Model;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using WELDEDEX.TeacherSpace.Common.Utility;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Interface;

namespace WELDEDEX.TeacherSpace.Application
{
    /// <summary>
    /// Central store for login, download, courseware and settings state, plus helpers for launching
    /// and closing external processes; callers are expected to go through Instance.
    /// </summary>
    public class DataManager
    {
        static string _className = MethodBase.GetCurrentMethod().DeclaringType.Name;

        /// <summary>
        /// Copied into the p_n field of every message built by GetMessageInfo, as SoftVersion is
        /// into v_c.
        /// </summary>
        public static string SoftName { get; set; } = "weldedex_course_teacher";
        public static string SoftVersion { get; set; } = AppVersion.VERSION_CODE;

        /// <summary>
        /// Runs once before first use of the type, so Instance is set before any static member is
        /// read.
        /// </summary>
        static DataManager()
        {
            Instance = new DataManager();
        }
        public DataManager()
        {
            // The MAC address is read once at construction and kept as this machine's code.
            MachineCode = NetHelper.GetMacAddress();
            _log = new CommonLog();
            _auditingStoreService = new AuditingStoreService(_log);
        }

        /// <summary>
        /// Set only by the static constructor; other instances made with the public constructor are
        /// separate and share none of this instance's collections.
        /// </summary>
        public static DataManager Instance { get; private set; }

        /// <summary>
        /// Replaced wholesale by LoadData and written to OpenRecords.dat by SaveData.
        /// </summary>
        public List<CourseOpenRecord> OpenRecords { get; private set; } = new List<CourseOpenRecord>();

        /// <summary>
        /// 下载的教材 book id
        /// </summary>
        public ConcurrentDictionary<string, DownloadInfo> DownloadCourses { get; private set; } = new ConcurrentDictionary<string, DownloadInfo>();

        /// <summary>
        /// 等待下载的课程 course id
        /// </summary>
        public ConcurrentQueue<string> WaitDownloadCourses { get; private set; } = new ConcurrentQueue<string>();

        /// <summary>
        /// Replaced by the dictionary read from OpenCourseInfoes.dat in LoadData and saved back by
        /// SaveData.
        /// </summary>
        public ConcurrentDictionary<string, OpenCourseInfo> OpenCourseInfoes { get; private set; } = new ConcurrentDictionary<string, OpenCourseInfo>();
        /// <summary>
        /// 已监控课程课件 课程Id
        /// </summary>
        public ConcurrentDictionary<string, List<WatcherItem>> WatcheredCourses = new ConcurrentDictionary<string, List<WatcherItem>>();

        /// <summary>
        /// 由课本id获取的下载课本下载class key:BookId value :object
        /// </summary>
        public ConcurrentDictionary<string, object> WatcheredDownloadResource = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// 已打开的课程课件 课程Id
        /// </summary>
        public ConcurrentDictionary<string, CourseWareRecord> CourseWareRecords = new ConcurrentDictionary<string, CourseWareRecord>();

        /// <summary>
        /// 已上下课 课程Id
        /// </summary>
        public ConcurrentDictionary<string, CourseWareRecord> HasSyncCourses = new ConcurrentDictionary<string, CourseWareRecord>();

        /// <summary>
        /// The user currently signed in to the client.
        /// </summary>
        public User LoginUser { get; set; }


        ILog _log;
        AuditingStoreService _auditingStoreService;
        public string MachineCode { get; set; }
        public string TypeAccount { get; set; }
        public UpdatePasswordInfo UpdateUserInfo { get; set; }
        /// <summary>
        /// Read by the RefreshDownload loop; once UnInit sets it, that loop ends after its current
        /// pass and short wait.
        /// </summary>
        public bool IsExit { get; set; }

        public bool IsGoClass { get; set; }

        public OpenCourseData GoClassItem { get; set; }

        public InstallInfo InstallInfo { get; set; }

        /// <summary>
        /// Starts the download-pruning thread before loading saved data, so pruning runs even if
        /// loading fails. The thread is a background thread, so it does not keep the process alive
        /// at exit.
        /// </summary>
        public void Init()
        {
            (new Thread(RefreshDownload) { IsBackground = true }).Start();
            try
            {
                LoadData();
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Init");
            }
        }


        /// <summary>
        /// Shutdown sequence. Each step has its own try block, so a failure in one step (settling
        /// states, saving, cleaning folders, closing processes) does not stop the later steps from
        /// running.
        /// </summary>
        public void UnInit()
        {
            IsExit = true;

            // In-progress states are moved to their settled forms (Openning to Opened, Changing to
            // Changed) before SaveData runs, so the saved records never hold a transient state.
            try
            {
                foreach (var item in this.CourseWareRecords)
                {
                    foreach (var file in item.Value.Items)
                    {
                        if (file.State == EFileState.Openning)
                        {
                            file.State = EFileState.Opened;
                        }
                        if (file.State == EFileState.Changing)
                        {
                            file.State = EFileState.Changed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, "重置文件状态");
            }

            // Must follow the state reset above, because SaveData writes each CourseWareRecord as
            // it is at this moment.
            try
            {
                SaveData();
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "UnInit清理各种资源信息", "", "");
                _log.Error(ex, "UnInit");
            }
            try
            {
                ClearResource();
            }
            catch (Exception ex)
            {
                _log.Error(ex, "ClearResource");
            }

            try
            {
                ClearProcess();
            }
            catch (Exception ex)
            {
                _log.Error(ex, "ClearProcess");
            }

            // Closing the teacher board comes last and has no try block of its own; QuitTeachBoard
            // catches and logs its own errors.
            DataManager.Instance.QuitTeachBoard();
        }

        /// <summary>
        /// Appends to the in-memory list only; the list reaches disk when SaveData runs.
        /// </summary>
        public void AddOpenRecord(CourseOpenRecord record)
        {
            this.OpenRecords.Add(record);
        }

        /// <summary>
        /// Loop body of the thread started by Init. Each pass removes downloads that have ended,
        /// then waits about 100 ms before the next pass.
        /// </summary>
        public void RefreshDownload()
        {
            while (!IsExit)
            {
                try
                {
                    // Keys are gathered first and removed after the scan, so the dictionary is not
                    // changed while it is being enumerated.
                    var removekeys = new List<string>();
                    foreach (var item in DownloadCourses)
                    {
                        var isremove = false;
                        // A progress of -1 or of 100 and above counts as ended. Any value from 0
                        // to 99 keeps the entry.
                        if (item.Value.GetProgress() == -1 || item.Value.GetProgress() >= 100)
                        {
                            isremove = true;
                        }
                        if (isremove)
                        {
                            // An ended entry is removed at once if HasWebRequest is set; otherwise
                            // it is kept until 3 seconds after its last SetProgress. For example,
                            // SetProgress(100) at 10:00:00 means removal on the first pass after
                            // 10:00:03.
                            if (item.Value.HasWebRequest || (DateTime.Now - item.Value.FinishTime) > TimeSpan.FromSeconds(3))
                            {
                                removekeys.Add(item.Key);
                            }
                        }
                    }

                    foreach (var rkey in removekeys)
                    {
                        DownloadInfo dlinfo;
                        DownloadCourses.TryRemove(rkey, out dlinfo);
                        this._log.Info($"RefreshDownload id:{rkey}, progress: {dlinfo?.Progress}");
                    }
                }
                catch (Exception ex)
                {
                    _auditingStoreService.SaveErrorAsync(ex, "刷新下载", "", "");
                    _log.Error(ex, "RefreshDownload");
                }

                // The wait is split into ten 10 ms sleeps, so an exit request is noticed within
                // about 10 ms.
                var timeout = 10;
                while (!IsExit && timeout-- > 0) Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Guards StartIndexFile so its body runs at most once per instance.
        /// </summary>
        bool isInitialPPT;
        /// <summary>
        /// Caches the result of CanEditPPT; null means the probe has not run yet.
        /// </summary>
        bool? canEditPPT;
        /// <summary>
        /// 检测是否能够编辑ppt
        /// </summary>
        /// <returns></returns>
        public bool CanEditPPT()
        {
            // The probe runs only on the first call; later calls return the cached value without
            // launching anything.
            if (!canEditPPT.HasValue)
            {
                try
                {
                    var folder = AppDomain.CurrentDomain.BaseDirectory;
                    var filename = "index.pptx";
                    var pptPath = Path.Combine(folder, filename);

                    var activeWnds = new Dictionary<IntPtr, string>();
                    // Takes a snapshot of windows whose title already contains index.pptx, so that
                    // only windows opened by this launch are closed afterwards.
                    var activeWnds1 = GetWindow(filename);
                    // Opens the bundled index.pptx through the shell, so whatever program is
                    // registered for .pptx handles it.
                    var process = Process.Start(pptPath);
                    // Polls every 100 ms. The check t-- <= 0 fails for t = 30 down to 1 and breaks
                    // at 0, giving at most 31 polls, about 3.1 seconds.
                    int t = 30;
                    while (true)
                    {
                        Thread.Sleep(100);
                        var activeWnds2 = GetWindow(filename);
                        foreach (var wnd in activeWnds2)
                        {
                            if (!activeWnds1.Keys.Contains(wnd.Key))
                            {
                                activeWnds.Add(wnd.Key, wnd.Value);
                            }
                        }
                        // Stops polling as soon as at least one new matching window has appeared.
                        if (activeWnds.Count > 0)
                            break;

                        if (t-- <= 0)
                            break;
                    }

                    // When no new window appeared, the loop above ends and the short wait below
                    // still runs before the launched process is closed.
                    Thread.Sleep(100);
                    // Sends WM_CLOSE to each new window and then kills the launched process;
                    // errors in this cleanup are ignored and do not change the result.
                    if (!process.HasExited)
                    {
                        try
                        {
                            foreach (var wnd in activeWnds)
                            {
                                Win32Helper.SendMessage(wnd.Key, Win32Helper.WM_CLOSE, 0, 0);
                                Thread.Sleep(100);
                            }
                            process.Kill();
                        }
                        catch (Exception)
                        {

                        }
                    }

                    // Reached whenever the launch and cleanup did not throw, whether or not a
                    // window was seen.
                    canEditPPT = true;
                }
                catch (Exception ex)
                {
                    _log.Error(ex, "OpenPPT");
                    canEditPPT = false;
                }
            }
            return canEditPPT.Value;
        }

        /// <summary>
        /// 检测注册表是否安装了Office或wps
        /// </summary>
        /// <returns></returns>
        public bool IsRegeditHaveOfficeOrWps()
        {
            // Office is detected from the Winword App Paths key and WPS from the existence of a
            // Kingsoft Office key; either one is enough for true.
            bool retFlagOffice = false;
            bool retFlagWps = false;
            bool retFlag = false;
            try
            {
                //检测是否安装了Office
                var regKeyWithOffice = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Winword.exe");
                var regKeyWithWPS = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Kingsoft\Office\");
                if (regKeyWithOffice != null)
                {
                    //检测office注册表是否存在
                    string officeVersionStr = regKeyWithOffice.GetValue("Path").ToString();
                    // The first Substring removes the last path segment after the final backslash.
                    // For a Path value of C:\X\Office16\ this leaves C:\X\Office16.
                    officeVersionStr = officeVersionStr.Substring(0, officeVersionStr.LastIndexOf('\\'));
                    // Takes the last folder name and upper-cases it. Continuing the example, this
                    // gives OFFICE16, which the regex below reads as the number 16.
                    officeVersionStr = officeVersionStr.Substring(officeVersionStr.LastIndexOf('\\') + 1).ToUpper();
                    var regexWrod = new Regex(@"^OFFICE(?'number'\d+)");
                    // When the folder name does not start with OFFICE followed by digits, the
                    // group is empty and int.Parse throws. The catch then returns false for the
                    // whole method, even if the WPS key exists.
                    if (int.Parse(regexWrod.Match(officeVersionStr).Groups["number"].Value) > 0)
                    {
                        retFlagOffice = true;
                    }
                    else
                    {
                        retFlagOffice = false;
                    }
                }
                else
                {
                    retFlagOffice = false;
                }
                // Only the existence of the WPS key is checked; none of its values are read.
                if (regKeyWithWPS != null)
                {
                    //检测wps注册表是否存在
                    retFlagWps = true;
                }
                else
                {
                    retFlagWps = false;
                }
                if (!retFlagOffice && !retFlagWps)
                {
                    retFlag = false;
                }
                else
                {
                    retFlag = true;
                }
            }
            catch (Exception ex)
            {
                // Any registry or parsing error is treated as neither product being installed.
                retFlag = false;
                _log.Error(ex, "查找office或wps注册表是否存在时失败");
            }
            return retFlag;
        }

        /// <summary>
        /// Returns handle-to-title pairs for windows whose title contains the given text, matched
        /// case-sensitively. Windows with a null title are skipped.
        /// </summary>
        public Dictionary<IntPtr, string> GetWindow(string title)
        {
            var wnds = new Dictionary<IntPtr, string>();
            var titles = Win32Helper.FindAllWindow();
            foreach (var wnd in titles)
            {
                // The comparison with true treats a null title as no match rather than throwing.
                if (wnd.Value?.Contains(title) == true)
                {
                    wnds.Add(wnd.Key, wnd.Value);
                }
            }
            return wnds;
        }


        private void OpenedProcess_Exited(object sender, EventArgs e)
        {
        }

        private void OpenedProcess_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {

        }

        /// <summary>
        /// Each of the three files is read in its own try block, so one bad file leaves only its
        /// own property at its previous value while the other two still load.
        /// </summary>
        public void LoadData()
        {
            try
            {
                // The same three file names are written by SaveData.
                var fileName = Path.Combine(TeacherSpaceCoreConst.GetLocalDataFolder(), "OpenCourseInfoes.dat");
                OpenCourseInfoes = FileHelper.ReadObject<ConcurrentDictionary<string, OpenCourseInfo>>(fileName);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "load open courseInfo");
            }
            try
            {
                var fileName = Path.Combine(TeacherSpaceCoreConst.GetLocalDataFolder(), "OpenRecords.dat");
                OpenRecords = FileHelper.ReadObject<List<CourseOpenRecord>>(fileName);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "load OpenRecords");
            }

            try
            {
                var fileName = Path.Combine(TeacherSpaceCoreConst.GetLocalDataFolder(), "InstallInfo.dat");
                InstallInfo = FileHelper.ReadObject<InstallInfo>(fileName);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "load InstallInfo");
            }
        }
        /// <summary>
        /// Writes every cached CourseWareRecord, then the three data files, each in its own try
        /// block. Any error from the courseware records is dropped without being logged.
        /// </summary>
        public void SaveData()
        {
            try
            {
                // SaveCourseWareRecord skips records whose Items list is empty, so those records
                // are not written.
                foreach (var item in this.CourseWareRecords)
                {
                    SaveCourseWareRecord(item.Value);
                }
            }
            catch (Exception ex)
            {
            }

            try
            {
                var fileName = Path.Combine(TeacherSpaceCoreConst.GetLocalDataFolder(), "OpenCourseInfoes.dat");
                FileHelper.WriteObject(fileName, OpenCourseInfoes);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "write OpenCourseInfoes");
            }

            try
            {
                var fileName = Path.Combine(TeacherSpaceCoreConst.GetLocalDataFolder(), "OpenRecords.dat");
                FileHelper.WriteObject(fileName, OpenRecords);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "write OpenRecords");
            }
            try
            {
                var fileName = Path.Combine(TeacherSpaceCoreConst.GetLocalDataFolder(), "InstallInfo.dat");
                FileHelper.WriteObject(fileName, InstallInfo);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "write OpenCourseInfoes");
            }
        }
        /// <summary>
        /// Searches the download entries by book id rather than by key. When nothing matches,
        /// FirstOrDefault returns a default pair whose Value is null, so the method returns null.
        /// </summary>
        public DownloadInfo GetBoolDownloadInfo(string bookId)
        {
            return DownloadCourses.FirstOrDefault(p => p.Value != null && p.Value.BookId == bookId).Value;
        }


        /// <summary>
        /// The first four names go through the selective ClearProcess, which spares processes that
        /// have a window title. The last two are force-closed whatever their state.
        /// </summary>
        private void ClearProcess()
        {
            ClearProcess("WPS"); //wps
            ClearProcess("EXCEL"); //excel
            ClearProcess("POWERPNT"); //ppt
            ClearProcess("zt.exe"); //方正
            ClearProcessForce("weldedex"); //kill主进程
            ClearProcessForce("zjyzliveserver"); //kill ihelper srv进程
        }

        /// <summary>
        /// Asks every process with this exact name (no extension) to close its main window, then
        /// kills it. A failure on one process is logged and the loop moves on to the next.
        /// </summary>
        public void ClearProcessForce(string processName)
        {
            try
            {
                Process pro = new Process();
                Process[] pProcess = Process.GetProcessesByName(processName);
                List<int> tagIDs = new List<int>();
                for (int i = 0; i < pProcess.Length; i++)
                {
                    try
                    {
                        Process tagPro = pProcess[i];

                        // CloseMainWindow only posts the close request; Kill follows at once
                        // without waiting for the process to exit.
                        tagPro.CloseMainWindow();
                        tagPro.Kill();
                    }
                    catch (Exception ex)
                    {
                        this._auditingStoreService.SaveErrorAsync(ex, "清理进程", "kill " + processName, "");
                        this._log.Error(ex, $"kill {processName}");
                    }
                }
            }
            catch (Exception ex)
            {
                this._auditingStoreService.SaveErrorAsync(ex, "清理进程", "ClearProcess " + processName, "");
                this._log.Error(ex, $"ClearProcess {processName}");
            }
        }

        /// <summary>
        /// Closes processes with the given name only when they are windowless and tied to no
        /// windowed process of the same name. The parent/child map from GetRelative is built once
        /// per call.
        /// </summary>
        public void ClearProcess(string processName, bool hasTitle = false)
        {
            try
            {
                Process pro = new Process();
                Process[] pProcess = Process.GetProcessesByName(processName);
                List<int> tagIDs = new List<int>();

                //获取关系进程
                var relatives = GetRelative();

                for (int i = 0; i < pProcess.Length; i++)
                {
                    Process tagPro = pProcess[i];
                    // Skips a process already spared as a relative of an earlier windowed process.
                    if (tagIDs.Any(p => p == tagPro.Id))
                    {
                        continue;
                    }

                    // Collects the whole ancestor chain and all descendants of this process into a
                    // single list.
                    List<int> allRelative = new List<int>();
                    GetAllParent(relatives, tagPro.Id, allRelative);
                    GetAllChild(relatives, tagPro.Id, allRelative);

                    var handerle = tagPro.MainWindowHandle;
                    var title = tagPro.MainWindowTitle;
                    // The process is spared if it has a main window title itself, or if any
                    // relative that is among the same-name processes has one.
                    var shouldSpart = false;
                    if (!string.IsNullOrEmpty(title))
                    {
                        shouldSpart = true;
                    }
                    else
                    {
                        foreach (var item in allRelative)
                        {
                            var parent = pProcess.FirstOrDefault(p => item == p.Id);
                            if (parent != null && !string.IsNullOrEmpty(parent.MainWindowTitle))
                            {
                                shouldSpart = true;
                                break;
                            }
                        }
                    }

                    // A spared process and all of its relatives are recorded, so later same-name
                    // relatives are skipped without being checked again.
                    if (shouldSpart)
                    {
                        tagIDs.Add(tagPro.Id);
                        foreach (var item in allRelative)
                        {
                            if (!tagIDs.Contains(item))
                            {
                                tagIDs.Add(item);
                            }
                        }
                        continue;
                    }

                    // Only processes that are neither spared nor already exited reach the
                    // close-and-kill step.
                    try
                    {
                        if (!tagPro.HasExited)
                        {
                            tagPro.CloseMainWindow();
                            tagPro.Kill();
                        }
                    }
                    catch (Exception ex)
                    {
                        this._auditingStoreService.SaveErrorAsync(ex, "kill 进程", "kill " + processName, "");
                        this._log.Error(ex, $"kill {processName}");
                    }

                }
            }
            catch (Exception ex)
            {
                this._auditingStoreService.SaveErrorAsync(ex, "ClearProcess 进程", "kill " + processName, "");
                this._log.Error(ex, $"ClearProcess {processName}");
            }
        }

        /// <summary>
        /// 获取所有进程的父进程关系
        /// </summary>
        /// <returns></returns>
        public List<Tuple<int, int>> GetRelative()
        {
            // Queries WMI Win32_Process for (process id, parent id) pairs. Pairs where either id
            // is 0 are left out.
            List<Tuple<int, int>> relatives = new List<Tuple<int, int>>();
            var searcher = new ManagementObjectSearcher("SELECT ProcessId, ParentProcessId FROM Win32_Process");
            foreach (ManagementBaseObject obj in searcher.Get())
            {
                var processId = Convert.ToInt32(obj["ProcessId"]);
                var parentProcessId = Convert.ToInt32(obj["ParentProcessId"]);
                if (processId != 0 && parentProcessId != 0)
                {
                    relatives.Add(new Tuple<int, int>(processId, parentProcessId));
                }
            }
            return relatives;
        }

        /// <summary>
        /// Follows parent links upward from id, appending each parent id, until an id with no
        /// recorded parent is reached. For example, with pairs (5,3) and (3,1), starting at 5
        /// appends 3 and then 1.
        /// </summary>
        public void GetAllParent(List<Tuple<int, int>> allRelative, int id, List<int> allPrent)
        {
            var parent = allRelative.FirstOrDefault(p => p != null && p.Item1 == id);
            if (parent != null)
            {
                allPrent.Add(parent.Item2);
                GetAllParent(allRelative, parent.Item2, allPrent);
            }
        }
        /// <summary>
        /// Depth-first walk downward: each direct child of id is appended, followed by all of that
        /// child's own descendants.
        /// </summary>
        public void GetAllChild(List<Tuple<int, int>> allRelative, int id, List<int> allChild)
        {
            var children = allRelative.Where(p => p != null && p.Item2 == id).ToList();
            if (children != null)
            {
                foreach (var child in children)
                {
                    allChild.Add(child.Item1);
                    GetAllChild(allRelative, child.Item1, allChild);
                }
            }
        }

        /// <summary>
        /// Runs its body at most once per instance because of isInitialPPT. The work is done on a
        /// thread-pool task, so the caller returns at once.
        /// </summary>
        public void StartIndexFile()
        {
            // The flag is set before the task starts, so a second call made while the first task
            // is still running also returns early.
            if (isInitialPPT)
                return;
            isInitialPPT = true;
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            Task.Run(() =>
            {
                try
                {
                    var pptPath = Path.Combine(folder, "index.pptx");
                }
                catch (Exception ex)
                {
                    _auditingStoreService.SaveErrorAsync(ex, "OpenPPT", "", "");
                    _log.Error(ex, "OpenPPT");
                }


                try
                {
                    var docPath = Path.Combine(folder, "index.doc");
                }
                catch (Exception ex)
                {
                    _auditingStoreService.SaveErrorAsync(ex, "index.doc", "", "");
                    _log.Error(ex, "OpenDoc");
                }

                try
                {
                    var xlsPath = Path.Combine(folder, "index.xlsx");
                }
                catch (Exception ex)
                {
                    _auditingStoreService.SaveErrorAsync(ex, "OpenXls", "", "");
                    _log.Error(ex, "OpenXls");
                }
            });
        }

        /// <summary>
        /// Passes a cutoff date to each cleanup: 60 days back for the web data, exam course and
        /// temp folders, and 90 days back for the local course data folder.
        /// </summary>
        void ClearResource()
        {
            var webDataFolder = TeacherSpaceCoreConst.GetWebDataFolder();
            FileHelper.DeleteDirectory(webDataFolder, DateTime.Now.AddDays(-60));

            var examCourseFolder = Path.Combine(TeacherSpaceCoreConst.GetWebRootFolder(), "exam", "course");
            FileHelper.DeleteDirectory(examCourseFolder, DateTime.Now.AddDays(-60));

            var tempFolder = TeacherSpaceCoreConst.GetTempFolder();
            FileHelper.DeleteDirectory(tempFolder, DateTime.Now.AddDays(-60));

            var localCourseFolder = TeacherSpaceCoreConst.GetLocalCourseDataFolder();
            FileHelper.DeleteDirectory(localCourseFolder, DateTime.Now.AddDays(-90));
        }



        /// <summary>
        /// Returns the cached record for the course, or builds one from its JSON file, or creates
        /// an empty record. Holds the same static lock as SaveCourseWareRecord, so a load never
        /// overlaps a save.
        /// </summary>
        public CourseWareRecord LoadCourseWareRecord(string courseId)
        {
            lock (lockDownloadCourse)
            {
                CourseWareRecord record = null;
                try
                {
                    // A cached record is returned as it is, so every caller gets the same shared
                    // instance for a course id.
                    if (!CourseWareRecords.TryGetValue(courseId, out record))
                    {
                        var courseRootFolder = TeacherSpaceCoreConst.GetLocalCourseDataFolder();
                        var courseFolder = TeacherSpaceCoreConst.CombineFolderAndCreate(courseRootFolder, courseId);
                        // The file name is the course id with .json, inside a folder named after
                        // the course id, matching the path used by SaveCourseWareRecord.
                        var filePath = courseFolder + $"\\{courseId}.json";
                        if (File.Exists(filePath))
                        {
                            var txt = File.ReadAllText(filePath);
                            record = JsonConvert.DeserializeObject<CourseWareRecord>(txt);
                        }
                        else
                        {
                            try
                            {
                                Directory.Delete(courseRootFolder);
                            }
                            catch (Exception)
                            {
                            }
                            // A new course with no saved file starts as an empty record holding
                            // only its id.
                            record = new CourseWareRecord { CourseId = courseId, };
                        }
                        // Caching here means only the first load of a course touches the disk.
                        CourseWareRecords.TryAdd(courseId, record);
                    }
                }
                catch (Exception ex)
                {
                    _log.Error(ex, "打开课程本地配置失败。");
                }
                // If an exception occurred, this returns whatever record had been set by then
                // (possibly null), and nothing is cached.
                return record;
            }
        }

        /// <summary>
        /// Serializes the record to its per-course JSON file under the shared lock.
        /// </summary>
        public void SaveCourseWareRecord(CourseWareRecord record)
        {
            lock (lockDownloadCourse)
            {
                try
                {
                    // Writes only when the record is non-null, has a non-blank id and holds at
                    // least one item. An empty record is never written, so LoadCourseWareRecord
                    // will create it fresh again next time.
                    if (record != null && !string.IsNullOrWhiteSpace(record.CourseId) && record.Items.Count > 0)
                    {
                        var courseRootFolder = TeacherSpaceCoreConst.GetLocalCourseDataFolder();
                        var courseFolder = TeacherSpaceCoreConst.CombineFolderAndCreate(courseRootFolder, record.CourseId);
                        var filePath = courseFolder + @"\" + record.CourseId + ".json";

                        var txt = JsonConvert.SerializeObject(record);
                        File.WriteAllText(filePath, txt);
                    }
                }
                catch (Exception ex)
                {
                    _log.Error(ex, "保存课程本地文件失败。");
                }
            }
        }

        /// <summary>
        /// A static lock, so it is shared by all DataManager instances; it guards the courseware
        /// record cache and its files.
        /// </summary>
        public static object lockDownloadCourse = new object();
        private ConfigOptions options;
        private static object lockOptions = new object();

        /// <summary>
        /// Loads ConfigOptions.dat once and returns the same instance on every later call. If the
        /// file is missing or unreadable, a default ConfigOptions is used and kept.
        /// </summary>
        public ConfigOptions LoadOptions()
        {
            lock (lockOptions)
            {
                // Once set, the cached options are returned without re-reading the file, so
                // changes made to the file on disk later are not seen.
                if (options != null)
                {
                    return options;
                }
                try
                {
                    var configPath = Path.Combine(TeacherSpaceCoreConst.GetLocalDataFolder(), "ConfigOptions.dat");
                    var txt = File.ReadAllText(configPath);
                    options = JsonConvert.DeserializeObject<ConfigOptions>(txt);
                }
                catch (Exception ex)
                {
                    this._log.Error(ex, "LoadOptions 获取本地配置失败");
                }
                if (options == null)
                {
                    options = new ConfigOptions();
                }
            }
            return options;
        }

        /// <summary>
        /// Writes the cached options object as JSON. Callers change the instance returned by
        /// LoadOptions and then call this to persist it.
        /// </summary>
        public void SaveOptions()
        {
            lock (lockOptions)
            {
                // Does nothing if LoadOptions was never called, since there is nothing cached to
                // write.
                if (options == null)
                    return;

                try
                {
                    var configPath = Path.Combine(TeacherSpaceCoreConst.GetLocalDataFolder(), "ConfigOptions.dat");

                    var txt =  JsonConvert.SerializeObject(options);
                    File.WriteAllText(configPath, txt);
                }
                catch (Exception ex)
                {
                    this._log.Error(ex, "SaveOptions 本地配置失败");
                }
            }
        }

        BigMessage bigMessage;
        /// <summary>
        /// Builds a message from machine and app details that are gathered once, plus the
        /// call-specific type and URLs.
        /// </summary>
        public BigMessage GetMessageInfo(string md_tp = "", string url = "", string pUrl = "")
        {
            // The OS version, MAC address, local IP, screen size and app name and version are read
            // only on the first call and cached in bigMessage.
            if (bigMessage == null)
            {
                bigMessage = new BigMessage();
                bigMessage.os_vs = Environment.OSVersion.VersionString;
                bigMessage.mc_id = NetHelper.GetMacAddress();
                bigMessage.ip = NetHelper.GetLocalIP();
                bigMessage.n_tp = "cable";
                bigMessage.s_hw = $"{System.Windows.SystemParameters.PrimaryScreenWidth}*{System.Windows.SystemParameters.PrimaryScreenHeight}";
                bigMessage.p_n = SoftName;
                bigMessage.v_c = SoftVersion;
            }
            // Each call copies the cached fields into a new object, so callers can change the
            // result without affecting the cache.
            var msg = new BigMessage();
            bigMessage.CopyTo(msg);
            // Both times are taken from the current clock and read in two separate calls, so they
            // are equal or only a few ticks apart.
            msg.s_t = DateTime.Now.ToTicks().ToString();
            msg.e_t = DateTime.Now.ToTicks().ToString();
            msg.md_tp = md_tp;
            msg.url = url;
            msg.p_url = pUrl;

            return msg;
        }

        /// <summary>
        /// Starts the teacher board from its subfolder with the -showCode -code arguments. Errors
        /// from the launch are ignored.
        /// </summary>
        public void StartTeachBoardCode(string code)
        {
            try
            {
                var teachBoardPath = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "weldedex-teacher-board"), "WELDEDEX.TeacherBoard.exe");
                Process.Start(new ProcessStartInfo(teachBoardPath, $"-showCode -code {code}"));
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Acts only when no process with the first name is running. In that case it closes every
        /// running WELDEDEX.TeacherBoard process and then starts a new one with -code.
        /// </summary>
        public void StartTeachBoard(string code)
        {
            var processes = Process.GetProcessesByName("示例电子白板");

            if (processes.Length == 0)
            {
                processes = Process.GetProcessesByName("WELDEDEX.TeacherBoard");
                // Errors from closing or killing the old board processes are not caught here and
                // reach the caller; only the start below is guarded.
                if (processes.Length >= 0)
                {
                    foreach (var item in processes)
                    {
                        item.CloseMainWindow();
                        item.Kill();
                    }
                }

                try
                {
                    var teachBoardPath = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "weldedex-teacher-board"), "WELDEDEX.TeacherBoard.exe");
                    Process.Start(new ProcessStartInfo(teachBoardPath, $"-code {code}"));
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Closes and kills every WELDEDEX.TeacherBoard process. The first failure ends the loop
        /// and is logged.
        /// </summary>
        public void QuitTeachBoard()
        {
            try
            {
                var processes = Process.GetProcessesByName("WELDEDEX.TeacherBoard");
                foreach (var item in processes)
                {
                    item.CloseMainWindow();
                    item.Kill();
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, "退出电子白板");
            }
        }

        /// <summary>
        /// Optionally force-closes running copies of the program, then starts it with the parameter
        /// as one quoted argument. The program's own folder is used as its working directory.
        /// </summary>
        public void RunExe(string exePath, string cmdParam, bool hasWnd = true, bool quitExist = true)
        {
            if (quitExist)
            {
                // The process name is the file name without its extension; for example,
                // C:\app\tool.exe force-closes processes named tool.
                var fileName = Path.GetFileNameWithoutExtension(exePath);
                ClearProcessForce(fileName);
            }

            var startInfo = new ProcessStartInfo(exePath, "\"" + cmdParam + "\"");//提示：“”是分割启动参数 后面没有空格时候最好别传空参数， 使用后面进程发现不了参数
            startInfo.WorkingDirectory = Path.GetDirectoryName(exePath);
            // With the shell turned off, CreateNoWindow below applies, and exePath must point to
            // an executable rather than to a document.
            startInfo.UseShellExecute = false;
            if (!hasWnd)
            {
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }
            Process.Start(startInfo);
        }

    }

    /// <summary>
    /// Progress record for one course download, kept as a value in DataManager.DownloadCourses and
    /// checked by RefreshDownload.
    /// </summary>
    public class DownloadInfo
    {
        public CourseInfo Course { get; set; }
        /// <summary>
        /// 课件大小
        /// </summary>
        public long TotoalSize { get; set; }
        public bool HasBook { get; set; }
        /// <summary>
        /// 课件已下载大小
        /// </summary>
        public long DownloadSize { get; set; }
        //课本大小
        public long BookSize { get; set; }

        public string BookId { get; set; }

        public string ChapterId { get; set; }
        public bool DownloadBookError { get; set; }
        public bool DownloadError { get; set; }

        public string BookName { get; set; }
        public bool HasWebRequest { get; set; }

        /// <summary>
        /// 课件下载进度
        /// </summary>
        public int Progress { get; private set; }
        /// <summary>
        /// RefreshDownload reads progress through this method; -1 and values of 100 or more mark
        /// the download as ended.
        /// </summary>
        public int GetProgress()
        {
            return Progress;
        }
        /// <summary>
        /// Every update also stamps FinishTime. So the 3-second wait in RefreshDownload counts from
        /// the last progress change, not from when the download started.
        /// </summary>
        public void SetProgress(int progress)
        {
            this.Progress = progress;
            this.FinishTime = DateTime.Now;
        }
        /// <summary>
        /// Starts one day ahead, so an entry whose progress was never set cannot pass the 3-second
        /// check in RefreshDownload.
        /// </summary>
        public DateTime FinishTime { get; private set; } = DateTime.Now.AddDays(1);

        /// <summary>
        /// 课本下载进度
        /// </summary>
        public int BookDownloadProgress { get; private set; }
        /// <summary>
        /// Unlike SetProgress, this does not touch FinishTime, so book progress has no effect on
        /// when RefreshDownload removes the entry.
        /// </summary>
        public void SetBookDownloadProgress(int bookProgress)
        {
            this.BookDownloadProgress = bookProgress;
        }

        /// <summary>
        /// 课本打包进度
        /// </summary>
        public int BookPackProgress { get; private set; }
        public void SetBookPackProgress(int bookProgress)
        {
            this.BookPackProgress = bookProgress;
        }

    }
}
