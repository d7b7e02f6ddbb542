/*
 * Picks a WPF control to display a course resource item by passing it along a two-link chain of
 * factories. GenerateView hands the item to the UGC factory, which forwards items whose
 * contentType is "PGC" to the PGC factory. Both factories then use the shared
 * GetViewByResourceItem cascade: media type first, then resource type, then resource format, and
 * finally a browser page fed with the item's JSON. Views are resolved from the Prism container and
 * configured through their DataContext view models. Each factory stores the course before
 * resolving, because file lookups return an empty path while Course is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using CefSharp;
using Prism.Ioc;
using Prism.Events;
using Vlc.DotNet.Wpf;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Application.Event;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.CefSharp.ViewModels;
using WELDEDEX.TeacherSpace.CefSharp.Views;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using WELDEDEX.TeacherSpace.CommonUI.Views;
using WELDEDEX.TeacherSpace.Course;
using WELDEDEX.TeacherSpace.Course.ViewModels;
using WELDEDEX.TeacherSpace.Course.Views;
using WELDEDEX.TeacherSpace.Interface;

namespace WELDEDEX.TeacherSpace.Course.Domain
{
    public class ResourceViewManager
    {
        /// <summary>
        /// Head of the chain. The constructor sets it to the UGC factory, so every request enters
        /// there first.
        /// </summary>
        readonly ResourceViewFactory viewFactory;

        private ILog _logger;
        private IAuditingStoreService _auditingStoreService;
        /// <summary>
        /// Static so the nested factories, which hold no reference to the manager, can pass it into
        /// WebPageBoundObject. Each new manager overwrites it, so all factories use the aggregator
        /// of the most recently built manager.
        /// </summary>
        private static IEventAggregator _event;

        private static string _className = MethodBase.GetCurrentMethod().DeclaringType.Name;

        public ResourceViewManager(IContainerProvider container, ILog log, IAuditingStoreService auditingStoreService, IEventAggregator eventor)
        {
            var ugcView = new UGCViewFactory(container);
            var pgcView = new PGCViewFactory(container);

            // Builds the chain UGC → PGC. The PGC factory gets no successor, so its own forwarding
            // calls yield null.
            viewFactory = ugcView;
            ugcView.NextFactory = pgcView;

            _event = eventor;
            _logger = log;
            _auditingStoreService = auditingStoreService;
        }

        /// <summary>
        /// Returns null when no factory produced a control, after logging the item's JSON at Info
        /// level. clip must not be null, because the UGC factory reads clip.contentType before any
        /// null check.
        /// </summary>
        public UserControl GenerateView(ResourceItem clip,Core.Model.Course course)
        {
            var view = viewFactory.Create(clip, course);

            if (view == null)
            {
                _logger.Info("获取资源展示控件为空资源为：{0} ", clip.ToJson());
            }
            return view;
        }

        /// <summary>
        /// One link of the chain. Subclasses decide in Create whether to build the view or forward
        /// to NextFactory, and they share the resolution helpers below.
        /// </summary>
        internal abstract class ResourceViewFactory
        {
            public ResourceViewFactory NextFactory { get; set; }

            protected readonly IContainerProvider container;

            /// <summary>
            /// Assigned by Create on every call. Here it only gates GetClipFileName.
            /// </summary>
            public Core.Model.Course Course { get; protected set; }

            public ResourceViewFactory(IContainerProvider container)
            {
                this.container = container;
            }

            public abstract UserControl Create(ResourceItem item, Core.Model.Course course);

            /// <summary>
            /// 资源文件
            /// </summary>
            /// <returns></returns>
            public string GetClipFileName(ResourceItem clip)
            {
                var fileName = string.Empty;
                // Returns clip.LocalFile only when both Course and clip are set, and otherwise the
                // empty string. File.Exists reports false for the empty string, so every
                // file-based view is then skipped.
                if (Course != null && clip != null)
                {
                    fileName = clip.LocalFile;
                }
                return fileName;
            }

            /// <summary>
            /// 教学活动mediaType
            /// </summary>
            /// <param name="clip"></param>
            /// <returns></returns>
            private UserControl GetViewByMediaType(ResourceItem clip)
            {
                UserControl clipControl = null;
                // A null or empty mediaType yields null, so the caller moves on to the
                // resource-type check.
                if (clip == null || clip.mediaType.IsNullOrEmpty())
                {
                    return null;
                }
                // Maps the lower-cased type string to a category by substring, and the first
                // matching test wins. For example, "video/x-ms-wmv" becomes "video" before the wmv
                // test is reached, and "application/vnd.ms-excel" becomes "excel". Strings that
                // match nothing keep their value, which is how "application/pdf" reaches its own
                // case. Anything else, such as "application/zip", hits no case and returns null.
                var mediaType = clip.mediaType.ToLower();
                if (mediaType.Contains("video"))
                    mediaType = "video";
                else if (mediaType.Contains("audio")||mediaType.Contains("wmv"))
                    mediaType = "audio";
                else if (mediaType.Contains("image"))
                    mediaType = "image";
                else if (mediaType.Contains("text"))
                    mediaType = "text";
                else if (mediaType.Contains("word"))
                    mediaType = "word";
                else if (mediaType.Contains("sheet") || mediaType.Contains("excel") || mediaType.Contains("xls"))
                    mediaType = "excel";
                else if (mediaType.Contains("presentation") || mediaType.Contains("powerpoint") || mediaType.Contains("ppt"))
                    mediaType = "ppt";

                var filePath = GetClipFileName(clip);
                // Existence is checked once and reused by the file-based cases. The video and
                // audio helper looks the path up again itself.
                var fileExist = File.Exists(filePath);
                switch (mediaType)
                {
                    case "application/pdf":
                        {
                            // The PDF opens directly in the browser view. The control is returned
                            // only when the file exists and the view model has the expected type.
                            var view = container.Resolve<CefSharpView>();
                            if (view.DataContext is CefSharpViewModel vm && fileExist)
                            {
                                view.StopCheck = true;
                                vm.Address = filePath;
                                clipControl = view;
                            }
                            break;
                        }
                    case "word":
                        {
                            if (fileExist)
                            {
                                var dic = Path.GetDirectoryName(filePath);
                                var fn = Path.GetFileNameWithoutExtension(filePath);
                                // Looks for a sibling file named after the document plus
                                // "pdf.tmp", e.g. C:\c\lesson.docx → C:\c\lessonpdf.tmp. When it
                                // exists, that copy opens in the browser view; otherwise the
                                // original file goes to WordView.
                                var tempPdfFilePath = Path.Combine(dic, $"{fn}pdf.tmp");
                                var hasTemp = false;
                                if (File.Exists(tempPdfFilePath))
                                {
                                    hasTemp = true;
                                }
                                if (hasTemp)
                                {
                                    var vw = container.Resolve<CefSharpView>();
                                    if (vw.DataContext is CefSharpViewModel vm2)
                                    {
                                        vw.StopCheck = true;
                                        vm2.Address = tempPdfFilePath;
                                    }
                                    // In this case the view is returned even when its DataContext
                                    // is not the expected view model.
                                    clipControl = vw;
                                }
                                else
                                {
                                    var view = container.Resolve<WordView>();
                                    if (view.DataContext is WordViewModel vm)
                                    {
                                        vm.FileName = filePath;
                                    }
                                    clipControl = view;
                                }
                            }
                            break;
                        }
                    case "excel":
                        {
                            var view = container.Resolve<ExcelView>();
                            if (view.DataContext is ExcelViewModel vm && fileExist)
                            {
                                vm.FileName = filePath;
                                clipControl = view;
                            }
                            break;
                        }
                    case "ppt":
                        {
                            var view = container.Resolve<PPTView>();
                            if (view.DataContext is PPTViewModel vm && fileExist)
                            {
                                vm.FileName = filePath;
                                clipControl = view;
                            }
                            break;
                        }
                    case "video":
                        {
                            // GetVideoAndAudioView also requires a non-empty resourceFormat. A
                            // clip with a video media type but no resourceFormat therefore gets
                            // null here and continues down the cascade.
                            clipControl = GetVideoAndAudioView(clip, "video");
                            break;
                        }
                    case "audio":
                        {
                            clipControl = GetVideoAndAudioView(clip, "audio");
                            break;
                        }
                    case "image":
                        {
                            // Image, Excel, PowerPoint and text views are all returned only when
                            // the file exists and the view model matches.
                            var view = container.Resolve<ImageView>();
                            if (view.DataContext is ImageViewModel vm && fileExist)
                            {
                                vm.FileName = filePath;
                                clipControl = view;
                            }
                            break;
                        }
                    case "text":
                        {
                            var view = container.Resolve<TextView>();
                            if (view.DataContext is TextViewModel vm)
                            {
                                if (fileExist)
                                {
                                    vm.FileName = filePath;
                                    clipControl = view;
                                }
                            }
                            break;
                        }
                }

                return clipControl;
            }

            /// <summary>
            /// 教学活动ResourceFormat
            /// </summary>
            /// <param name="clip"></param>
            /// <returns></returns>
            private UserControl GetViewByResourceFormat(ResourceItem clip)
            {
                UserControl control = null;
                if (clip == null || clip.resourceFormat.IsNullOrEmpty())
                {
                    return null;
                }
                var filePath = GetClipFileName(clip);
                var fileExist = File.Exists(filePath);
                // Dispatches on a code held as a string. "1" and "2" go to the video and audio
                // helper, and "5" goes to the image view. "7" and any unknown code give null.
                switch (clip.resourceFormat)
                {
                    case "1":
                        {
                            control = GetVideoAndAudioView(clip, "video");
                            break;
                        }
                    case "2":
                        {
                            control = GetVideoAndAudioView(clip, "audio");
                            break;
                        }
                    case "5":
                        {
                            //文字类型资源，前置休息时，解析的节次资源，排除
                            if (clip.resourceType == "18")
                            {
                                control = null;
                            }
                            else
                            {
                                // Same image view as the media-type path, returned only when the
                                // file exists.
                                var view = container.Resolve<ImageView>();
                                if (view.DataContext is ImageViewModel vm)
                                {
                                    if (fileExist)
                                    {
                                        vm.FileName = filePath;
                                        control = view;
                                    }
                                }
                            }
                            break;
                        }
                    case "7":
                        {
                            break;
                        }
                    default:
                        break;
                }
                return control;
            }

            private void VideoView_Unloaded(object sender, RoutedEventArgs e)
            {
                if (sender is CefSharpView view)
                {
                    if (view.Browser.IsEnabled)
                    {
                        try
                        {
                            view.Browser.ExecuteScriptAsync("window.dispatchEvent(new CustomEvent('external_Unload', { detail: { success: false }}))");
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            /// <summary>
            /// 级联资源的ResourceType
            /// </summary>
            /// <param name="clip"></param>
            /// <returns></returns>
            private UserControl GetViewByResourceType(ResourceItem clip)
            {
                UserControl control = null;
                if (clip == null || clip.resourceType.IsNullOrEmpty())
                {
                    return control;
                }
                // Handles only the codes "8" and "9"; any other value returns null.
                switch (clip.resourceType)
                {
                    //讨论
                    case "8":
                        {
                            var view = container.Resolve<DiscussView>();
                            var vm = view.DataContext as DiscussViewModel;
                            if (vm != null)
                            {
                                vm.ExplainText = clip.content;
                                vm.DiscussTitle = "【讨论活动】" + clip.resourceName;
                                //clip.ActiveItem 教学活动
                                if (clip.ActiveItem != null)
                                {
                                    //设置提交类型
                                    vm.SubmitType.AddRange(clip.ActiveItem.submitTypeVoList.Select(p=>p.submitType));
                                    // Update runs only after submit types were appended from the
                                    // activity item.
                                    vm.Update();
                                }
                            }

                            // The view is returned even when its view model has another type; the
                            // bar view then receives a null DiscussViewModel.
                            control = view;

                            var discussDetailView = container.Resolve<DiscussBarView>();
                            discussDetailView.DisussUserControl = view;
                            discussDetailView.DiscussViewModel = vm;
                            // The companion bar view is attached through the content view's Tag,
                            // so whoever receives the control can reach it.
                            view.Tag = discussDetailView;
                            break;
                        }
                    //试题
                    case "9":
                        {
                            // Uses the parameterless bound object, so no base address, token or
                            // event aggregator is attached. Only the raw content string is handed
                            // to the page.
                            var data = new WebPageBoundObject();
                            data.ExamData = clip.content;
                            var view = container.Resolve<CefSharpView>();
                            view.StopCheck = true;
                            view.RegisterObj(data);

                            if (view.DataContext is CefSharpViewModel vm)
                            {
                                var address = TeacherSpaceCoreConst.GetExamTempPage();
                                vm.Address = address;
                            }

                            control = view;

                            var examDetailView = container.Resolve<ExamBarView>();
                            examDetailView.BrowserView = view;
                            // As with discussions, the exam bar view rides on the Tag of the
                            // returned browser view.
                            view.Tag = examDetailView;
                            break;
                        }
                }

                return control;
            }

            /// <summary>
            /// 添加教学活动形式处理
            /// </summary>
            /// <param name="clip"></param>
            /// <returns></returns>
            protected UserControl GetViewByResourceItem(ResourceItem clip)
            {
                UserControl control = null;
                //先判断视频或者图片, 教学活动分类可能是其他的类别
                control = GetViewByMediaType(clip);
                //至此，如果是一个新建教学活动
                if (control == null)
                {
                    control = GetViewByResourceType(clip);
                }
                if (control == null)
                {
                    control = GetViewByResourceFormat(clip);
                }
                // Fallback when every specific lookup returned null. The whole clip is serialized
                // as JSON and sent to the template page, with login data and the shared aggregator
                // attached. StopCheck is left false here, the only path in this class that does
                // so.
                if (control == null)
                {
                    var data = new WebPageBoundObject(Common.HelperCommon.AppVersion.BaseAddress, DataManager.Instance.LoginUser?.Token, _event);
                    data.ExamData = clip.ToJson();
                    var view = container.Resolve<CefSharpView>();
                    view.StopCheck = false;
                    view.RegisterObj(data);
                    if (view.DataContext is CefSharpViewModel vm)
                    {
                        var address = TeacherSpaceCoreConst.GetExamTempPage();
                        vm.Address = address;
                    }

                    control = view;
                }

                return control;
            }

            /// <summary>
            /// 视频或者音频加载处理
            /// </summary>
            /// <param name="clip"></param>
            /// <param name="resType"></param>
            /// <returns></returns>
            public UserControl GetVideoAndAudioView(ResourceItem clip, string resType)
            {
                UserControl control = null;
                // Returns null when resourceFormat is empty, even for callers that reached this
                // helper through the media type.
                if (clip == null || clip.resourceFormat.IsNullOrEmpty())
                {
                    return null;
                }
                // Any resType other than "video" or "audio" returns null.
                switch (resType)
                {
                    case "video":
                        {
                            #region CEFSharp播放器
                            var filePath = GetClipFileName(clip);
                            var fileExist = File.Exists(filePath);
                            var cview = container.Resolve<CefSharpView>();
                            var cvm = cview.DataContext as CefSharpViewModel;
                            // Without the local file, the resolved browser view is dropped and
                            // null is returned.
                            if (fileExist)
                            {
                                var data = new WebPageBoundObject(
                                Common.HelperCommon.AppVersion.BaseAddress,
                                    DataManager.Instance.LoginUser?.Token,
                                    _event);
                                // Writes into the caller's clip. A missing fileInfo is created
                                // with resourceFormat "1", while an existing one keeps its format.
                                // openUrl is then set to the local path before serialization, so
                                // the page receives the path inside the JSON.
                                if (clip.fileInfo == null)
                                {
                                    clip.fileInfo = new ResourceFileInfo();
                                    clip.fileInfo.resourceFormat = "1";
                                }
                                clip.fileInfo.openUrl = filePath ?? "";
                                data.ExamData = clip.ToJson();

                                cview.StopCheck = true;
                                cview.RegisterObj(data);

                                // The control is returned only when the view model has the
                                // expected type, after the bound object was registered.
                                if (cvm != null)
                                {
                                    var address = TeacherSpaceCoreConst.GetExamTempPage();
                                    cvm.Address = address;

                                    control = cview;
                                }
                            }
                            #endregion
                            break;
                        }
                    case "audio":
                        {
                            var filePath = GetClipFileName(clip);
                            var fileExist = File.Exists(filePath);
                            var cview = container.Resolve<CefSharpView>();
                            var cvm = cview.DataContext as CefSharpViewModel;
                            // Same flow as video, except that a new fileInfo gets resourceFormat
                            // "2" and a fixed unitId is written onto the clip before
                            // serialization.
                            var data = new WebPageBoundObject(
                                Common.HelperCommon.AppVersion.BaseAddress,
                                DataManager.Instance.LoginUser?.Token, _event);
                            if (fileExist)
                            {
                                if (clip.fileInfo == null)
                                {
                                    clip.fileInfo = new ResourceFileInfo();
                                    clip.fileInfo.resourceFormat = "2";
                                }
                                clip.unitId = "ef2f69df70124c2182dd1c305652593f";
                                clip.fileInfo.openUrl = filePath ?? "";
                                data.ExamData = clip.ToJson();

                                cview.StopCheck = true;
                                cview.RegisterObj(data);
                                if (cvm != null)
                                {
                                    var address = TeacherSpaceCoreConst.GetExamTempPage();
                                    cvm.Address = address;
                                    control = cview;
                                }
                            }
                            break;
                        }
                    default:
                        break;
                }

                return control;
            }
        }

        internal class UGCViewFactory : ResourceViewFactory
        {
            public UGCViewFactory(IContainerProvider container)
                : base(container)
            {
            }

            public override UserControl Create(ResourceItem item, Core.Model.Course course)
            {
                // Records the course first so the file lookups can return a path. PGC items are
                // forwarded; every other item, including one with a null or empty contentType, is
                // resolved here.
                this.Course = course;
                //PGC资源交给下一个工厂
                if (item.contentType == "PGC")
                    return NextFactory?.Create(item, course);
                var control = GetViewByResourceItem(item);
                return control;
            }
        }

        internal class PGCViewFactory : ResourceViewFactory
        {
            public PGCViewFactory(IContainerProvider container)
                : base(container)
            {
            }

            public override UserControl Create(ResourceItem item, Core.Model.Course course)
            {
                this.Course = course;
                // PGC items are resolved only when shareModel is "1", "2", "3" or "5"; otherwise
                // null is returned.
                if (item.contentType == "PGC")
                {
                    string[] typeArr = { "1", "2", "3", "5" };
                    if (typeArr.Contains<string>(item.shareModel))
                    {
                        var clipControl = GetViewByResourceItem(item);
                        return clipControl;
                    }
                }
                else if (!string.IsNullOrEmpty(item.contentType))
                {
                    // A non-empty, non-PGC contentType is forwarded, which in the chain built by
                    // ResourceViewManager yields null because this factory has no successor. A
                    // null or empty contentType also returns null.
                    return NextFactory?.Create(item, course);
                }

                return null;
            }
        }
    }
}
