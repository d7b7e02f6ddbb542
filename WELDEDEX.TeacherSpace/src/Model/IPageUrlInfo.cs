/*
 * Contract for the page entries that PageUrlFactory matches by URL; LoadInfo may adjust Url and
 * Title.
 */
namespace WELDEDEX.TeacherSpace.Model
{
    public interface IPageUrlInfo
    {
        string Url { get; set; }

        string Title { get; set; }

        bool IsSelfTitle { get; set; }

        bool LoadInfo();
    }
}
