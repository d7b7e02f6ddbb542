/*
 * Fetches a book catalog configuration by catalog id through the REST client inherited from
 * RequestService. A response whose Code is not 0 becomes an exception. Any failure is reported to
 * the auditing store and the log, and the method returns null instead of throwing, so callers must
 * check for null.
 */
using EVDEVAN.TeacherSpace.Application;
using System;
using System.Threading.Tasks;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Common;
using RestSharp;
using WELDEDEX.TeacherSpace.Interface;
using WELDEDEX.TeacherSpace.Core;

namespace WELDEDEX.TeacherSpace.Application
{
    public class BookService : RequestService, IBookService
    {
        ILog _log;
        IAuditingStoreService _auditingStoreService;
        public BookService(ILog log, IAuditingStoreService auditingStoreService)
        {
            _log = log;
            _auditingStoreService = auditingStoreService;
        }
        public async Task<LantevanBookConf> GetConfBookCatalogById(string catalogId)
        {
            try{
                var request = new RestRequest("/api/conf/api/v1/book/getConfBookCatalogById");                
                request.AddParameter("catalogId", catalogId);
                var result = await restClient.GetAsync<ResponseResult<LantevanBookConf>>(request).ConfigureAwait(false);
                if (result.Code != 0)
                    throw new Exception(result.Message);
                
                return result.Result;
            }catch(Exception ex){
                // The catalog id is passed as context to the auditing store, and a null id is
                // logged as an empty string.
                _auditingStoreService.SaveErrorAsync(ex, "获取章节信息出错", " "+catalogId, "");
				_log.Error(ex, catalogId ?? "");
            }
            return null;
        }

    }
} 
