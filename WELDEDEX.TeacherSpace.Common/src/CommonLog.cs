/*
 * Adapts the application's ILog interface to NLog. The constructor fetches one logger through
 * GetCurrentClassLogger, which names it after this class. The Info, Warn and Error overloads pass
 * the message, the format arguments or the exception straight to the matching NLog method.
 */
using System;
using WELDEDEX.TeacherSpace.Interface;

namespace WELDEDEX.TeacherSpace.Common
{
    public class CommonLog : ILog
    {
        /// <summary>
        /// Held per CommonLog instance; the Info, Warn and Error overloads all write through this
        /// one logger.
        /// </summary>
        private NLog.Logger logger;
        public CommonLog()
        {
            logger = NLog.LogManager.GetCurrentClassLogger();
        }

        public void Debug(string message)
        {

        }

        public void Debug(string message, params object[] args)
        {

        }

        public void Debug(Exception exception, string message)
        {

        }

        public void Error(System.Exception exception, string message)
        {
            logger.Error(exception, message);
        }

        /// <summary>
        /// args go to NLog as format parameters, so placeholders in message such as {0} are filled
        /// in by NLog, not here.
        /// </summary>
        public void Error(string message, params object[] args)
        {
            logger.Error(message, args);
        }

        public void Error(string message)
        {
            logger.Error(message);
        }

        public void Info(string message)
        {
            logger.Info(message);
        }

        public void Info(string message, params object[] args)
        {
            logger.Info(message, args);
        }

        public void Info(System.Exception exception, string message)
        {
            logger.Info(exception, message);
        }

        public void Warn(string message)
        {
            logger.Warn(message);
        }

        public void Warn(string message, params object[] args)
        {
            logger.Warn(message, args);
        }

        public void Warn(System.Exception exception, string message)
        {
            logger.Warn(exception, message);
        }
    }
}
