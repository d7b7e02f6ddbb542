/*
 * Forwards textbook package paths to a new ImportTbManager, together with the caller's
 * background-worker arguments and UI callbacks, through a single shared instance.
 */
using SELMELIO.SelvaRa.PackPorts;
using SELMELIO.Utilities;
using System;
using System.ComponentModel;

namespace lanvoto.transfer.Common
{
    /// <summary>
    /// 导入帮助器
    /// </summary>
    public class ImportHelper
    {
        /// <summary>
        /// ImportHelper单例
        /// </summary>
        private static readonly ImportHelper importHelper = new ImportHelper();

        /// <summary>
        /// ImportHelper单例
        /// </summary>
        public static ImportHelper Instance
        {
            get
            {
                return importHelper;
            }
        }

        /// <summary>
        /// 导入课本
        /// </summary>
        /// <param name="strFilePaths">需要导入的课本文件路径</param>
        /// <param name="doWorkEventArgs">后台消息机制</param>
        public void InportBook(string[] strFilePaths,
                               DoWorkEventArgs doWorkEventArgs = null,
                               ShowQuestionMessgae showQuestionMessage = null,
                               System.EventHandler<StringEventArg> showCurrentImportFilePath = null,
                               AddMyTextBook addMyTextBookCallback = null,
                               SetProcessValue setImportProgressValueCallBack = null)
        {
            // A fresh manager is built per call, so callbacks from one import do not carry over. A
            // null worker argument is replaced by an empty DoWorkEventArgs so the manager always
            // has one.
            var manager = new ImportTbManager
            {
                DoWorkerArg = doWorkEventArgs ?? new DoWorkEventArgs(null),
                ShowQuestionMessgaeCallBack = showQuestionMessage,
                AddMyTextBookCallBack = addMyTextBookCallback,
                SetProcessValueCallBack = setImportProgressValueCallBack,
                ShowCurrentTitleHandler = showCurrentImportFilePath
            };
            // Runs the import on the calling thread and returns when ImportBook does.
            manager.ImportBook(strFilePaths);
        }
    }
}
