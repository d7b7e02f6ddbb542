using SELMELIO.Models;
using System.Collections.Generic;

namespace lanvoto.core.Comparer
{
    /// <summary>
    /// 用户资源比较
    /// </summary>
    public class UserResourceComparer : IEqualityComparer<UserResourceModel>
    {
        /// <summary>
        /// 比较两个用户资源是否相等
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public bool Equals(UserResourceModel x, UserResourceModel y)
        {
            return x.path == y.path;
        }

        /// <summary>
        /// 获取要给用户资源对象对应的Hash值
        /// </summary>
        /// <param name="userResMdl"></param>
        /// <returns></returns>
        public int GetHashCode(UserResourceModel userResMdl)
        {
            return userResMdl.path == null ? 0 : userResMdl.path.GetHashCode();
        }
    }
}
