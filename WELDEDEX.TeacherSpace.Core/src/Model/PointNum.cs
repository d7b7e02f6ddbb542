using WELDEDEX.TeacherSpace.Common;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    /// <summary>
    /// 云币和云朵
    /// </summary>
    public class PointNum
    {
        /// <summary>
        /// 云币个数
        /// </summary>
        public long cloudCoinNum { get; set; }

        /// <summary>
        /// 云朵个数
        /// </summary>
        public long cloudNum { get; set; }

        /// <summary>
        /// 7天内获取几个云朵
        /// </summary>
        public long cloudsInSevenDay { get; set; }
    }
}
