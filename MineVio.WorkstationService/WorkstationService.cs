/*
 * Starts a Java service when the host starts, after folding an optional config.merge.json into the
 * stored configuration, and stops that service on Stop or Dispose. It uses the configured override
 * port in each case. The constructor gets the config, Java-service and job objects from a Unity
 * container that is loaded from the application's configuration file. RunJobs hands each job to
 * its own task, with one shared config and the caller's timestamp. Each public method logs
 * exceptions and does not rethrow them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MineVio.Infrastructure.Helpers;
using MineVio.Infrastructure.Interfaces;
using MineVio.ServiceInterface;
using MineVio.ServiceLogic.Entities;
using MineVio.ServiceLogic.IBLL;
using MineVio.ServiceLogic.Jobs;
using Unity;
using Microsoft.Practices.Unity.Configuration;

namespace MineVio
{
    [Serializable]
    public class WorkstationService: IService, IDisposable
    {
        private IJavaServiceBLL javaserviceBLL;
        private IServiceConfigBLL configBLL;
        [NonSerialized]
        private IUnityContainer container;

        /// <summary>
        /// Resolved once in the constructor and enumerated again by Count, Any and foreach on each
        /// RunJobs call.
        /// </summary>
        private IEnumerable<IJob> jobs;
        private DateTime dtRun = DateTime.Now;

        public WorkstationService()
        {
            // The using block disposes the container once the three resolutions finish; afterwards
            // only the objects stored in the fields are used.
            using (container = new UnityContainer())
            {
                container.LoadConfiguration();
                javaserviceBLL = container.Resolve<IJavaServiceBLL>();
                configBLL = container.Resolve<IServiceConfigBLL>();
                jobs = container.ResolveAll<IJob>();

                Helper.GetLogger(GetType(), "").Info("success to init WorkstationService.");
            }
        }
        public void RunJobs(DateTime now)
        {
            var log = Helper.GetLogger(GetType(), "RunJobs");
            log.InfoFormat("try to execute {0} jobs at {1} in async mode", jobs.Count(), now);
            try
            {
                // With no jobs registered, the config is never read.
                if (jobs.Any())
                {
                    // Read once per call and shared by every job. With three jobs, all three tasks
                    // see the same config object and the same now, and RunJobs returns as soon as
                    // the three tasks are queued.
                    var config= configBLL.GetConfig();
                    foreach (var job in jobs)
                    {
                        // Each job runs on its own task and is not awaited, so a job's failure is
                        // logged on that task; the catch below logs only setup failures.
                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                job.Run(config, now);
                            }
                            catch (Exception ex)
                            {
                                log.Error("Fail to execute job " + job.GetType().Name, ex);
                            }
                        });
                    }
                }

            }
            catch (Exception ex)
            {
                log.Error("Fail to execute jobs ", ex);
            }
        }
        public bool Start()
        {
            var log = Helper.GetLogger(GetType(), "Start");
            var result = false;
            log.Info("service is starting");
            ServiceConfigEntity config;

            // If the merge fails, the failure is logged and start-up goes on with the stored
            // config.
            try
            {
                config = configBLL.GetConfig();
                var configMergePath = Path.Combine(Helper.ServiceLocation, "config.merge.json");
                if (File.Exists(configMergePath))
                {
                    log.Info("Found the config.merge.json which need be merged to current config.json");
                    var configMerge = Helper.ReadJSON<ServiceConfigEntity>(configMergePath);
                    configBLL.MergeConfig(config, configMerge);
                    // Deleted only after MergeConfig returns, so a merge that throws leaves the
                    // file in place and it is tried again on the next Start.
                    File.Delete(configMergePath);
                }
            }
            catch (Exception ex)
            {
                log.Error("fail to merge config", ex);
            }
            try
            {
                // Read again so that the mode and port come from the configuration as it stands
                // after any merge.
                config = configBLL.GetConfig();
                log.InfoFormat("service-{0} is starting with the {1} mode.", Helper.GetFileVersion(this.GetType().Assembly.Location), config.UpgradeMode.ToString());
                // result stays false if anything in this block throws, and the "started" message
                // below is logged either way.
                result = javaserviceBLL.StartService(config.OverridePort);
            }
            catch (Exception ex)
            {
                log.Error("run into problem when starting", ex);
            }
            log.Info("service is started");

            return result;
        }

        /// <summary>
        /// Looks up OverridePort at call time, as Start does.
        /// </summary>
        public void Stop()
        {
            var log = Helper.GetLogger(GetType(), "Stop");
            log.Info("service is stopping");
            try
            {
                var config = configBLL.GetConfig();
                javaserviceBLL.StopService(config.OverridePort);
            }
            catch (Exception ex)
            {
                log.Error("fail to stop java service", ex);
            }
            log.Info("service is stopped");
        }
        /// <summary>
        /// Does the same work as Stop, so calling Stop and then Dispose calls StopService twice on
        /// the same port.
        /// </summary>
        public void Dispose()
        {
            var log = Helper.GetLogger(GetType(), "Dispose");
            log.Info("service is disposing");
            try
            {
                var config = configBLL.GetConfig();
                javaserviceBLL.StopService(config.OverridePort);
            }
            catch (Exception ex)
            {
                log.Error("fail to stop java service", ex);
            }
            log.Info("service is disposed");
        }
    }
}
