/*
 * Backs the settings window. On load it fills the close-behaviour radio pair and the GPU flag from
 * the DataManager options, shows the current version and checks for a newer one on a background
 * task. On close it writes those values back and saves them before closing the Config view. Two
 * panels are switched so that one of system settings and about is visible at a time. Zoom commands
 * step ZoomLevel by 0.5, keep it in the static SaveZoomLevel so later instances start at the last
 * level, and publish it as a ZoomSetEvent through the Prism event aggregator.
 */
using System.Windows;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Interface;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System.Threading.Tasks;
using WELDEDEX.TeacherSpace.Common.Utility;
using WELDEDEX.TeacherSpace.CefSharp;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.CommonUI;
using WELDEDEX.TeacherSpace.CommonUI.Event;
using HelperCommon = WELDEDEX.TeacherSpace.Common.HelperCommon;
using VersionUpdate = WELDEDEX.TeacherSpace.Common.VersionUpdate;
using WELDEDEX.TeacherSpace.Views;
using WELDEDEX.TeacherSpace.Application;

namespace WELDEDEX.TeacherSpace.ViewModels
{
    /// <summary>
    /// 视图开启或关闭后数据交互业务
    /// </summary>
    public class ConfigViewModel : BindableBase
    {
        #region 页面控制
        /// <summary>
        /// Shared by every instance. Each zoom command writes it, and the injecting constructor
        /// copies it back into ZoomLevel, so a reopened settings window shows the last zoom level.
        /// </summary>
        public static double SaveZoomLevel;
        /// <summary>
        /// 系统设置
        /// </summary>
        private Visibility _vbComSet;
        /// <summary>
        /// 系统设置
        /// </summary>
        public Visibility VbComSet
        {
            get { return _vbComSet; }
            set { SetProperty(ref _vbComSet, value); }
        }
        /// <summary>
        /// 关于
        /// </summary>
        private Visibility _vbAbout;
        /// <summary>
        /// 关于
        /// </summary>
        public Visibility VbAbout
        {
            get { return _vbAbout; }
            set { SetProperty(ref _vbAbout, value); }
        }

        /// <summary>
        /// 更新按钮
        /// </summary>
        private Visibility _vbBtUpdate;
        /// <summary>
        /// 更新按钮
        /// </summary>
        public Visibility VbBtUpdate
        {
            get { return _vbBtUpdate; }
            set { SetProperty(ref _vbBtUpdate, value); }
        }

        #endregion 页面控制

        #region 配置
        private string title = "设置";
        /// <summary>
        /// Title
        /// </summary>
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        /// <summary>
        /// 普通退出
        /// </summary>
        private bool _rbVbNoClose;
        /// <summary>
        /// 普通退出
        /// </summary>
        public bool RbVbNoClose
        {
            get { return _rbVbNoClose; }
            set { SetProperty(ref _rbVbNoClose, value); }
        }

        /// <summary>
        /// 关闭退出
        /// </summary>
        private bool _rbClose;
        /// <summary>
        /// 关闭退出
        /// </summary>
        public bool RbClose
        {
            get { return _rbClose; }
            set { SetProperty(ref _rbClose, value); }
        }

        /// <summary>
        /// 启用运行程序的GPU
        /// </summary>
        private bool _isGPUForbidden;
        /// <summary>
        /// 启用运行程序的GPU
        /// </summary>
        public bool IsGPUForbidden
        {
            get { return _isGPUForbidden; }
            set { SetProperty(ref _isGPUForbidden, value); }
        }

        /// <summary>
        /// 标签显示内容
        /// </summary>
        private string _labelPercent;
        /// <summary>
        /// 标签显示内容
        /// </summary>
        public string LabelPercent
        {
            get { return _labelPercent; }
            set { SetProperty(ref _labelPercent, value); }
        }

        /// <summary>
        /// ZoomLevel
        /// </summary>
        private double _zoomLevel;
        /// <summary>
        /// ZoomLevel
        /// </summary>
        public double ZoomLevel
        {
            get { return _zoomLevel; }
            set
            {
                // The setter stores the field directly, so only LabelPercent raises a change
                // notification.
                _zoomLevel = value;
                // The label shows 1 + ZoomLevel × 0.1 as a whole percentage. For example, 0 gives
                // 100%, -1 gives 90% and 2.5 gives 125%.
                LabelPercent = $"{1 + ZoomLevel * 0.1:P0}";
            }
        }

        /// <summary>
        /// VersionNum
        /// </summary>
        private string _tbVersionNum;
        /// <summary>
        /// VersionNum
        /// </summary>
        public string TbVersionNum
        {
            get { return _tbVersionNum; }
            set { SetProperty(ref _tbVersionNum, value); }
        }

        /// <summary>
        /// Version
        /// </summary>
        private string _tbVersion;
        /// <summary>
        /// Version
        /// </summary>
        public string TbVersion
        {
            get { return _tbVersion; }
            set { SetProperty(ref _tbVersion, value); }
        }

        #endregion 配置

        #region 命令

        /// <summary>
        /// 加载
        /// </summary>
        private DelegateCommand _loadCommand;
        /// <summary>
        /// 加载
        /// </summary>
        public DelegateCommand LoadCommand => _loadCommand ?? (_loadCommand = new DelegateCommand(ExecuteLoadCommand));

        /// <summary>
        /// 关闭
        /// </summary>
        private DelegateCommand _btCloseCommand;
        /// <summary>
        /// 关闭
        /// </summary>
        public DelegateCommand BtCloseCommand => _btCloseCommand ?? (_btCloseCommand = new DelegateCommand(ExecuteCloseCommand));

        /// <summary>
        /// 系统设置
        /// </summary>
        private DelegateCommand _btComSetCommand;
        /// <summary>
        /// 系统设置
        /// </summary>
        public DelegateCommand BtComSetCommand => _btComSetCommand ?? (_btComSetCommand = new DelegateCommand(ExecuteComSetCommand));

        /// <summary>
        /// 关于
        /// </summary>
        private DelegateCommand _btAboutCommand;
        /// <summary>
        /// 关于
        /// </summary>
        public DelegateCommand BtAboutCommand => _btAboutCommand ?? (_btAboutCommand = new DelegateCommand(ExecuteAboutCommand));

        /// <summary>
        /// 立即更新
        /// </summary>
        private DelegateCommand _btUpdateCommand;
        /// <summary>
        /// 立即更新
        /// </summary>
        public DelegateCommand BtUpdateCommand => _btUpdateCommand ?? (_btUpdateCommand = new DelegateCommand(UpdateCommand));


        /// <summary>
        /// 声明放大命令
        /// </summary>
        private DelegateCommand _btZoomInCommand;

        /// <summary>
        /// 放大命令
        /// </summary>
        public DelegateCommand BtZoomInCommand
        {
            get { return _btZoomInCommand ?? (_btZoomInCommand = new DelegateCommand(ExecuteZoomInCommand)); }
        }

        /// <summary>
        /// 缩小命令
        /// </summary>
        private DelegateCommand _btZoomOutCommand;

        /// <summary>
        /// 缩小命令
        /// </summary>
        public DelegateCommand BtZoomOutCommand
        {
            get { return _btZoomOutCommand ?? (_btZoomOutCommand = new DelegateCommand(ExecuteZoomOutCommand)); }
        }

        /// <summary>
        /// 还原为100%比例命令
        /// </summary>
        private DelegateCommand _btZoom100Command;

        /// <summary>
        /// 还原为100%比例命令
        /// </summary>
        public DelegateCommand BtZoom100Command
        {
            get { return _btZoom100Command ?? (_btZoom100Command = new DelegateCommand(ExecuteZoom100Command)); }
        }
        #endregion 命令

        #region 实现逻辑

        /// <summary>
        /// 加载命令执行
        /// </summary>
        private async void ExecuteLoadCommand()
        {
            // Each load starts on the system settings panel with the about panel hidden.
            VbComSet = Visibility.Visible;
            VbAbout = Visibility.Collapsed;

            var options = DataManager.Instance.LoadOptions();
            // The two radio buttons are set as complements of CloseQuit, so exactly one is
            // checked.
            RbVbNoClose = !options.Normal.CloseQuit;
            RbClose = options.Normal.CloseQuit;
            IsGPUForbidden = options.Normal.IsGPUForbidden;

            TbVersionNum = $"版本：{HelperCommon.AppVersion.VERSION_CODE_NAME}";
            // This placeholder stays until VersionUpTask replaces it with the check result.
            TbVersion = "正在检查更新......";

            // The handler is async void, so awaiting here keeps the UI thread free while the
            // update check runs.
            await VersionUpTask();
        }

        /// <summary>
        /// 版本更新
        /// </summary>
        /// <returns></returns>
        public async Task VersionUpTask()
        {
            // GetNewVersion runs on a thread-pool thread, and the properties below are assigned
            // from that thread.
            await Task.Run(() =>
            {
                var version = VersionUpdate.Updater.GetNewVersion();
                // A null or empty version string is treated as "no newer version". VbBtUpdate is
                // only ever made visible here; the injecting constructor starts it Collapsed.
                if (!string.IsNullOrEmpty(version))
                {
                    TbVersion = $"发现新版本V{version}";
                    VbBtUpdate = Visibility.Visible;
                }
                else
                {
                    TbVersion = "恭喜！您的客户端已是最新版本";
                }
            });
        }

        /// <summary>
        /// 更新版本
        /// </summary>
        private void UpdateCommand()
        {
            // Bound to the update button, which is shown only after VersionUpTask has found a
            // newer version.
            VersionUpdate.Updater.Update(false);
        }

        /// <summary>
        /// 关闭命令执行
        /// </summary>
        private void ExecuteCloseCommand()
        {
            //关闭时保存数据
            //全局设置
            var options = DataManager.Instance.LoadOptions();
            //关闭行为
            options.Normal.CloseQuit = RbClose;
            // The GPU flag is written back together with the close behaviour. The options are
            // saved before Closed<Config>() runs, so the choices are stored before the window goes
            // away.
            options.Normal.IsGPUForbidden = IsGPUForbidden;
            // SaveOptions takes no argument. The values set above reach storage through whatever
            // options state DataManager holds.
            DataManager.Instance.SaveOptions();

            // Closing happens last, after both settings have been written and saved.
            ShellSwitcher.Closed<Config>();
        }

        /// <summary>
        /// 系统设置
        /// </summary>
        private void ExecuteComSetCommand()
        {
            // The two panels are always set in opposite states, so only one is visible.
            VbComSet = Visibility.Visible;
            VbAbout = Visibility.Collapsed;
        }

        /// <summary>
        /// 关于
        /// </summary>
        private void ExecuteAboutCommand()
        {
            VbComSet = Visibility.Collapsed;
            VbAbout = Visibility.Visible;
        }

        /// <summary>
        /// 放大比例
        /// </summary>
        private void ExecuteZoomInCommand()
        {
            // The check runs before the step, so the level can still go from -6 to -6.5. After
            // that it stops, which makes the lowest label 35% (1 + -6.5 × 0.1).
            if (ZoomLevel < -6)
                return;

            ZoomLevel -= .5;
            SaveZoomLevel = ZoomLevel;
            eventAggregator.GetEvent<ZoomSetEvent>().Publish(ZoomLevel);
        }

        /// <summary>
        /// 缩小比列
        /// </summary>
        private void ExecuteZoomOutCommand()
        {
            // Same pattern in the other direction: 8 can still step to 8.5, giving at most 185%,
            // and further calls return early.
            if (ZoomLevel > 8)
                return;

            ZoomLevel += .5;
            SaveZoomLevel = ZoomLevel;
            eventAggregator.GetEvent<ZoomSetEvent>().Publish(ZoomLevel);
        }

        /// <summary>
        /// 还原比例
        /// </summary>
        private void ExecuteZoom100Command()
        {
            // Zero maps to a label of 100%. It is saved and published like the other zoom steps,
            // so subscribers reset too.
            ZoomLevel = 0;
            SaveZoomLevel = ZoomLevel;
            eventAggregator.GetEvent<ZoomSetEvent>().Publish(ZoomLevel);
        }

        #endregion 实现逻辑
        /// <summary>
        /// This constructor leaves eventAggregator null and ZoomLevel at 0. The zoom commands
        /// dereference eventAggregator, so they need an instance built by the injecting
        /// constructor.
        /// </summary>
        public ConfigViewModel()
        {
        }
        /// <summary>
        /// 注入方法
        /// </summary>
        /// <param name="nLog"></param>
        /// <param name="ea"></param>
        public ConfigViewModel(ILog nLog, IEventAggregator ea)
        {
            // Restores the shared level, which also sets LabelPercent through the ZoomLevel
            // setter.
            ZoomLevel = SaveZoomLevel;
            VbBtUpdate = Visibility.Collapsed;
            eventAggregator = ea;
        }
        /// <summary>
        /// Used only by the three zoom commands to publish ZoomSetEvent.
        /// </summary>
        private readonly IEventAggregator eventAggregator;
    }
}
