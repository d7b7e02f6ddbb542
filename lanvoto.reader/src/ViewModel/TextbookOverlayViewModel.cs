/*
 * Holds visibility flags and button text that a reader's overlay binds to: the book operation
 * panel, the reader itself, the previous and next page buttons, and two toggle texts. Each setter
 * stores its value and raises a change notification. ReaderVisible starts Hidden. The other
 * visibility fields start Visible, because Visible is the default value of the Visibility enum.
 */
using SELMELIO.Models;
using System.Windows;

namespace lanvoto.reader.ViewModel
{
    public class TextbookOverlayViewModel : BaseModel
    {
        private Visibility mBookOperatorVisible;
        private Visibility mReaderVisible = Visibility.Hidden;
        /// <summary>
        /// Both texts start as single private-use Unicode characters. What they display depends on
        /// the font used by the bound control.
        /// </summary>
        private string mResSwitchText = "\ue615";       //双页
        private string mLayoutImageText = "\ue60d";     //左右布局
        /// <summary>
        /// Both page buttons stay Visible until a caller sets otherwise.
        /// </summary>
        private Visibility mPrePageVisible;
        private Visibility mNextPageVisible;

        public Visibility BookOperatorVisible
        {
            get { return mBookOperatorVisible; }
            set { mBookOperatorVisible = value; OnPropertyChanged(() => BookOperatorVisible); }
        }

        public Visibility ReaderVisible
        {
            get { return mReaderVisible; }
            set { mReaderVisible = value; OnPropertyChanged(() => ReaderVisible); }
        }
        /// <summary>
        /// 资源切换按钮文本
        /// </summary>
        public string ResSwitchText
        {
            get { return mResSwitchText; }
            set { mResSwitchText = value; OnPropertyChanged(() => ResSwitchText); }
        }

        public string LayoutImageText
        {
            get { return mLayoutImageText; }
            set { mLayoutImageText = value; OnPropertyChanged(() => LayoutImageText); }
        }

        public Visibility PrePageVisible
        {
            get { return mPrePageVisible; }
            set { mPrePageVisible = value; OnPropertyChanged(() => PrePageVisible); }
        }

        public Visibility NextPageVisible
        {
            get { return mNextPageVisible; }
            set{ mNextPageVisible = value; OnPropertyChanged(() => NextPageVisible); }
        }
    }
}
