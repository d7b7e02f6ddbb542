/*
 * Declares one async call that sends a BigMessage and yields a string-typed ResponseResult.
 */
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Core.Model;
using System.Threading.Tasks;

namespace WELDEDEX.TeacherSpace.Application
{
    public interface IBigDataService
    {
        Task<ResponseResult<string>> SendMessageAsync(BigMessage message);
    }
}
