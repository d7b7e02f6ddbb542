using System.Linq;

namespace SELMELIO.Utilities
{
    public static class StringHelper
    {
        /// <summary>
        /// 标记文本含有该值时为true：数字按位标记判断，其他按','、';'或'|'分隔的列表判断
        /// </summary>
        public static bool IsContain(string flags, int value)
        {
            if (string.IsNullOrWhiteSpace(flags))
            {
                return false;
            }
            if (int.TryParse(flags.Trim(), out int bits))
            {
                return value != 0 && (bits & value) == value;
            }
            return flags.Split(',', ';', '|').Any(p => int.TryParse(p.Trim(), out int v) && v == value);
        }
    }
}
