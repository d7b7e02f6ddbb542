using System.Collections.Generic;
using SELMELIO.Data;
using SELMELIO.Models;

namespace SELMELIO.Utilities
{
    /// <summary>查找用户资源：先找内存中缓存的（云端资源），再找本地表</summary>
    public static class UserResHelper
    {
        private static readonly Dictionary<string, UserResourceModel> mCache = new Dictionary<string, UserResourceModel>();

        public static void CacheUserRes(UserResourceModel model, string id)
        {
            mCache[id] = model;
        }

        public static UserResourceModel GetUserResourceById(string resId)
        {
            UserResourceModel model;
            if (resId != null && mCache.TryGetValue(resId, out model))
            {
                return model;
            }
            return new UserResourceDataAccess().GetUserResourcesById(resId);
        }

        public static UserResourceModel GetUserResourceById(string folderAndResId, string resId)
        {
            UserResourceModel model;
            if (folderAndResId != null && mCache.TryGetValue(folderAndResId, out model))
            {
                return model;
            }
            return GetUserResourceById(resId);
        }
    }

    /// <summary>用户资源的云盘请求</summary>
    public static class UserResService
    {
        /// <summary>该id的云端资源；请求失败时为null</summary>
        public static RJCloudResourceModel GetResModel(string resId)
        {
            return new HttpProxy.AjaxHelper<RJCloudResourceModel>().Get("userres/getres?id=" + System.Uri.EscapeDataString(resId));
        }
    }
}
