/*
 * Periodic job that waits until at least CheckJavaServiceStatusInterval minutes have passed since
 * its last check, then asks IJavaServiceBLL for the status of the configured port and restarts the
 * service if nothing is listening. The last-check time is kept in the instance, so the same object
 * must be reused across runs for the interval to hold.
 */
using MineVio.Infrastructure.Entities.Enums;
using MineVio.Infrastructure.Helpers;
using MineVio.Infrastructure.Interfaces;
using MineVio.ServiceLogic.Entities;
using MineVio.ServiceLogic.IBLL;
using System;

namespace MineVio.ServiceLogic.Jobs
{
    [Serializable]
    public class CheckJavaServiceJob : IJob
    {
        /* entities */
        DateTime dtRun;

        /* variables */
        ILogWrapper logger;

        /* BLL */
        IJavaServiceBLL javaserviceBLL;

        public CheckJavaServiceJob(IJavaServiceBLL javaserviceBLL)
        {
            // The clock starts at construction, so the first check comes one full interval after
            // the job is created, not on its first run.
            dtRun = DateTime.Now;
            this.logger = Helper.GetLogger(this.GetType(), "Run");
            this.javaserviceBLL = javaserviceBLL;
        }
        public void Run(ServiceConfigEntity config, DateTime now)
        {
            logger.DebugFormat("config: {0}, now: {1}, dtRun: {2}", config.ToString(), now, dtRun);
            if (config.CheckJavaServiceStatusInterval > 0)
            {
                // Elapsed time is measured with DateTime.Now, not the now argument. Example: with
                // an interval of 5 and creation at 10:00, a run at 10:04 does nothing and a run at
                // 10:05 checks.
                if ((DateTime.Now - dtRun).TotalMinutes >= config.CheckJavaServiceStatusInterval)
                {
                    try
                    {
                        logger.Info("check whether MineVioWorkstationService is still working...");
                        ServiceStatus status = javaserviceBLL.GetServiceStatus(config.OverridePort);
                        if (status == ServiceStatus.NotStarted || status == ServiceStatus.PortReleased)
                        {
                            logger.Info(" MineVioWorkstationService has been termined, try to restart it now..");
                            javaserviceBLL.StartService(config.OverridePort);
                        }
                        else
                        {
                            logger.Info(" MineVioWorkstationService works well");
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Fail to check MineVioWorkstationService status.", ex);
                    }

                    // Reset even after an exception, so a failed check waits a full interval
                    // before the next one.
                    dtRun = DateTime.Now;
                }
            }
        }
    }
}
