/*
 * Launches a locally installed reader program for a custom-scheme link, finding the program in the
 * registry under ClassesRoot. StartBookPlugIn turns away empty and http links and matches the link
 * against a fixed list of marker strings. For the first marker found, it reads the registered
 * command through getExePath or the Register helper, cuts that down to an executable path and
 * starts it with the whole link as its argument.
 */
using System;
using System.Diagnostics;

namespace WELDEDEX.TeacherSpace.Common.HelperCommon
{
    public class BookPlugIn
    {
        /// <summary>
        /// Static, so StartBookPlugIn and getExePath read through the same instance.
        /// </summary>
        public static Register register = new Register();
        /// <summary>
        /// Returns true when the link holds a known marker, even if no program is registered or the
        /// launch fails. Returns false for empty, http-prefixed or unrecognized links. findFile
        /// tells whether a program was found and started, and the two early returns leave it
        /// untouched.
        /// </summary>
        public static bool StartBookPlugIn(string url, ref bool findFile)
        {
            //判空
            if (url.IsNullOrEmpty())
            {
                return false;
            }
            //http链接
            if (url.IndexOf("http", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return false;
            }
            bool handledWeb = true;
            findFile = false;
            try
            {
                var pepweb = "weldedex-lantevan";
                bool lantevanStart = url.IndexOf(pepweb, StringComparison.OrdinalIgnoreCase) >= 0;
                var npepweb = "weldedex-npep";
                bool npepStart = url.IndexOf(npepweb, StringComparison.OrdinalIgnoreCase) >= 0;
                // The lantevan marker is tested first, so a link that holds both markers uses its
                // registration.
                if (lantevanStart || npepStart)
                {
                    var exePath = getExePath(lantevanStart ? pepweb : npepweb);
                    if (!string.IsNullOrWhiteSpace(exePath))
                    {
                        findFile = true;
                        // The registered command is cut at the first '%' to drop the argument
                        // placeholder; for example, C:\App\a.exe %1 gives C:\App\a.exe.
                        Process.Start(exePath.Split('%')[0].Trim(), url);
                    }

                }
                else if (url.IndexOf("zjyteachclient", StringComparison.OrdinalIgnoreCase) >= 0)
                {                   
                    var exePath = getExePath("zjyteachclient");
                    if (!string.IsNullOrWhiteSpace(exePath))
                    {
                        findFile = true;
                        // Takes the text inside the first pair of double quotes; for example,
                        // "C:\App\b.exe" "%1" gives C:\App\b.exe. A command with no quote makes
                        // index 1 throw, and the catch then sets findFile to false.
                        Process.Start(exePath.Split('"')[1].Trim(), url);
                    }

                }
                else if (url.IndexOf("bsebookreadplugin", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // This branch and the next pass the key's URL Protocol value unchanged as the
                    // program path, instead of its shell open command.
                    var exePath = register.ReadRegeditKey("URL Protocol", "BSEBookReadPlugin", RegDomain.ClassesRoot);
                    if (exePath != null)
                    {
                        findFile = true;
                        Process.Start(exePath.ToString(), url);
                    }
                }
                else if (url.IndexOf("fltrpebook", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var exePath= register.ReadRegeditKey("URL Protocol", "fltrpebook", RegDomain.ClassesRoot);
                    if (exePath != null)
                    {
                        findFile = true;
                        Process.Start(exePath.ToString(), url);
                    }
                }
                else if (url.IndexOf("jijiaobook", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var exePath = getExePath("jijiaobook");
                    if (!string.IsNullOrWhiteSpace(exePath))
                    {
                        findFile = true;
                        Process.Start(exePath.Split('"')[1].Trim(), url);
                    }
                }
                else
                {
                    handledWeb = false;
                }
            }
            catch (Exception ex)
            {
                // findFile may already be true when Process.Start throws, so it is reset here;
                // handledWeb stays true.
                findFile = false;
            }
            return handledWeb;
        }

        public static string getExePath(string flag)
        {
            // An empty value name asks for the key's default value, which is the command line
            // registered under flag\shell\open\command.
            var exePath = register.ReadRegeditKey("", flag + "\\shell\\open\\command", RegDomain.ClassesRoot);
            if (exePath == null)
            {
                return null;
            }

            return exePath.ToString();
        }


    }
}
