/*
 * Holds one bindable list entry for the UI: identifier, title, type, image, description, and
 * display flags for enabling, opacity, two tooltip switches and audio playback state. Every
 * property except Tags stores into a backing field through Prism's SetProperty, which raises
 * PropertyChanged only when the new value differs, so bindings refresh without redundant
 * notifications. Tags is a plain dictionary for extra per-item data; the constructor creates it,
 * so it is never null on a new item.
 */
using System;
using System.Collections.Generic;
using Prism.Mvvm;

namespace WELDEDEX.TeacherSpace.CommonUI
{
    /// <summary>
    /// 目录树——记载目录信息，包括目录名称，所属于目录，目录路径
    /// </summary>
    public class CommonItem:BindableBase
    {
        #region====Field====

        string id;
        string title;
        string type;
        /// <summary>
        /// Items start enabled and fully opaque (1.0), so a new entry shows as usable until a
        /// caller changes these.
        /// </summary>
        private bool enable = true;

        private double listOpacity = 1;

        string image;


        string description;

        private bool toolTiOpen;
        /// <summary>
        /// Unlike ToolTiOpen, which starts false, this second switch starts true.
        /// </summary>
        private bool toolTiOpen2 = true;


        /// <summary>
        /// Nullable, so three states are possible; it stays null until a caller sets true or false.
        /// </summary>
        private Boolean? isAudioPlaying;


        #endregion
        #region====Properties====
        /// <summary>
        /// ID
        /// </summary>
        public string ID
        {
            set { SetProperty(ref id, value); }
            get { return id; }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Title
        {
            set { SetProperty(ref title, value); }
            get { return title; }
        }


        /// <summary>
        /// 类型
        /// </summary>
        public string Type
        {
            set { SetProperty(ref type, value); }
            get { return type; }
        }

        public string Image
        {
            set { SetProperty(ref image, value); }
            get { return image; }
        }

        public string Description
        {
            set { SetProperty(ref description, value); }
            get { return description; }
        }

        /// <summary>
        /// 可使用
        /// </summary>
        public bool Enable
        {
            get => enable;
            set => SetProperty(ref enable, value);
        }

        public double ListOpacity
        {
            get => listOpacity;
            set => SetProperty(ref listOpacity, value);
        }

        /// <summary>
        /// 是否允许显示描述
        /// </summary>
        public bool ToolTiOpen
        {
            get => toolTiOpen;
            set => SetProperty(ref toolTiOpen, value);
        }

        /// <summary>
        /// 是否允许显示描述
        /// </summary>
        public bool ToolTiOpen2
        {
            get => toolTiOpen2;
            set => SetProperty(ref toolTiOpen2, value);
        }

        public bool? IsAudioPlaying
        {
            get => isAudioPlaying;
            set => SetProperty(ref isAudioPlaying, value);
        }

        /// <summary>
        /// Auto-property without SetProperty: replacing the dictionary or changing its entries
        /// raises no PropertyChanged, so bindings to it will not refresh on their own.
        /// </summary>
        public Dictionary<string, object> Tags { get; set; }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public CommonItem()
        {
            Tags = new Dictionary<string, object>();
        }
    }
}
