/*
 * Describes one course resource clip for data binding. Setting its name picks a matching profile
 * from a static table of file-extension groups. That profile supplies the icon path exposed as
 * ImagePath and an associated control type. The clip also carries visibility, resource and
 * document type strings, a lazily created command that opens a preview window, and a tool control
 * that starts as a button.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WELDEDEX.TeacherSpace.Course.Views;
using System.Linq;

namespace WELDEDEX.TeacherSpace.Course.ViewModels
{
    public class ClipItem : BindableBase
    {
        /// <summary>
        /// Holds the icon path; only the ClipName setter writes it, which is why ImagePath has no
        /// setter of its own.
        /// </summary>
        private string imagePath;

        public string ImagePath
        {
            get { return imagePath; }
        }

        /// <summary>
        /// Profile matched by the last ClipName assignment; it stays null until ClipName is first
        /// set.
        /// </summary>
        public ClipItemProfile ItemExtension { get; private set; }

        /// <summary>
        /// Shared by every instance and searched in list order, so when a name ends with extensions
        /// from two groups the earlier group wins.
        /// </summary>
        private static List<ClipItemProfile> ClipItemExtension = new List<ClipItemProfile>
        {
            new ClipItemProfile(new[] { "bmp", "jpg", "jpeg", "png", "gif" }, "../Resources/image.png", typeof(ImageShow)),
            new ClipItemProfile(new[] { "mp3" }, "../Resources/audio.png", typeof(AudioShow)),
            new ClipItemProfile(new[] { "mp4", "wav", "rmvb", "rm", "avi", "wma" }, "../Resources/video.png", typeof(MediaShow)),
            new ClipItemProfile(new[] { "xls", "xlxs" }, "../Resources/excel.png", typeof(ImageShow)),
            new ClipItemProfile(new[] { "ppt", "pptx" }, "../Resources/ppt.png", typeof(ImageShow)) { Extension1 = "无" }
        };

        private string clipName;

        public string ClipName
        {
            get
            {
                return clipName;
            }

            set
            {
                SetProperty(ref clipName, value);
                // Matches by plain suffix without a dot: "lesson.mp4" ends with "mp4" and picks
                // the video profile, giving "../Resources/video.png". A name that matches no entry
                // gets an empty profile whose ResourcePath is null, so ImagePath becomes null.
                ItemExtension = ClipItemExtension.FirstOrDefault(s => s.ExtensionNames.Any(a => clipName.EndsWith(a))) ?? new ClipItemProfile();
                // Copies the matched icon path into the ImagePath backing field only after the new
                // name has been stored and matched.
                SetProperty(ref imagePath, ItemExtension.ResourcePath);
            }
        }

        private Visibility showState;

        public Visibility ShowState
        {
            get
            {
                return showState;
            }

            set
            {
                SetProperty(ref showState, value);
            }
        }

        private string resourcesType;

        public string ResourcesType
        {
            get { return resourcesType; }
            set { SetProperty(ref resourcesType, value); }
        }

        private string documentType;

        public string DocumentType
        {
            get { return documentType; }
            set { SetProperty(ref documentType, value); }
        }

        private DelegateCommand<ClipItem> playCommand;

        public DelegateCommand<ClipItem> PlayCommand
        {
            get
            {
                if (playCommand == null)
                {
                    // The command argument is ignored, and every execution opens a fresh preview
                    // window.
                    playCommand = new DelegateCommand<ClipItem>((obj) =>
                     {
                         var view = new PreviewResWindow();
                         // Modal, so execution returns only after the window is closed.
                         view.ShowDialog();
                     });
                }
                return playCommand;
            }
        }

        public DelegateCommand<ClipItem> openTeachingMaterial;

        /// <summary>
        /// 播放教材
        /// </summary>
        public DelegateCommand<ClipItem> OpenTeachingMaterial
        {
            get
            {
                if (openTeachingMaterial == null)
                {
                    openTeachingMaterial = new DelegateCommand<ClipItem>((obj) =>
                    {
                        return;
                    });
                }
                return openTeachingMaterial;
            }
        }

        public Control ToolView { get; set; }

        public ClipItem()
        {
            // Each clip gets its own Button unless a caller replaces ToolView.
            this.ToolView = new Button();
        }
    }

    /// <summary>
    /// One extension group: the suffixes it covers, its icon path and an associated control type.
    /// </summary>
    public class ClipItemProfile
    {
        public List<string> ExtensionNames { get; set; }
        public string ResourcePath { get; set; }
        public Type ControlItem { get; set; }

        /// <summary>
        /// None of the entries in the built-in table set these flags, so they stay false there.
        /// </summary>
        public bool IsPlayAudio { get; set; } = false;

        public bool IsShowImage { get; set; } = false;

        public string Extension1 { get; set; }
        public string Extension2 { get; set; }
        public string Extension3 { get; set; }
        public string Extension4 { get; set; }
        public ClipItemProfile()
        {
            // Gives the fallback profile an empty list so the suffix search in ClipName can call
            // Any on it without a null check.
            ExtensionNames = new List<string>();
        }

        public ClipItemProfile(string[] name, string icon, Type type)
        {
            // The array is copied into a new list, so later edits to ExtensionNames do not touch
            // the caller's array.
            ExtensionNames = new List<string>(name);
            ResourcePath = icon;
            ControlItem = type;
        }
    }
}
