/*
 * Declares one parameterless async call that yields a string-typed ResponseResult.
 */
using WELDEDEX.TeacherSpace.Common;
using System.Threading.Tasks;

namespace WELDEDEX.TeacherSpace.Application
{
    public interface IUnReadMsgDataService
    {
        Task<ResponseResult<string>> UnReadMessageAsync();
    }
}
