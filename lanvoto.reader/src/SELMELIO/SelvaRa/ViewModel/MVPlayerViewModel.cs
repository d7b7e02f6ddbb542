/*
 * Holds the image paths for a media player's play, volume and maximize buttons, each with a normal
 * and a hover variant. Every setter raises a change notification, so views bound to these paths
 * pick up a new image when a caller swaps a path.
 */
using SELMELIO.Data;
using SELMELIO.Models;
using SELMELIO.Logs;
using System.Windows;
using SELMELIO.Enums;

using SELMELIO.SelvaRa.Paramter;
using SELMELIO.ZaldeNix;
using SELMELIO.CalveNix;

namespace SELMELIO.SelvaRa.ViewModel
{
    public class MVPlayerViewModel : BaseModel
    {
        #region ---Properties---
        /// <summary>
        /// Defaults to the pause images, so the play button shows pause until a caller assigns
        /// other paths.
        /// </summary>
        public string PalyNormalImage
        {
            get
            {
                return this.mPalyNoramlImage;
            }
            set
            {
                this.mPalyNoramlImage = value;
                this.OnPropertyChanged(() => this.PalyNormalImage);
            }
        }

        public string PalyHoverImage
        {
            get
            {
                return this.mPalyHoverImage;
            }
            set
            {
                this.mPalyHoverImage = value;
                this.OnPropertyChanged(() => this.PalyHoverImage);
            }
        }

        public string SoundNormalImage
        {
            get
            {
                return this.mSoundNormalImage;
            }
            set
            {
                this.mSoundNormalImage = value;
                this.OnPropertyChanged(() => this.SoundNormalImage);
            }
        }

        public string SoundHoverImage
        {
            get
            {
                return this.mSoundHoverImage;
            }
            set
            {
                this.mSoundHoverImage = value;
                this.OnPropertyChanged(() => this.SoundHoverImage);
            }
        }

        public string MaxWindowNormalImage
        {
            get
            {
                return this.mMaxWindowNormalImage;
            }
            set
            {
                this.mMaxWindowNormalImage = value;
                this.OnPropertyChanged(() => this.MaxWindowNormalImage);
            }
        }

        public string MaxWindowHoverImage
        {
            get
            {
                return this.mMaxWindowHoverImage;
            }
            set
            {
                this.mMaxWindowHoverImage = value;
                this.OnPropertyChanged(() => this.MaxWindowHoverImage);
            }
        }
        #endregion

        #region ---Fields---
        /// <summary>
        /// WPF pack URIs that resolve images inside the lanvoto.reader assembly's Resources/Images
        /// folder.
        /// </summary>
        private string mPalyNoramlImage = "/lanvoto.reader;component/Resources/Images/pause.png";
        private string mPalyHoverImage = "/lanvoto.reader;component/Resources/Images/pause_hover.png";
        private string mSoundNormalImage = "/lanvoto.reader;component/Resources/Images/volume.png";
        private string mSoundHoverImage = "/lanvoto.reader;component/Resources/Images/volume_hover.png";
        private string mMaxWindowNormalImage = "/lanvoto.reader;component/Resources/Images/maximized.png";
        private string mMaxWindowHoverImage = "/lanvoto.reader;component/Resources/Images/maximized_hover.png";
        #endregion
    }
}
