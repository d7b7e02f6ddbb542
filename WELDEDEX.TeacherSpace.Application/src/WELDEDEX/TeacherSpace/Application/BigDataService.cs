/*
 * Posts an event message to the big-data API asynchronously and always returns an envelope,
 * turning failures into Code -1 with the exception text.
 */
using System.Threading.Tasks;
using EVDEVAN.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Core.Model;
using RestSharp;
using System;

namespace WELDEDEX.TeacherSpace.Application
{
    public class BigDataService : RequestService, IBigDataService
    {
        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public async Task<ResponseResult<string>> SendMessageAsync(BigMessage message)
        {
            ResponseResult<string> retValue = new ResponseResult<string>();

            try
            {
                // The request runs inside Task.Run; the awaited PostAsync result replaces
                // retValue, so on success the caller gets the server's envelope.
                await Task.Run(async () =>
                {
                    RestRequest request = new RestRequest("api/bigdata/v1/message/sendMsg"
                    , Method.POST);
                    var parames = new
                    {
                        msgBody = message.ToJson()
                    };
                    request.AddJsonBody(parames);
                    var result = await restClient.PostAsync<ResponseResult<string>>(request);

                    retValue = result;
                });
            }
            catch (Exception ex)
            {
                // Any exception before the assignment leaves the envelope created above in place,
                // so only Message and Code are filled here.
                retValue.Message = ex.Message;
                retValue.Code = -1;
            }
            return retValue;
        }
    }
}
