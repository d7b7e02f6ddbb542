/*
 * Extension that turns an assembly's file location into the full path of its folder, returning
 * null when Location is null or empty, as it is for an assembly loaded from a byte array.
 */
using System.IO;
using System.Reflection;

namespace WELDEDEX.TeacherSpace.Common
{
    public static class AssemblyExtensions
    {
        /// <summary>
        /// 获取程序集目录,获取不到时返回null
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        public static string GetDirectoryPathOrNull(this Assembly assembly)
        {
            var location = assembly.Location;
            if (string.IsNullOrEmpty(location))
            {
                return null;
            }
            return new FileInfo(location).Directory?.FullName;
        }
    }
}
