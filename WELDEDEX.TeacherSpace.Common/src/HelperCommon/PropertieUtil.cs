/*
 * Reads and writes a flat key=value text file named cfg.txt, found relative to the process's
 * current directory, and maps it to and from a Hashtable. Load returns an empty table when the
 * file is absent and null when reading fails. Save rewrites the whole file from the table.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace WELDEDEX.TeacherSpace.Common.HelperCommon
{
    /// <summary>
    /// 配置文件类
    /// </summary>
    public class PropertieUtil
    {

        /// <summary>
        /// 读取配置文件(cfg.txt)
        /// </summary>
        public Hashtable Load()
        {
            Hashtable ht = new Hashtable(16);
            var fileName = "cfg.txt";
            if (!File.Exists(fileName))
            {
                return ht;
            }
            var cfg = "";

            try
            {
                cfg = System.IO.File.ReadAllText(fileName, Encoding.UTF8);
            }
            catch (Exception)
            {
                return null;
            }

            // Lines are split on '\n' only; the '\r' left by CRLF endings is removed by the Trim
            // calls below.
            var cfgs = cfg.Split('\n');
            string[] kvData = null;
            foreach (string s in cfgs)
            {
                if (s.Trim().Length == 0) //跳过空行
                {
                    continue;
                }
                // The split is limited to two parts, so values may contain '=': "url=a=b" gives
                // key "url" and value "a=b". A line without '=' maps its key to "". A repeated key
                // keeps its last value.
                kvData = s.Split(new[] { '=' }, 2);
                if (kvData.Length == 1)
                {
                    ht[kvData[0].Trim()] = "";
                }
                else if (kvData.Length == 2)
                {
                    ht[kvData[0].Trim()] = kvData[1].Trim();
                }
            }

            return ht;
        }

        /// <summary>
        /// 保存配置文件
        /// </summary>
        public bool Save(Hashtable ht)
        {
            var fileName = "cfg.txt";
            if (!System.IO.File.Exists(fileName))
            {
                // The file is created empty even when the table turns out to be null or empty. In
                // that case false is returned and an existing file keeps its contents.
                System.IO.File.WriteAllText(fileName, "");
            }
            if (ht == null || ht.Count == 0)
                return false;
            StringBuilder sb = new StringBuilder(ht.Count * 12);
            // Every key must be a string, or the foreach cast throws. Hashtable order is
            // unspecified, so the line order of the file is not preserved, and a null value is
            // written as an empty string.
            foreach (string key in ht.Keys)
            {
                sb.Append(key).Append('=').Append(ht[key]).Append(Environment.NewLine);
            }
            var data = sb.ToString();
            try
            {
                System.IO.File.WriteAllText(fileName, data, Encoding.UTF8);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
