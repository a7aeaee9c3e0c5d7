/*
 * Builds a Unity container from the application configuration, sets up log4net logging, resolves
 * two business-logic services and hands them with a logger to the Setup form, whose message loop
 * runs until the form closes.
 */
using MineVio.Infrastructure.Helpers;
using MineVio.Infrastructure.Interfaces;
using System;
using System.Windows.Forms;
using Unity;
using Microsoft.Practices.Unity.Configuration;
using MineVio.ServiceLogic.IBLL;

namespace MineVio
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var container = new UnityContainer();
            // The interface mappings used by the Resolve calls below come from this configuration.
            container.LoadConfiguration();
            // Logging is configured before the logger is fetched.
            log4net.Config.XmlConfigurator.Configure();
            ILogWrapper log = Helper.GetLogger("ConfigurationUI", "Main");
            var javaServiceBll = container.Resolve<IJavaServiceBLL>();
            var serviceConfigBll = container.Resolve<IServiceConfigBLL>();
            Application.Run(new Setup(log, javaServiceBll, serviceConfigBll));
        }
    }

}
