/*
 * Shows a QR code for the static PhoneCode text. On load, ZXing renders the text into a 200 by 200
 * PNG in a Temp folder beside the executable, the path is kept in localImage, and the image
 * control loads it from disk. Closing reactivates the owner and deletes that file. A hyperlink
 * records an analytics event, opens StepWindow as a modal dialog, and records a second event only
 * when the dialog returns true. Failures in generating, loading or deleting the image are
 * swallowed.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using WELDEDEX.TeacherSpace.Application;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace WELDEDEX.TeacherBoard.CommonUI.Views
{
    /// <summary>
    /// PhoneCodeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PhoneCodeWindow : Window
    {
        /// <summary>
        /// 手机号／验证码－二维码上的内容
        /// </summary>
        public static string PhoneCode { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PhoneCodeWindow()
        {
            InitializeComponent();
            Closing += (sender, args) =>
            {
                this.Owner?.Activate();
            };
        }

        private void hyperShowStepWindow_Click(object sender, RoutedEventArgs e)
        {
            //埋点--老师点击打开向导窗口
            var msg = DataManager.Instance.GetMessageInfo("teacher_click_newwhiteboard_telteachinglookinstruction");
            BigDataService bi = new BigDataService();
            bi.SendMessageAsync(msg);


            StepWindow stepWindow = new StepWindow { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            // ShowDialog returns true only when StepWindow's close button sets DialogResult;
            // closing it any other way returns false and skips the second event.
            if (stepWindow.ShowDialog() == true)
            {
                //埋点--老师点击知道了，关闭窗口
                var knowMsg = DataManager.Instance.GetMessageInfo("teacher_click_newwhiteboard_telteachinglookinstructionknow");
                bi.SendMessageAsync(knowMsg);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // PhoneCode is static, so it must be set before this window loads, and it is shared by
            // every instance.
            string code = PhoneCode;
            string localImageTemp = QRcode(code, 200, 200);
            // Kept in a field so Window_Closed can delete the file later.
            localImage = localImageTemp;
            try
            {
                // An empty path means QRcode failed, and the image control is left empty.
                if (!string.IsNullOrEmpty(localImage))
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.UriSource = new Uri(localImage, UriKind.RelativeOrAbsolute);
                    if (File.Exists(localImage))
                    {
                        // OnLoad reads the whole file at EndInit and releases it, which lets
                        // Window_Closed delete it while the image is still displayed.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                    }
                    image.EndInit();
                    imageCode.Source = image;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// QR 二维码
        /// </summary>
        public string QRcode(string text, int width, int height)
        {
            string retPath = string.Empty;
            try
            {
                BarcodeWriter writer = new BarcodeWriter();
                writer.Format = BarcodeFormat.QR_CODE;
                //声明编码选项对象。
                var encodingOptions = new QrCodeEncodingOptions
                {
                    DisableECI = true,
                    CharacterSet = "UTF-8",
                    Width = width,
                    Height = height,
                    Margin = 1,
                };
                // UTF-8 with ECI disabled writes the text bytes without an ECI header, and Margin
                // 1 keeps the border around the symbol narrow.
                writer.Options = encodingOptions;

                // 创建图片
                var qrCodeBitmap = writer.Write(text);
                // 将图片保存到temp文件夹中
                var fileName = Guid.NewGuid().ToString() + "verifycode.png";
                // The GUID prefix gives each generated code its own file in the Temp folder, which
                // is created on first use.
                var tempFolder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");
                if (!Directory.Exists(tempFolder))
                {
                    Directory.CreateDirectory(tempFolder);
                }
                var imagePath = System.IO.Path.Combine(tempFolder, fileName);
                qrCodeBitmap.Save(imagePath, ImageFormat.Png);
                qrCodeBitmap.Dispose();
                // 返回图片路径
                retPath = imagePath;
            }
            catch (Exception)
            {
            }
            // Returns the saved PNG path, or an empty string if any step threw.
            return retPath;
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // File.Exists returns false for a null or empty path, so closing before a
                // successful load deletes nothing.
                if (File.Exists(localImage))
                {
                    File.Delete(localImage);
                }
            }
            catch (Exception)
            {
            }
        }
        private string localImage;
        private void MultiImageButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing raises the Closing handler, which reactivates the owner, and then
            // Window_Closed, which removes the temp file.
            Close();
        }
    }
}
