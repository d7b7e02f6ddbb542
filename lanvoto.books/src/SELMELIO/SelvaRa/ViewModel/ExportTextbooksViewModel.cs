using SELMELIO.Configuration;
using SELMELIO.Data.AllDBInfo;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.CommonData;
using SELMELIO.SelvaRa.DataBaseBll;
using SELMELIO.SelvaRa.HttpProxy;
using SELMELIO.SelvaRa.PackPorts;
using lanvoto.reader.View;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SELMELIO.SelvaRa.ViewModel
{
    /// <summary>
    ///     导出教材.
    /// </summary>
    public class ExportTextbooksViewModel : BaseModel
    {
        #region 私有变量

        /// <summary>
        ///     教材列表.
        /// </summary>
        private ObservableCollection<TextbookModel> mTextbookList;

        /// <summary>
        ///     已选教材计数.
        /// </summary>
        private int mCheckCount;

        /// <summary>
        ///     已选教材大小计数.
        /// </summary>
        private double mCheckedSumSize;

        /// <summary>
        ///     打包的压缩文件的临时路径.
        /// </summary>
        private string mZipFileTempPath;

        /// <summary>
        ///     打包公共类.
        /// </summary>
        private PackHelper mPackHelper;

        /// <summary>
        ///     导出类.
        /// </summary>
        private ExportTbFiles mExportOper;

        /// <summary>
        ///     教材包扩展名.
        /// </summary>
        private readonly string tbPackExt;

     /// <summary>
     ///     导出临时目录.
     /// </summary>
        private string mExportTbTempPath;

        #endregion

        #region 属性



        /// <summary>
        ///     教材列表
        /// </summary>
        public ObservableCollection<TextbookModel> TextbookList
        {
            get { return mTextbookList; }
            set
            {
                mTextbookList = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        ///     选中数.
        /// </summary>
        public int CheckedCount
        {
            get { return mCheckCount; }
            set
            {
                mCheckCount = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        ///     选中数据总大小.
        /// </summary>
        public double CheckedSumSize
        {
            get { return mCheckedSumSize; }
            set
            {
                mCheckedSumSize = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        #region 字段

        /// <summary>
        ///     向下载工具发送指令的回调.
        /// </summary>
        public AddData AddDataCallBack { get; set; }

        /// <summary>
        ///     DoWork方法参数.
        /// </summary>
        public DoWorkEventArgs DoWorkerArgs { get; set; }

        /// <summary>
        ///     设置进度的回调.
        /// </summary>
        public SetProcess SetProcessCallback { get; set; }

        #endregion

        #region 构造方法

        /// <summary>
        ///     构造方法.
        /// </summary>
        public ExportTextbooksViewModel() {}

        #endregion

    
    }

    #region 扩展

    /// <summary>
    ///     向下载工具发送指令.
    /// </summary>
    /// <param name="type"> 指令类型. </param>
    /// <param name="tbModel"> 教材实体. </param>
    public delegate void AddData(DlType type, TransferTextbookModel tbModel);

    /// <summary>
    ///     发送进度信息.
    /// </summary>
    public delegate void SetProcess();
    #endregion
}
