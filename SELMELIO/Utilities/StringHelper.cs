using System.Linq;

namespace SELMELIO.Utilities
{
    public static class StringHelper
    {
        /// <summary>
        /// True when a flag text holds the value: a number is read as bit flags, anything else as a
        /// list separated by ',', ';' or '|'.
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
