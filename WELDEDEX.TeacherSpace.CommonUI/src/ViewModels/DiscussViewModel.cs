/*
 * Holds a discussion's title, explanation and font size, plus the visibility of four answer
 * inputs. SubmitType lists the allowed type codes. Each code switches one Visibility property to
 * Visible when any entry contains it, and to Collapsed otherwise. The same check runs in the
 * constructor and in Update. Callers must fill SubmitType and then call Update, because assigning
 * or editing the list raises no change notification and does not recompute the flags.
 */
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    public class DiscussViewModel : BindableBase
    {
        /// <summary>
        /// {1视频2音频3图片4文字}
        /// </summary>
        public List<string> SubmitType { get => submitType; set => submitType = value; }

        private List<string> submitType = new List<string>();
        private string discussTitle = "";
        private string explainText = "";
        private IContainerProvider containerProvider;

        /// <summary>
        /// At construction submitType is still the empty list, so all four flags start Collapsed.
        /// ImageWidth is derived once as 36 + 10 = 46 and does not follow later font-size changes.
        /// </summary>
        public DiscussViewModel(IContainerProvider container)
        {
            DiscussFontSize = 36;
            ImageWidth = DiscussFontSize + 10;
            this.containerProvider = container;
            if (submitType.FindIndex(e => e.Contains("4")) != -1)
            {
                TextVisib = System.Windows.Visibility.Visible;
            }
            else
            {
                TextVisib = System.Windows.Visibility.Collapsed;
            }
            if (submitType.FindIndex(e => e.Contains("3")) != -1)
            {
                PictureVisib = System.Windows.Visibility.Visible;
            }
            else
            {
                PictureVisib = System.Windows.Visibility.Collapsed;
            }
            if (submitType.FindIndex(e => e.Contains("2")) != -1)
            {
                AudioVisib = System.Windows.Visibility.Visible;
            }
            else
            {
                AudioVisib = System.Windows.Visibility.Collapsed;
            }
            if (submitType.FindIndex(e => e.Contains("1")) != -1)
            {
                VideoVisib = System.Windows.Visibility.Visible;
            }
            else
            {
                VideoVisib = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Matching uses substring containment, so an entry "34" shows both the text and picture
        /// inputs, and an entry "12" shows video and audio. Each flag goes through SetProperty, so
        /// bound views refresh only when a flag actually changes.
        /// </summary>
        public void Update()
        {
            if (submitType.FindIndex(e => e.Contains("4")) != -1)
            {
                TextVisib = System.Windows.Visibility.Visible;
            }
            else
            {
                TextVisib = System.Windows.Visibility.Collapsed;
            }
            if (submitType.FindIndex(e => e.Contains("3")) != -1)
            {
                PictureVisib = System.Windows.Visibility.Visible;
            }
            else
            {
                PictureVisib = System.Windows.Visibility.Collapsed;
            }
            if (submitType.FindIndex(e => e.Contains("2")) != -1)
            {
                AudioVisib = System.Windows.Visibility.Visible;
            }
            else
            {
                AudioVisib = System.Windows.Visibility.Collapsed;
            }
            if (submitType.FindIndex(e => e.Contains("1")) != -1)
            {
                VideoVisib = System.Windows.Visibility.Visible;
            }
            else
            {
                VideoVisib = System.Windows.Visibility.Collapsed;
            }
        }
        public string DiscussTitle { get => discussTitle; set => SetProperty(ref discussTitle, value); }
        public string ExplainText { get => explainText; set => SetProperty(ref explainText, value); }
        public System.Windows.Visibility TextVisib { get => textVisib; set => SetProperty(ref textVisib, value); }
        public System.Windows.Visibility PictureVisib { get => pictureVisib; set => SetProperty(ref pictureVisib, value); }
        public System.Windows.Visibility AudioVisib { get => audioVisib; set => SetProperty(ref audioVisib, value); }
        public System.Windows.Visibility VideoVisib { get => videoVisib; set => SetProperty(ref videoVisib, value); }
        public int DiscussFontSize { get => discussFontSize; set => SetProperty(ref discussFontSize, value); }

        private System.Windows.Visibility textVisib;
        private System.Windows.Visibility pictureVisib;
        private System.Windows.Visibility audioVisib;
        private System.Windows.Visibility videoVisib;
        private int discussFontSize;
        private int imageWidth;

        public int ImageWidth { get => imageWidth; set => SetProperty(ref imageWidth, value); }
    }
}
