/*
 * Forwards each log call to log4net, which is configured from an XML file when the wrapper is
 * built. Calls go to a logger named by a field that SetName can change. Every method fetches the
 * logger for the current name through LogManager.GetLogger at call time, so a SetName takes effect
 * on the next call. log4net returns the same logger instance for a given name.
 */
using System;
using MineVio.Infrastructure.Interfaces;
using MineVio.Infrastructure.Helpers;

namespace MineVio.Infrastructure.LoggerWrappers
{
    [Serializable]
    public class Log4NetWrapper : ILogWrapper
    {
        /// <summary>
        /// Takes the config path from Helper.LOG4NET_CONFIG_PATH and chains to the path
        /// constructor, so each instance configures log4net once.
        /// </summary>
        public Log4NetWrapper() : this(Helper.LOG4NET_CONFIG_PATH)
        {
            
        }
        /// <summary>
        /// Fallback logger name. The initializer runs before either constructor body, and SetName
        /// restores this value for null or empty input.
        /// </summary>
        private string name = "ANWorkstationService";

        /// <summary>
        /// XmlConfigurator.Configure acts on log4net's repository as a whole, so building another
        /// wrapper reconfigures logging for every wrapper.
        /// </summary>
        public Log4NetWrapper(string path)
        {
            log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo(path));
        }
        
        public void SetName(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                this.name = name;
            }
            else
            {
                this.name = "ANWorkstationService";
            }
        }

        public void Debug(object message)
        {
            log4net.LogManager.GetLogger(name).Debug(message);
        }

        public void Debug(object message, Exception exception)
        {
            log4net.LogManager.GetLogger(name).Debug(message, exception);
        }

        /// <summary>
        /// The Format variants leave the formatting to log4net, which uses string.Format
        /// placeholders such as {0}.
        /// </summary>
        public void DebugFormat(string format, params object[] args)
        {
            log4net.LogManager.GetLogger(name).DebugFormat(format, args);
        }

        public void Error(object message)
        {
            log4net.LogManager.GetLogger(name).Error(message);
        }

        public void Error(object message, Exception exception)
        {
            log4net.LogManager.GetLogger(name).Error(message, exception);
        }

        public void ErrorFormat(string format, params object[] args)
        {
            log4net.LogManager.GetLogger(name).ErrorFormat(format, args);
        }

        public void Info(object message)
        {
            log4net.LogManager.GetLogger(name).Info(message);
        }

        public void Info(object message, Exception exception)
        {
            log4net.LogManager.GetLogger(name).Info(message, exception);
        }

        public void InfoFormat(string format, params object[] args)
        {
            log4net.LogManager.GetLogger(name).InfoFormat(format, args);
        }

        public void Fatal(object message)
        {
            log4net.LogManager.GetLogger(name).Fatal(message);
        }

        public void Fatal(object message, Exception exception)
        {
            log4net.LogManager.GetLogger(name).Fatal(message, exception);
        }

        public void FatalFormat(string format, params object[] args)
        {
            log4net.LogManager.GetLogger(name).FatalFormat(format, args);
        }

        public void Warn(object message)
        {
            log4net.LogManager.GetLogger(name).Warn(message);

        }

        public void Warn(object message, Exception exception)
        {
            log4net.LogManager.GetLogger(name).Warn(message, exception);
        }

        public void WarnFormat(string format, params object[] args)
        {
            log4net.LogManager.GetLogger(name).WarnFormat(format, args);
        }
    }
}
