/*
 * Runs the book loading animation: LoadingStart loads the image from the path given by
 * LantevanPathHelper into gifLoading, and LoadingEnd stops it, each logging any exception instead
 * of passing it on.
 */
using SELMELIO.Logs;
using SELMELIO.ZaldeNix;
using System;
using System.Drawing;
using System.Windows.Controls;

namespace lanvoto.reader.View.UserControls
{
    /// <summary>
    /// 图书加载动画控件
    /// </summary>
    public partial class BookLoadingSplash : UserControl
    {
        #region 构造

        /// <summary>
        /// 构造
        /// </summary>
        public BookLoadingSplash()
        {
            InitializeComponent();
        }
        #endregion

        #region 方法

        /// <summary>
        /// 开始加载页面
        /// </summary>
        public void LoadingStart()
        {
            try
            {
                // The image is read with System.Drawing and cast to Bitmap; a missing file or a
                // non-bitmap image throws here and is only logged, and the previous animated
                // bitmap stays assigned.
                System.Drawing.Image bitmap = System.Drawing.Image.FromFile(LantevanPathHelper.GetLoadingImagePath());
                this.gifLoading.AnimatedBitmap = (System.Drawing.Bitmap)bitmap;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 停止动画 与 加载页面
        /// </summary>
        public void LoadingEnd()
        {
            try
            {
                this.gifLoading.StopAnimate();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }
        #endregion
    }
}
