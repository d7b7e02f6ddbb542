/*
 * Sends audit requests to the audit web service as form fields signed with
 * SecurityConst.SecurityKey, and turns the replies into results. AuditingRes and
 * SetAllTextbookPagePass do their POST inside TaskEx.Run and return at once. They report only
 * through the static handlers, so subscribers must attach before the call. GetAllSideBarPagePass
 * instead blocks its caller and returns the parsed reply. A reply counts as success only when it
 * parses and its _APP_RESULT_OPT_CODE equals SUCCESS_CODE.
 */
using SELMELIO.Enums;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using lanvoto.reader.View;
using lanvoto.utility;
using lanvoto.utility.Paramter;
using System;
using System.Collections.Generic;
using SELMELIO.Logs;

namespace lanvoto.reader.Common
{
    internal class AuditingHelper
    {
        /// <summary>
        /// Result code in the reply body that marks success; both posting methods compare
        /// AuditRequestRoot._APP_RESULT_OPT_CODE against it.
        /// </summary>
        public static readonly int SUCCESS_CODE = 110;

        /// <summary>
        /// 审核结果回调Handler
        /// </summary>
        internal static System.EventHandler<AuditingEventArgs> AuditingResultEvnetHandler;

        /// <summary>
        /// 全部页面通过结果回调Handler
        /// </summary>
        internal static Action<bool, string> AuditingAllPagePassResultEvnetHandler;

        /// <summary>
        /// 提交审核
        /// </summary>
        internal static void AuditingRes(AuditModel auditingModel)
        {
            // The request, the parse and the callback all run inside this task, so any outcome
            // reaches callers only through AuditingResultEvnetHandler.
            TaskEx.Run(() =>
            {
                var list = new Dictionary<string, string>();
                // When TbId is empty, the textbook id is taken as the first 13 characters of
                // ObjectId. ObjectId must then hold at least 13 characters, otherwise Substring
                // throws before any result event is raised.
                list.Add("tb_id", string.IsNullOrEmpty(auditingModel.TbId)
                    ? auditingModel.ObjectId.Substring(0, 13)
                    : auditingModel.TbId);
                // Each object type decides which fields describe the target. Textbook and Subject
                // send the id with res_type 0 or 1 plus the page. PageInfo sends only the page,
                // and AllPage sends nothing beyond about_type. Resource sends the id with res_type
                // 2 and no page. An ObjectType that matches no case adds none of these fields.
                switch (auditingModel.ObjectType)
                {
                    case (int)AuditingObjectType.Textbook:
                        list.Add("res_id", auditingModel.ObjectId);
                        list.Add("res_type", "0");
                        list.Add("about_type", "2");
                        list.Add("page", auditingModel.PageNum.ToString());
                        break;
                    case (int)AuditingObjectType.Subject:
                        list.Add("res_id", auditingModel.ObjectId);
                        list.Add("res_type", "1");
                        list.Add("about_type", "2");
                        list.Add("page", auditingModel.PageNum.ToString());
                        break;
                    case (int)AuditingObjectType.PageInfo:
                        list.Add("page", auditingModel.PageNum.ToString());
                        list.Add("about_type", "1");
                        break;
                    case (int)AuditingObjectType.AllPage:
                        list.Add("about_type", "3");
                        break;
                    case (int)AuditingObjectType.Resource:
                        list.Add("res_id", auditingModel.ObjectId);
                        list.Add("res_type", "2");
                        list.Add("about_type", "2");
                        
                        break;
                }

                // State 2 attaches the remark text and the attachment path, and State 1 adds
                // state=1. Any other State adds neither.
                if (auditingModel.State == 2)
                {
                    list.Add("resume", auditingModel.AuditContent);
                    list.Add("attach_file_path", auditingModel.ImageFileUrl);
                }else if (auditingModel.State == 1)
                {
                    list.Add("state", "1");
                }

                list.Add("terminal_type", "0");
                // State 1 posts to the audit-result endpoint and every other State posts to the
                // question endpoint; both are appended to AuditHost.
                var jsonStr = HttpHelper.HttpPost(WebApiConstants.AuditHost +
                                                  (auditingModel.State == 1 ? WebApiConstants.SubAuditResult :
                                                      WebApiConstants.SubQuestionUrl), list, 
                    
                    skey: SecurityConst.SecurityKey);
                // An empty reply sets Msg "error" and ResultCode "0", and the event below still
                // fires.
                if (string.IsNullOrEmpty(jsonStr))
                {
                    auditingModel.Msg = "error";
                    auditingModel.ResultCode = "0";
                    LogHelper.Instance.Error("AuditingRes请求失败返回空值");
                }
                else
                {
                    var sucessModel = JsonHelper.Instance.JsonsDeserialize<AuditRequestRoot>(jsonStr);
                    // On success ResultCode becomes the literal "500110", otherwise "0", so
                    // subscribers can tell the outcome from ResultCode alone.
                    if (sucessModel != null && sucessModel._APP_RESULT_OPT_CODE == SUCCESS_CODE)
                    {
                        auditingModel.Msg = "ok";
                        auditingModel.ResultCode = "500110";
                    }
                    else
                    {
                        // If parsing returned null, the null-conditional yields null and the
                        // message ends with no code.
                        auditingModel.Msg = $"返回错误码:{sucessModel?._APP_RESULT_OPT_CODE}";
                        auditingModel.ResultCode = "0";
                    }
                }

                // The sender is null, and the AuditModel passed in is handed back, now carrying
                // Msg and ResultCode.
                AuditingResultEvnetHandler?.Invoke(null, new AuditingEventArgs(auditingModel));
            });
        }
        /// <summary>
        /// 文本页全部通过
        /// </summary>
        internal static void SetAllTextbookPagePass(string textbookId)
        {
            // As in AuditingRes, the POST runs in the background; the outcome is reported only
            // through AuditingAllPagePassResultEvnetHandler as a success flag plus a message for
            // the user.
            TaskEx.Run(() =>
            {
                var list = new Dictionary<string, string>();
                list.Add("tb_id", textbookId);
                list.Add("terminal_type", "0");
                var jsonStr = HttpHelper.HttpPost(WebApiConstants.AuditHost +
                                                  WebApiConstants.REVIEW_ALL_PAGE_PASS, list, skey: SecurityConst.SecurityKey);

                // On an empty reply the method reports failure and returns, so no parse is
                // attempted.
                if (string.IsNullOrEmpty(jsonStr))
                {
                   AuditingAllPagePassResultEvnetHandler?.Invoke(false, "操作失败，请重试");
                    return;
                }

                var sucessModel = JsonHelper.Instance.JsonsDeserialize<AuditRequestRoot>(jsonStr);
                if (sucessModel != null && sucessModel._APP_RESULT_OPT_CODE == SUCCESS_CODE)
                {
                    AuditingAllPagePassResultEvnetHandler?.Invoke(true, "操作成功");
                }
                else
                {
                    AuditingAllPagePassResultEvnetHandler?.Invoke(false, $"操作失败，返回错误码:{sucessModel?._APP_RESULT_OPT_CODE}");
                }
            });
        }

        /// <summary>
        /// 获取侧栏页审核信息
        /// </summary>
        internal static SideBarAuditDataRoot GetAllSideBarPagePass(string ChapterId)
        {
            // Stays null when the reply is empty, so callers must null-check the result.
            SideBarAuditDataRoot sideBarAuditData = null;
            var list = new Dictionary<string, string>();
            list.Add("chapter_id", ChapterId);
            list.Add("terminal_type", "0");
            // Unlike the two methods above, this POST runs on the caller's thread and no result
            // code is checked; callers read _APP_RESULT_OPT_CODE and the counts themselves.
            var jsonStr = HttpHelper.HttpPost(WebApiConstants.AuditHost +
                                              WebApiConstants.GET_TEXTBOOK_SIDEBAR_AUDIT_STATE, list, skey: SecurityConst.SecurityKey);
            if (!string.IsNullOrEmpty(jsonStr))
            {
                sideBarAuditData = JsonHelper.Instance.JsonsDeserialize<SideBarAuditDataRoot>(jsonStr);
            }
            return sideBarAuditData;
        }
    }
}
