/*
 * Appends log entries as plain text lines to one file, and the level is not written: every Debug,
 * Info, Warn, Error and Fatal overload ends in LogIt. LogIt builds a timestamped message line plus
 * the lines from FormatException and appends them in one call. The file is opened and closed on
 * each write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MineVio.Infrastructure.Interfaces;

namespace MineVio.Infrastructure.LoggerWrappers
{
    [Serializable]
    public class FileLogWrapper : ILogWrapper
    {
        /// <summary>
        /// Every entry goes to this file; File.AppendAllLines creates the file if it is missing,
        /// but not its directory.
        /// </summary>
        private string filePath;

        public FileLogWrapper(string filePath)
        {
            this.filePath = filePath;
        }

        /// <summary>
        /// Does nothing, because entries carry no logger name.
        /// </summary>
        public void SetName(string name)
        {

        }

        public void Debug(object message)
        {
            LogIt(message);
        }

        public void Debug(object message, Exception exception)
        {
            LogIt(message, exception);
        }

        public void DebugFormat(string format, params object[] args)
        {
            LogItFormat(format, args);
        }

        public void Error(object message)
        {
            LogIt(message);
        }

        public void Error(object message, Exception exception)
        {
            LogIt(message, exception);
        }

        public void ErrorFormat(string format, params object[] args)
        {
            LogItFormat(format, args);
        }

        public void Info(object message)
        {
            LogIt(message);
        }

        public void Info(object message, Exception exception)
        {
            LogIt(message, exception);
        }

        public void InfoFormat(string format, params object[] args)
        {
            LogItFormat(format, args);
        }

        public void Fatal(object message)
        {
            LogIt(message);
        }

        public void Fatal(object message, Exception exception)
        {
            LogIt(message, exception);
            
        }

        public void FatalFormat(string format, params object[] args)
        {
            LogIt(string.Format(format, args));
        }

        public void Warn(object message)
        {
            LogIt(message);
        }

        public void Warn(object message, Exception exception)
        {
            LogIt(message, exception);
        }

        public void WarnFormat(string format, params object[] args)
        {
            LogIt(string.Format(format, args));
        }

        /// <summary>
        /// Builds the whole entry in memory, then appends it with one File.AppendAllLines call. A
        /// null text skips the timestamp line, so Debug(null, ex) writes only exception lines. If
        /// both are null, an empty list is appended, which still creates the file. Example:
        /// Info("started") writes one line: the local time as yyyy-MM-dd HH:mm:ss, a space, then
        /// started.
        /// </summary>
        private void LogIt(object text , Exception ex)
        {
            List<string> lines = new List<string>();
            if (text != null)
            {
                lines.Add(string.Format("{0} {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), text.ToString()));
            }
           lines.AddRange(FormatException(ex));
            File.AppendAllLines(filePath,lines);
        }

        private void LogIt(object text)
        {
            LogIt(text, null);
        }

         

        private void LogItFormat(string format, params object[] args)
        {
            LogIt(string.Format(format, args));
        }

        /// <summary>
        /// Flattens the exception chain recursively into three lines per exception (message,
        /// source, stack trace), outer exception first. An exception with one inner exception
        /// yields six lines. Null yields an empty list, which ends the recursion.
        /// </summary>
        private List<string> FormatException(Exception ex)
        {
            List<string> lines = new List<string>();
            if (ex != null)
            {
                lines.Add(ex.Message);
                lines.Add(ex.Source);
                lines.Add(ex.StackTrace);
                lines.AddRange(FormatException(ex.InnerException));
            }
           return lines;
        }
    }
}
