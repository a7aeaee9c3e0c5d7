using System.ServiceProcess;

namespace MineVio
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun = new ServiceBase[] { new MineVioWorkstationService() };
            // Blocks until stopped; needs launch by the Service Control Manager.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
