/*
 * Turns one HttpListenerRequest into a call on an ExecutingDispatch delegate. DispatchResources
 * chooses a route by searching the raw URL for a substring, checking openBook first, then
 * operation, then anything else, and reads the query values that route needs. For openBook, the
 * bookId value goes in the delegate's first slot. The other two routes put a single query value
 * there, pass null IDs, and pass page -1. ResponseQuerys walks every query key and hands pic, text
 * and all other keys to their own handlers.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Windows;
using lanvoto.sdkContext;
using IxneRix.action;
namespace IxneRix.action.httpserver {
    class RequestHelper {

        /// <summary>
        /// 请求到http服务器后，派发的接口处理者的委托格式
        /// </summary>
        /// <param name="msg"></param>
        public delegate void ExecutingDispatch(String msg, String resourceId, String userId, String clientId, int pageNumber);

        public Stream RequestStream { get; set; }
        public RequestHelper(HttpListenerRequest request) {
            this.request = request;
        }
        private HttpListenerRequest request;

        public void ExtracHeader() {

            // This only exposes the request body stream; nothing in this class reads from it.
            RequestStream = request.InputStream;
        }

        public void DispatchResources(ExecutingDispatch action) {
            String msg = request.RawUrl;
            /**  
               * 1.客户端请求打开教材
               * 参数说明：
               *    bookId: 教材编码
               *    sourceId: 教材唯一的资源ID
               *    pageNumber: 打开教材的页码，如果没有该参数，则打开教材的封面
               *    userId:教师端用户ID
               *    clientId: 教师端的渠道号 
               */
            try {
                // Contains searches the whole raw URL, path and query together. A URL that holds
                // openBook anywhere takes this route, even if it also holds operation.
                if (msg.Contains("openBook"))
                {
                    String bookId = request.QueryString["bookId"];
                    String resourceId = request.QueryString["sourceId"];
                    String userId = request.QueryString["userId"];
                    String clientId = request.QueryString["clientId"];
                    // A page of -1 means no page, so the cover opens. For example, a missing or
                    // empty pageNumber gives -1, ?pageNumber=12 gives 12, and ?pageNumber=abc
                    // gives -1. In that last case TryParse leaves 0 on failure, and the line below
                    // resets it to -1.
                    int pageNumber = -1;
                    if (msg.Contains("pageNumber"))
                    {
                        if ("".Equals(request.QueryString["pageNumber"]) || request.QueryString["pageNumber"] == null)
                        {
                            pageNumber = -1;
                        }
                        else
                        {
                            if (!int.TryParse(request.QueryString["pageNumber"], out pageNumber))
                            {
                                pageNumber = -1;
                            }
                        }
                    }
                    // With a null delegate, the parsed values are simply dropped.
                    if (action == null) {
                    }
                    else action(bookId, resourceId, userId, clientId, pageNumber);
                }
                else if (msg.Contains("operation"))
                {
                    /* 0.客户端请求关闭zjyz进程（如教师端退出打开教材键 || 登录教师端的账户/渠道不一致） 
                    * 参数说明：
                    *     action:关闭zjyz动作
                    */
                    String value = request.QueryString["action"];
                    if (action == null)
                    {
                    }
                    else action(value, null, null, null, -1);
                }
                else
                {
                    //debug
                    String value = request.QueryString["debug"];
                    if (action == null) {
                    }
                    else action(value, null, null, null, -1);

                }


            }catch(Exception exp) {
                // Every exception from parsing or from the delegate is caught here and not
                // rethrown, so DispatchResources always returns normally to its caller.
                string sssss = exp.ToString();
            }
        }

        public void ResponseQuerys() {
            NameValueCollection queryParameters = request.QueryString;
            foreach (string key in queryParameters.AllKeys) {
                // Each key is handled on its own. A key repeated in the query appears once in
                // AllKeys, and the indexer returns its values joined with commas.
                VarityQuerys(key, queryParameters[key]);
            }
        }
        private void VarityQuerys(string key, string value) {
            // Keys are matched case-sensitively, so a key such as PIC goes to Defaults.
            switch (key) {
                case "pic":
                    Pictures(value);
                    break;
                case "text":
                    Texts(value);
                    break;
                default:
                    Defaults(value);
                    break;
            }
        }
        private void Pictures(string id) {

        }
        private void Texts(string id) {

        }
        private void Defaults(string id) {

        }
    }
}
