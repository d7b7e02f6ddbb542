using System;
using System.Collections.Generic;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    [Serializable]
    public class PersonalCenterInfo
    {

        public PersonalCenterUser user { get; set; }

        public List<PersonalCenterSystem> system { get; set; }

        /// <summary>
        /// 领取使用云盘空间
        /// </summary>
        public int cloudNum { get; set; }

        /// <summary>
        /// 云豆
        /// </summary>
        public int cloudCoinNum { get; set; }

        /// <summary>
        /// 7天内使用云豆
        /// </summary>
        public int cloudsInSevenDay { get; set; }

        /// <summary>
        /// 备课及授课数量
        /// </summary>
        public string courseCount { get; set; }

        /// <summary>
        /// 课程资源包及资源数量
        /// </summary>
        public string resourceCount { get; set; }

        /// <summary>
        /// 随堂练及测验数量
        /// </summary>
        public string testCount { get; set; }

        /// <summary>
        /// 考试和日志数量
        /// </summary>
        public string examCount { get; set; }
    }
}
