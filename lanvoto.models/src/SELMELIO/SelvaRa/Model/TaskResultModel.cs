using SELMELIO.Attributes;
using Newtonsoft.Json;

namespace SELMELIO.SelvaRa.Model {
    /// <summary>
    /// 作业上传结果Model类
    /// </summary>
    [Table(name: "taskresult")]
    public class TaskResultModel : SELMELIO.Models.BaseModel {
        /// <summary>
        /// 作业结果ID
        /// </summary>
        private string resultID = null;
        /// <summary>
        /// 作业所属的用户ID
        /// </summary>
        private string userID = null;
        /// <summary>
        /// 作业的标题
        /// </summary>
        private string title = null;
        /// <summary>
        /// 作业的文件格式
        /// </summary>
        private string fileFormat = null;
        /// <summary>
        /// 作业上传结果
        /// </summary>
        private string result = null;
        /// <summary>
        /// 完成时间
        /// </summary>
        private string finishTime = null;
        private string tbImage = null;

        private bool mIsChecked;

        /// <summary>
        /// The ResultID which is mapped to the [resultid] column in the [taskresult] table.
        /// </summary>
        [PrimaryKey]
        [Column(name: "resultid"), JsonProperty(propertyName: "resultid"), MaxLength(128)]
        public string ResultID {
            get {
                return this.resultID;
            }
            set {
                this.resultID = value;
            }
        }

        /// <summary>
        /// The UserID which is mapped to the [userid] column in the [taskresult] table.
        /// </summary>
        [Column(name: "userid"), JsonProperty(propertyName: "userid"), MaxLength(32)]
        public string UserID {
            get {
                return this.userID;
            }
            set {
                this.userID = value;
            }
        }

        /// <summary>
        /// The Title which is mapped to the [title] column in the [taskresult] table.
        /// </summary>
        [Column(name: "title"), JsonProperty(propertyName: "title"), MaxLength(64)]
        public string Title {
            get {
                return this.title;
            }
            set {
                this.title = value;
            }
        }

        /// <summary>
        /// The FileFormat which is mapped to the [fileformat] column in the [taskresult] table.
        /// </summary>
        [Column(name: "fileformat"), JsonProperty(propertyName: "fileformat"), MaxLength(10)]
        public string FileFormat {
            get {
                return this.fileFormat;
            }
            set {
                this.fileFormat = value;
            }
        }

        /// <summary>
        /// The result which is mapped to the [result] column in the [taskresult] table.
        /// </summary>
        [Column(name: "result"), JsonProperty(propertyName: "result"), MaxLength(10)]
        public string Result {
            get {
                return this.result;
            }
            set {
                this.result = value;
            }
        }

        /// <summary>
        /// The FinishTime which is mapped to the [finish_time] column in the [taskresult] table.
        /// </summary>
        [Column(name: "finish_time"), MaxLength(32)]
        public string FinishTime {
            get {
                return this.finishTime;
            }
            set {
                this.finishTime = value;
            }
        }

        /// <summary>
        /// 课本封面
        /// </summary>
        public string TbImage {
            get {
                return this.tbImage;
            }
            set {
                this.tbImage = value;
            }
        }
        /// <summary>
        /// 获取设置是否选中
        /// </summary>
        public bool IsChecked {
            get {
                return this.mIsChecked;
            }
            set {
                this.mIsChecked = value;
            }
        }

        // 测试结果，对应DataBase.db中T_task_Result的一行(FD_*列，TaskResultDataAccess)
        public int TestResultId { get; set; }
        public string PicUrl { get; set; }
        public string UserCode { get; set; }
        public string TimeDate { get; set; }
        public string TaskId { get; set; }
        public string AnalysResult { get; set; }
        public double Score { get; set; }
        public int StartNum { get; set; }
        public string Judgment { get; set; }
        public double AnalysSxlmax { get; set; }
        public double AnalysSxlmin { get; set; }
        public double AnalysSxlave { get; set; }
        public double AnalysSxllow { get; set; }
        public double AnalysSxlhigh { get; set; }
        public double AnalysSddmax { get; set; }
        public double AnalysSddmin { get; set; }
        public double AnalysSddave { get; set; }
        public double AnalysSddlow { get; set; }
        public double AnalysSddhigh { get; set; }
        public double AnalysVolumemax { get; set; }
        public double AnalysVolumemin { get; set; }
        public double AnalysSxlsave { get; set; }
        public double AnalysVolumehigh { get; set; }
        public double AnalysShunhouliu { get; set; }
        public string AnalysClass { get; set; }
        public bool IsDiffuse { get; set; }
        public int AnalysAngleflag { get; set; }
        public double AnalysMinAngle1 { get; set; }
        public double AnalysMaxAngle1 { get; set; }
        public int AnalysOutSideFlag1 { get; set; }
        public double AnalysMinAngle2 { get; set; }
        public double AnalysMaxAngle2 { get; set; }
        public int AnalysOutSideFlag2 { get; set; }
    }
}
