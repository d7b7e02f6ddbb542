using System;

namespace SELMELIO.Models
{
    /// <summary>
    /// 学科与学段 (按位组合)
    /// </summary>
    [Flags]
    public enum SubjectAndGrade
    {
        None = 0,
        MathAll = 1,
        MathPrimaryPts = 2,
        MathSecondPts = 4,
        PhysicPts = 8,
        ChemisPts = 16,
        BiologyAll = 32,
        BiologyPts = 64,
        HistoryAll = 128,
        HistoryPts = 256,
        GeoAll = 512,
        GeoPts = 1024
    }

    /// <summary>
    /// 教材记录 (学科)
    /// </summary>
    public class eBookRow
    {
        public string BookId { get; set; }
        public SubjectAndGrade SubjectID { get; set; }
    }

    /// <summary>
    /// 教材内资源的类别
    /// </summary>
    public enum InnerResourceType
    {
        Video,
        Audio,
        Image,
        PresetAudio,
        PresetImage
    }

    /// <summary>
    /// 用户资源所属的模块
    /// </summary>
    public enum ResModuleType
    {
        TeachData,
        TeachDataSpecial,
        CustomTheme,
        CustomSpecial,
        UserData,
        ExamData
    }
}
