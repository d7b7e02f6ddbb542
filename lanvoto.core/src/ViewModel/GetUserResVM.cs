using SELMELIO.Data;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.Utilities;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace lanvoto.core.ViewModel
{
    /// <summary>
    /// 在线获取我的资源：从 cloudUrl 取用户的资源列表（Result "110" 为成功），写入本地库后返回本地列表；
    /// 取不到时返回本地列表
    /// </summary>
    public class GetUserResVM
    {
        public List<UserResourceModel> GetMyResList(MyResourceParamter paramter, UserResourceDataAccess access)
        {
            if (!string.IsNullOrEmpty(paramter?.cloudUrl))
            {
                try
                {
                    string url = string.Format("{0}{1}uid={2}&tmk={3}&xdid={4}&page={5}", paramter.cloudUrl,
                        paramter.cloudUrl.Contains("?") ? "&" : "?", Uri.EscapeDataString(paramter.uid ?? ""),
                        Uri.EscapeDataString(paramter.TMK ?? ""), Uri.EscapeDataString(paramter.XdId ?? ""), paramter.Page);
                    string json;
                    using (var client = new WebClient { Encoding = Encoding.UTF8 })
                        json = client.DownloadString(url);
                    var result = JsonHelper.Instance.JsonsDeserialize<UserResourceJsonModel>(json);
                    if (result != null && result.Result == "110" && result.UserResourcesList != null)
                    {
                        foreach (UserResourceModel item in result.UserResourcesList)
                            access.WriteUserResInfo(item);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error(ex);
                }
            }
            return access.GetMyUserResources();
        }
    }
}
