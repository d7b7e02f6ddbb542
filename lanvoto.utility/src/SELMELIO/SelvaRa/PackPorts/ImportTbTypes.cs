using System.IO;
using SELMELIO.Models;
using SELMELIO.Windows;
using SELMELIO.ZaldeNix;

namespace SELMELIO.SelvaRa.PackPorts
{
    /// <summary>
    /// 在界面线程执行的操作
    /// </summary>
    public delegate void WinDelegate();

    /// <summary>
    /// 导入时的提示窗
    /// </summary>
    public class TipWin
    {
        private readonly string mMessage;

        public TipWin(string title, string message)
        {
            mMessage = title + "\r\n\r\n" + message;
        }

        public void ShowDialog()
        {
            CustomMessageBox.Info(mMessage);
        }

        /// <summary>
        /// 在界面线程显示 (导入在后台线程执行)
        /// </summary>
        public void ShowDialogOnUi()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new WinDelegate(ShowDialog));
        }
    }

    /// <summary>
    /// 导入的教材资源的存放位置
    /// </summary>
    public static class ImportResDirHelper
    {
        public static string GetImportResDirPath()
        {
            return LantevanPathHelper.GetDataDir();
        }
    }

    /// <summary>
    /// 导入教材时随包带来的公共文件 (提醒音频、轻应用)
    /// </summary>
    public class DealHelper
    {
        /// <summary>
        /// 更新质检文档等轻应用资源: 教材状态中没有这类资源的数据, 无可更新
        /// </summary>
        public static void UpdateChartsDatas(TransferTextbookModel transTBMdl)
        {
        }

        public void CopySoundFiles(string srcDir)
        {
            Utility.Overwrite(srcDir, LantevanPathHelper.GetDataCommonDir("sounds"), true);
        }

        public void ImportAppsDir(string srcDir)
        {
            Utility.Overwrite(srcDir, LantevanPathHelper.GetToolDir(), true);
        }

        /// <summary>
        /// 电子白板主题的背景图片: 包中没有这类数据, 无可导入
        /// </summary>
        public void ChangeBoardThemeBK()
        {
        }
    }
}
