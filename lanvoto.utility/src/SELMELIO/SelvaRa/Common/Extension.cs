/*
 * Extends List<DeviceModel> with a lookup of a device by its DeviceIdentifier string; a null list
 * yields false.
 */
using SELMELIO.Models;
using System.Collections.Generic;

namespace SELMELIO.SelvaRa.Common
{
    public static class Extension
    {
        /// <summary>
        /// 设备列表扩展方法：判断列表是否已经包含指定的KEY。
        /// </summary>
        /// <param name="list"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool Contains(this List<DeviceModel> list, string key)
        {
            if (list == null)
            {
                return false;
            }
            // Matching uses ordinal string equality, and FindIndex gives -1 when nothing matches.
            int result = list.FindIndex(x => x.DeviceIdentifier == key);
            return result >= 0;
        }
    }
}
