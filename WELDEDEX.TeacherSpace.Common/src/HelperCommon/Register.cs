using Microsoft.Win32;

namespace WELDEDEX.TeacherSpace.Common.HelperCommon
{
    public enum RegDomain
    {
        ClassesRoot,
        LocalMachine
    }

    /// <summary>
    /// 读注册表
    /// </summary>
    public class Register
    {
        /// <summary>
        /// 读取 domain\subKey 下名为 name 的值（"" 为默认值），键或值不存在时返回 null
        /// </summary>
        public object ReadRegeditKey(string name, string subKey, RegDomain domain)
        {
            RegistryKey root = domain == RegDomain.LocalMachine ? Registry.LocalMachine : Registry.ClassesRoot;
            using (RegistryKey key = root.OpenSubKey(subKey))
            {
                return key?.GetValue(name);
            }
        }
    }
}
