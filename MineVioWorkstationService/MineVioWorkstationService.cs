/*
 * Hosts the workstation Windows service: a 60-second timer either runs a scheduled auto-upgrade or
 * hands the current time to an `IService` loaded through `Helper`. `OnStart` can upgrade first and
 * then starts the loaded service. `AutoUpgrade` rolls back to the local version when the service
 * fails to start after a successful upgrade. Configuration is re-read from `Helper` on each start
 * and each tick, and `Helper.IsUpgradeInProgress` is the shared flag that suspends job runs.
 */
using MineVio.Infrastructure.Entities;
using MineVio.Infrastructure.Entities.Enums;
using MineVio.Infrastructure.Helpers;
using MineVio.Infrastructure.Interfaces;
using MineVio.ServiceInterface;
using System;
using System.ComponentModel;
using System.Globalization;
using System.ServiceProcess;
using System.Timers;

namespace MineVio
{
    public class MineVioWorkstationService : ServiceBase
    {
        /// <summary>
        /// Started in the constructor, so ticks begin when the service object is created rather
        /// than in `OnStart`. `Elapsed` fires on a thread-pool thread.
        /// </summary>
        private Timer timer;
        private ILogWrapper logger;
        private IContainer components = null;
        private System.Windows.Forms.Timer timer1;

        public MineVioWorkstationService()
        {
            InitializeComponent();

            try
            {
                this.timer = new Timer();
                // One tick per minute gives the `HH:mm` comparison in `Timer_Elapsed` one chance
                // per day to match `AutoUpgradeTime`.
                this.timer.Interval = 60000; // 60 seconds
                this.timer.Elapsed += new ElapsedEventHandler(this.Timer_Elapsed);
                this.timer.Start();

                this.logger = Helper.GetLogger(this.GetType(), "MineVioWorkstationService");
            }
            catch (Exception)
            {
                // no to anything here
            }
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                var config = Helper.GetConfig();
                // Upgrading at start needs both auto mode and the start flag; otherwise the
                // service is started as-is.
                if (config.UpgradeMode == UpgradeMode.Auto && config.IsAutoUpgradeWhenStarting)
                {
                    this.AutoUpgrade(config);
                }
                else
                {
                    this.StartService();
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the service control manager still sees `OnStart`
                // return normally.
                this.logger.Error("Fail to start service", ex);
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Captured once so the upgrade-time check and `RunJobs` use the same instant.
            var now = DateTime.Now;
            // Read on every tick, so changes to upgrade mode or time apply without a restart.
            var config = Helper.GetConfig();

            if (Helper.IsUpgradeInProgress)
            {
                this.logger.Info("won't execute job since upgrade is in progress.");
                return;
            }

            // auto upgrade
            if (config.UpgradeMode == UpgradeMode.Auto && now.ToString("HH:mm", CultureInfo.InvariantCulture) == config.AutoUpgradeTime)
            {
                // Matches only when the zero-padded 24-hour time equals the configured text
                // exactly. For example, 14:05 formats as "14:05", while a setting of "2:05" never
                // matches. On the matching minute, jobs are skipped.
                logger.Info("execute upgrade as schedule at " + config.AutoUpgradeTime);

                try
                {
                    this.AutoUpgrade(config);
                }
                catch (Exception ex)
                {
                    this.logger.Error("fail to upgrade", ex);
                }
            }
            else // run jobs.
            {
                // A fresh service is loaded each tick. When loading fails, `GetService` has
                // already logged the error and the tick does nothing.
                var service = this.GetService();
                if (service != null)
                {
                    try
                    {
                        service.RunJobs(now);
                    }
                    catch (Exception ex)
                    {
                        this.logger.Error("fail to run jobs", ex);
                    }
                }
            }
        }

        protected override void OnStop()
        {
            try
            {
                Helper.DisposeServices();
            }
            catch (Exception ex)
            {
                this.logger.Error("fail to stop java service", ex);
            }
        }

        /// <summary>
        /// `upgraded` stays false if `Helper.AutoUpgrade` throws, and a start is still attempted. A
        /// rollback followed by a second start happens only when the upgrade reported success and
        /// the first start returned false.
        /// </summary>
        private void AutoUpgrade(ConfigEntity config)
        {
            var upgraded = false;

            try
            {
                upgraded = Helper.AutoUpgrade(config);
            }
            catch(Exception ex)
            {
                this.logger.Error("fail to auto ugprade", ex);
            }

            // roll back
            if (!this.StartService() && upgraded)
            {
                // Re-read so `RollBack` receives the `LocalVersion` recorded after the upgrade,
                // not the value in the caller's copy.
                config = Helper.GetConfig(); // HACK: need to refresh LocalVersion
                try
                {
                    Helper.RollBack(config.LocalVersion);
                    this.StartService();
                }
                catch (Exception ex)
                {
                    this.logger.Error("fail to roll back", ex);
                }
            }
        }

        private IService GetService()
        {
            IService service = null;
            try
            {
                // Load errors are logged and turned into a null result, which callers treat as "no
                // service".
                service = Helper.LoadService<IService>();
            }
            catch (Exception ex)
            {
                this.logger.Error("fail to load service", ex);
            }

            return service;
        }

        /// <summary>
        /// Returns false when no service could be loaded, which `AutoUpgrade` counts as a failed
        /// start and may trigger a rollback.
        /// </summary>
        private bool StartService()
        {
            var service = this.GetService();
            if (service != null)
            {
                this.logger.Info("try to start service");
                return service.Start();
            }

            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the name the service reports to the service control manager.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // MineVioWorkstationService
            // 
            this.ServiceName = "MineVioWorkstationService";
        }
    }
}
