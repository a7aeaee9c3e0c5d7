/*
 * Manages a local Java service by port: it reads netstat output to classify the port as Alive,
 * PortReleased or NotStarted, launches the service through an asynchronous batch file and stops it
 * by sending an exit message over a WebSocket. StartService and StopService both loop, calling
 * GetServiceStatus before and after each action and sleeping between attempts. Every public method
 * first passes the port through GetPort, so a port below 1 is replaced by OverridePort, read from
 * the config file at that moment.
 */
using MineVio.Infrastructure.Entities.Enums;
using MineVio.Infrastructure.Helpers;
using MineVio.Infrastructure.Interfaces;
using MineVio.ServiceLogic.Entities;
using MineVio.ServiceLogic.IBLL;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MineVio.ServiceLogic.BLL
{
    [Serializable]
    public class JavaServiceBLL: IJavaServiceBLL
    {
        /// <summary>
        /// The space after the port inside the quotes keeps findstr from matching longer ports: for
        /// 80 it searches ":80 ", which a line holding only ":8080 " does not contain.
        /// </summary>
        const string CHECK_SERVICE_STATUS_COMMAND = "netstat -ano|findstr \":{0} \"";

        /// <summary>
        /// Attempt limit shared by both loops: StartService tries up to six times, while
        /// StopService tries up to five because its loop runs only while the counter is below this
        /// value.
        /// </summary>
        const int TRY_COUNT = 6;

        IServiceConfigBLL configBLL;

        public JavaServiceBLL(IServiceConfigBLL configBLL)
        {
            this.configBLL = configBLL;
        }

        public ServiceStatus GetServiceStatus(int port)
        {
            ILogWrapper logger = Helper.GetLogger(this.GetType(), "GetServiceStatus");
            logger.DebugFormat("port: {0}", port);
            port = GetPort(port);
            string displayResult = Helper.ExecuteCommand(string.Format(CHECK_SERVICE_STATUS_COMMAND, port), "");

            if (Regex.IsMatch(displayResult, string.Format(@"127\.0\.0\.1:{0}\s+0\.0\.0\.0:0", port), RegexOptions.Multiline))
            {
                logger.DebugFormat("Service status is {0} in port {1}", ServiceStatus.Alive, port);
                return ServiceStatus.Alive;
            }
            if (Regex.IsMatch(displayResult, string.Format(@"127\.0\.0\.1:{0}", port)))
            {
                logger.DebugFormat("Service status is {0} in port {1}", ServiceStatus.PortReleased, port);
                return ServiceStatus.PortReleased;
            }
            logger.DebugFormat("Service status is {0} in port {1}", ServiceStatus.NotStarted, port);
            return ServiceStatus.NotStarted;
        }

        public bool StartService(int port)
        {
            ILogWrapper logger = Helper.GetLogger(this.GetType(), "StartService");
            port = GetPort(port);
            ServiceConfigEntity config = configBLL.GetConfig();
            // Declared outside the loop so the error log after it can report the counter, which is
            // seven once all six attempts fail.
            int i = 1;
            for (; i <= TRY_COUNT; i++)
            {
                logger.DebugFormat("try to start java service with port{0} {1} times.", port, i);
                // Checked before launching so that a service already listening is not started a
                // second time.
                if (GetServiceStatus(port) == ServiceStatus.Alive)
                {
                    return true;
                }
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("port", port.ToString());


                // Proxy arguments are added only when the proxy is enabled, the server name is not
                // blank and the port is positive; otherwise the batch file gets the port alone.
                if (config.EnableProxy && !String.IsNullOrWhiteSpace(config.ProxyServer) && config.ProxyPort > 0)
                {
                    parameters.Add("proxy.host",config.ProxyServer);
                    parameters.Add("proxy.port",config.ProxyPort.ToString());
                }

                // Returns without waiting, so the fixed ten-second sleep below is all the time the
                // service gets to open its port; six failed attempts add up to about 66 seconds of
                // sleeping.
                Helper.ExecuteAsyncBatFile(Helper.BAT_PATH_START,parameters);

                System.Threading.Thread.Sleep(10000);
                if (GetServiceStatus(port) == ServiceStatus.Alive)
                {
                    return true;
                }
                System.Threading.Thread.Sleep(1000);
            }
            logger.ErrorFormat("cannot start java service with port{0} after trying {1} times.", port, i);
            return false;
        }

        public bool StopService(int port)
        {
            ILogWrapper logger = Helper.GetLogger(this.GetType(), "StopService");
            port = GetPort(port);
            int i = 1;
            while(i < TRY_COUNT)
            {
                logger.DebugFormat("try to stop java service with port{0} {1} times.", port, i);
                ServiceStatus service_status = GetServiceStatus(port);
                // NotStarted and PortReleased both count as stopped, so the loop ends as soon as
                // nothing is listening on the port.
                if (service_status  == ServiceStatus.NotStarted
                    || service_status == ServiceStatus.PortReleased)
                {
                    return true;
                }
                // The result of Stop is ignored; success is judged only by the status read five
                // seconds later.
                Stop(port);
                System.Threading.Thread.Sleep(5000);
                service_status = GetServiceStatus(port);
                if(service_status == ServiceStatus.NotStarted
                    || service_status == ServiceStatus.PortReleased)
                {
                    logger.Info("stop wss success");
                    return true;
                }
                System.Threading.Thread.Sleep(1000);
                i += 1;
                logger.Info("stop wss fail, retrying " + i.ToString());
            }
            logger.ErrorFormat("cannot stop java service with port{0} after trying {1} times.", port, i);
            return false;
        }

        private bool Stop(int port)
        {
            ILogWrapper logger = Helper.GetLogger(this.GetType(), "Stop");
            string url = WebSocketHelper.GetWSSUrl(port);
            string local_url = WebSocketHelper.GetLocalWSSUrl(port);
            // The local URL replaces the first one only when the first fails its connection test
            // and the local one passes; if both fail, the first URL is still used.
            if (WebSocketHelper.TestConnection(url) == false)
            {
                if (WebSocketHelper.TestConnection(local_url))
                {
                    url = local_url;
                }
            }
            logger.Info("wss exit url: " + url);
            // Fixed JSON exit command, sent unchanged whatever the port.
            string message = "{\"method\":\"exit\",\"organization\":\"linux01\",\"workstationId\":\"0\",\"parameter\":[]}";
            try
            {
                WebSocketHelper.SendWSSMessage(url, message);
            }
            catch (Exception ex)
            {
                // A send failure is logged and turned into false instead of being thrown.
                logger.Error("Error when send wss message: " + ex.Message, ex);
                return false;
            }
            return true;
        }

        private bool StopViaBat(int port)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("port", GetPort(port).ToString());
            string result = Helper.ExecuteSyncBatFile(Helper.BAT_PATH_STOP, parameters);
            // Success is read from the batch output, which must contain the termination message
            // for some process id.
            return Regex.IsMatch(result, @"SUCCESS: The process with PID \d+ has been terminated.");
        }

        private int GetPort(int port)
        {
            // Zero or negative means the configured port, reread from the config file on each
            // call; a positive port is returned unchanged.
            if(port < 1)
            {
                port = configBLL.GetConfig().OverridePort;
            }
            return port;
        }
    }
}
