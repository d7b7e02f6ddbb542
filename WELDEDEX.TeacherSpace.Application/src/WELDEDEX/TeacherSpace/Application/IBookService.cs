using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Core.Model;
using System.Threading.Tasks;

namespace WELDEDEX.TeacherSpace.Application
{
    /// <summary>
    /// 处理教材服务
    /// </summary>
    public interface IBookService
    {
        /// <summary>
        /// 处理口袋学程下载资源
        /// </summary>
        /// <param name="catalogId"></param>
        /// <returns></returns>
        Task<LantevanBookConf> GetConfBookCatalogById(string catalogId);
    }
}
