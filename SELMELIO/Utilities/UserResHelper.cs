using System.Collections.Generic;
using SELMELIO.Data;
using SELMELIO.Models;

namespace SELMELIO.Utilities
{
    /// <summary>Finds user resources: those cached in memory (cloud ones) first, then the local table.</summary>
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

    /// <summary>Cloud drive requests of user resources.</summary>
    public static class UserResService
    {
        /// <summary>The cloud resource with this id; null when the request fails.</summary>
        public static RJCloudResourceModel GetResModel(string resId)
        {
            return new HttpProxy.AjaxHelper<RJCloudResourceModel>().Get("userres/getres?id=" + System.Uri.EscapeDataString(resId));
        }
    }
}
