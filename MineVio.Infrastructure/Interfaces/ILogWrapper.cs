#region Usings

using System;

#endregion

namespace MineVio.Infrastructure.Interfaces
{
    /// <summary>
    ///     Tool agnostic interface class whcih represents a cinvenient exposure of logging for client application
    /// </summary>
    public interface ILogWrapper
    {
        /// <summary>
        ///     Sets the name of current logger instance
        /// </summary>
        /// <param name="name"></param>
        void SetName(string name);

        /// <summary>
        ///     log message at Debuf level
        /// </summary>
        /// <param name="message"></param>
        void Debug(object message);

        /// <summary>
        ///     log message at Debug level with exception
        /// </summary>
        /// <param name="message"></param>
        /// <param name="exception"></param>
        void Debug(object message, Exception exception);

        /// <summary>
        ///     log message at Debug level supporting format string
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        void DebugFormat(string format, params object[] args);

        /// <summary>
        ///     logs message at Error level
        /// </summary>
        /// <param name="message"></param>
        void Error(object message);

        /// <summary>
        ///     log message at Error level with exception
        /// </summary>
        /// <param name="message"></param>
        /// <param name="exception"></param>
        void Error(object message, Exception exception);

        /// <summary>
        ///     log message at Error level supporting format string
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        void ErrorFormat(string format, params object[] args);

        /// <summary>
        ///     logs message a  Fatal level
        /// </summary>
        /// <param name="message"></param>
        void Fatal(object message);

        /// <summary>
        ///     logs message at Fatal level with exception
        /// </summary>
        /// <param name="message"></param>
        /// <param name="exception"></param>
        void Fatal(object message, Exception exception);

        /// <summary>
        ///     logs message at Fatal level supporting formt string
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        void FatalFormat(string format, params object[] args);

        /// <summary>
        ///     log message at info level
        /// </summary>
        /// <param name="message"></param>
        void Info(object message);

        /// <summary>
        ///     log message at info level with exception
        /// </summary>
        /// <param name="message"></param>
        /// <param name="exception"></param>
        void Info(object message, Exception exception);

        /// <summary>
        ///     log message at info lvel supporting format string
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        void InfoFormat(string format, params object[] args);

        /// <summary>
        ///     log message at warn level
        /// </summary>
        /// <param name="message"></param>
        void Warn(object message);

        /// <summary>
        ///     logs message at warn level with exptiom
        /// </summary>
        /// <param name="message"></param>
        /// <param name="exception"></param>
        void Warn(object message, Exception exception);

        /// <summary>
        ///     log message at warn level supporting format string
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        void WarnFormat(string format, params object[] args);
    }
}
