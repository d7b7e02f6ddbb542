using System;
using System.Threading.Tasks;
using RestSharp;
using WELDEDEX.TeacherSpace.Common;
using EVDEVAN.TeacherSpace.Application;

namespace WELDEDEX.TeacherSpace.Application
{
    public class UnReadMsgDataService : RequestService, IUnReadMsgDataService
    {

        public async Task<ResponseResult<string>> UnReadMessageAsync()
        {
            ResponseResult<string> retValue = new ResponseResult<string>();
            try
            {
                await Task.Run(async () =>
                {
                    RestRequest request = new RestRequest("/api/conf/api/v1/commonMessageGroup/getUnreadMessageNum", Method.GET);
                    request.AddParameter("getDate", DateTime.Now.ToTicks());
                    retValue = await restClient.GetAsync<ResponseResult<string>>(request);
                });
            }
            catch(Exception ex)
            {
                retValue.Message = ex.Message;
                retValue.Code = -1;
            }
            return retValue;
        }
    }
}
