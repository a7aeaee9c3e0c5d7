/*
 * Installer class picked up by installation tooling through `RunInstaller`. It registers the
 * service as a delayed automatic LocalSystem service named after the assembly title. Install
 * order: `BeforeInstall` stops a running copy without waiting; `AfterInstall` installs the
 * certificate, adds a loopback hosts entry and sets folder permissions; `Commit` writes proxy
 * settings into the existing config and starts the service. Uninstall stops the service with a
 * wait, removes the hosts entry and deletes runtime folders and files. Every step writes to one
 * static file logger at `install.log` under `InstallLocation`.
 */
using MineVio.Infrastructure.Entities;
using MineVio.Infrastructure.Entities.Enums;
using MineVio.Infrastructure.Helpers;
using MineVio.Infrastructure.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.ServiceProcess;
using System.Threading;

namespace MineVio
{
    [System.ComponentModel.RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Runs the service as LocalSystem, with no username or password.
        /// </summary>
        private ServiceProcessInstaller serviceProcessInstaller1;
        /// <summary>
        /// Its `ServiceName` is what `StopService` and `StartService` use to find the installed
        /// service.
        /// </summary>
        private ServiceInstaller serviceInstaller1;

        // HACK: File will be deleted when uninstall is finished. This is a workaround.
        private static ILogWrapper logger = Helper.GetLogger(Helper.LoggerType.File, Path.Combine(Helper.InstallLocation, "install.log"));
        /// <summary>
        /// `initService` must run after `InitializeComponent`, because it overwrites the designer's
        /// fixed names with product-derived ones.
        /// </summary>
        public ProjectInstaller()
        {
            InitializeComponent();
            initService();
        }

        private void initService()
        {
            // For example, a title of "Foo BarWorkstationService" gives ProductName "Foo Bar",
            // display text "Foo Bar Workstation Service" and service name
            // "FooBarWorkstationService".
            var description = $"{ProductName} Workstation Service";
            this.serviceInstaller1.Description = description;
            this.serviceInstaller1.DisplayName = description;
            this.serviceInstaller1.ServiceName = $"{ProductName.Replace(" ", "")}WorkstationService";
        }

        public static string ProductName
        {
            get
            {
                // Requires an `AssemblyTitle` attribute on the assembly. A title of exactly
                // "WorkstationService" leaves an empty string and falls back to "MineVio".
                var productName = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title.Replace("WorkstationService", "");
                if (string.IsNullOrEmpty(productName)) productName = "MineVio";
                return productName;
            }
        }


        private static readonly string STR_USERS = "Users";

        private static readonly string STR_WSS = "WSS";

        private void serviceInstaller1_BeforeInstall(object sender, InstallEventArgs e)
        {
            logger.Info("****** BeforeInstall begin");
            // A wait of 0 stops a running copy and returns at once, so installation continues
            // immediately.
            this.StopService(0);
            logger.Info("****** BeforeInstall end");
        }

        private void serviceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {
            logger.Info("****** AfterInstall begin");
            // The helpers receive the install logger, so their output also lands in `install.log`.
            Helper.InstallCertificate(Path.Combine(Helper.ServiceLocation, Helper.CERT_FILE_NAME), logger);
            // Maps the host name to loopback. `BeforeUninstall` removes the same host/address
            // pair, so the two calls must stay in sync.
            Helper.AddHostFile("wss.vendor.example", "127.0.0.1", logger);
            HandleUAC();
            logger.Info("****** AfterInstall end");
        }

        private void HandleUAC()
        {
            logger.Info("****** Handle UAC begin");

            HashSet<string> userGroups;
            try
            {
                // If local groups cannot be listed, every permission step below is skipped.
                userGroups = UACHelper.GetAllUserGroupLocal();
            }
            catch (Exception ex)
            {
                logger.Error("Error in calling GetAllUserGroupLocal" + ex.Message, ex);
                return;
            }

            // grant permission for user group: Users
            if (!userGroups.Contains(STR_USERS))
            {
                // A missing Users group is only logged; the WSS steps still run.
                logger.Error("Customer OS NOT has the built-in user group: " + STR_USERS);
            }
            else
            {
                try
                {
                    // Users get read-and-execute on the service folder.
                    UACHelper.GrantPermissionToUserGroupOnFolder(Helper.ServiceLocation, STR_USERS, FileSystemRights.ReadAndExecute);
                    logger.Info("Success to grant permission for user group: " + STR_USERS);
                }
                catch (Exception ex)
                {
                    logger.Error("Error happen during granting permission for user group: " + STR_USERS, ex);
                }
            }

            // create user group: WSS
            var userGroupCreated = false;
            // The group list is a snapshot taken before creation, so `userGroupCreated` records a
            // group added here.
            if (!userGroups.Contains(STR_WSS))
            {
                try
                {
                    UACHelper.AddUserGroupLocal(STR_WSS, "User Group For Workstation Service");
                    logger.Info("Success to create user group: " + STR_WSS);
                    userGroupCreated = true;
                }
                catch (Exception ex)
                {
                    logger.Error("Error happen during create user group: " + STR_WSS, ex);
                }
            }

            // grant permission for user group: WSS
            if (userGroupCreated || userGroups.Contains(STR_WSS))
            {
                try
                {
                    // WSS gets full control. This runs when the group already existed or was just
                    // created, and is skipped if creation failed.
                    UACHelper.GrantPermissionToUserGroupOnFolder(Helper.ServiceLocation, STR_WSS, FileSystemRights.FullControl);
                    logger.Info("Success to grant permission for user group: " + STR_WSS);
                }
                catch (Exception ex)
                {
                    logger.Error("Error happen during granting permission for user group: " + STR_WSS, ex);
                }
            }

            logger.Info("****** Handle UAC end");
        }

        /// <summary>
        /// Adds a full-control allow rule for the group on the service folder. Container and object
        /// inheritance carry the rule to subfolders and files. `modified` reports whether the ACL
        /// changed, and `SetAccessControl` writes it back. Errors are only logged.
        /// </summary>
        void assignModifyPermissionToUserGroup(string userGroupName)
        {
            try
            {
                var di = new DirectoryInfo(Helper.ServiceLocation);
                var ds = di.GetAccessControl(AccessControlSections.All);
                var inheritanceFlags = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;

                var accessRule = new FileSystemAccessRule(userGroupName, FileSystemRights.FullControl, inheritanceFlags, PropagationFlags.None, AccessControlType.Allow);
                bool modified = false;
                ds.ModifyAccessRule(AccessControlModification.Add, accessRule, out modified);

                di.SetAccessControl(ds);
                logger.Info("Assign permission if success: " + modified);
            }
            catch (Exception ex)
            {
                logger.Error("****** Assign permission fail", ex);
            }
        }

        /// <summary>
        /// The config is updated before the service starts, so the service's `OnStart` reads the
        /// saved proxy values.
        /// </summary>
        public override void Commit(IDictionary savedState)
        {
            logger.Info("****** Commit begin");
            base.Commit(savedState);
            this.UpdateConfig();
            this.StartService();
            logger.Info("****** Commit end");
        }

        private void serviceInstaller1_BeforeUninstall(object sender, InstallEventArgs e)
        {
            logger.Info("****** BeforeUninstall begin");
            // Uses the default 10-second wait so the process can release its files before the
            // folders are deleted.
            this.StopService();
            Helper.RemoveHostFile("wss.vendor.example", "127.0.0.1", logger);
            this.DeleteFilesWhenUninstall();
        }

        /// <summary>
        /// Acts only when the service is `Running`, then sleeps a fixed `waitFor` seconds instead
        /// of polling its status; 0 skips the sleep. Errors, such as the service not being
        /// installed, are logged and swallowed.
        /// </summary>
        private void StopService(int waitFor = 10)
        {
            try
            {
                using (ServiceController sc = new ServiceController(serviceInstaller1.ServiceName))
                {
                    logger.Info("stop service...");
                    if (sc.Status == ServiceControllerStatus.Running)
                    {
                        sc.Stop();
                        if (waitFor > 0)
                        {
                            logger.Info("sleep 10 seconds for waiting for stopping...");
                            Thread.Sleep(waitFor * 1000);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("fail to stop service.", ex);
            }
        }

        private void StartService()
        {
            try
            {
                using (ServiceController sc = new ServiceController(serviceInstaller1.ServiceName))
                {
                    logger.Info("start service...");
                    // Only a `Stopped` service is started; pending or running states are left
                    // alone.
                    if (sc.Status == ServiceControllerStatus.Stopped)
                    {
                        sc.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("fail to start service.", ex);
            }
        }

        /// <summary>
        /// Each runtime folder is renamed before deletion, so a folder with files still in use
        /// fails at the move before anything is removed. A failure on the first folder throws with
        /// a user-facing message and aborts the uninstall. A failure on the second folder or the
        /// other folders only sets `hasToOutputWarning`.
        /// </summary>
        private void DeleteFilesWhenUninstall()
        {
            #region jre
            var hasToOutputWarning = false;
            var jre8Path = Path.Combine(Helper.InstallLocation, "jre");
            if (Directory.Exists(jre8Path))
            {
                var jre2 = Path.Combine(Helper.InstallLocation, "jre2");
                try
                {
                    Directory.Move(jre8Path, jre2);
                }
                catch (Exception ex)
                {
                    logger.Error("Jre folder is used by other process.", ex);
                    throw new Exception("Cannot delete jre folder this time, please make sure to close Entry Point or Entry Point Service. If the problem still exists, please kill the java.exe in Windows Task Manager.");
                }
                // This sits outside the try, so a delete failure after a successful rename
                // propagates unchanged.
                Directory.Delete(jre2, true);
                logger.Info("success to delete jre folder");
            }

            var jre1_8_0_191Path = Path.Combine(Helper.InstallLocation, "jre1.8.0_191");
            if (Directory.Exists(jre1_8_0_191Path))
            {
                var jre3 = Path.Combine(Helper.InstallLocation, "jre3");
                try
                {
                    Directory.Move(jre1_8_0_191Path, jre3);
                    Directory.Delete(jre3, true);
                    logger.Info("success to delete jre1.8.0_191 folder");
                }
                catch (Exception ex)
                {
                    logger.Error("jre1.8.0_191 folder is used by other process.", ex);
                    logger.Error("won't delete jre1.8.0_191 this time.");
                    hasToOutputWarning = true;
                }
            }
            #endregion

            #region delete other folders
            // Each folder is attempted independently; one failure does not stop the rest.
            foreach (var folderName in new string[] { "device-libs", "logs", "temp" })
            {
                var folder = Path.Combine(Helper.InstallLocation, folderName);
                if (Directory.Exists(folder))
                {
                    try
                    {
                        logger.InfoFormat("try to delete {0}", folder);
                        Directory.Delete(folder, true);
                        logger.InfoFormat("success to delete {0}", folder);
                    }
                    catch (Exception ex)
                    {
                        hasToOutputWarning = true;
                        logger.Error(string.Format("Fail to delete {0}", folder), ex);
                    }
                }
            }
            #endregion

            #region delete files
            // When any deletion failed, `install.log` and the merge config are kept so the log of
            // the failure survives.
            if (!hasToOutputWarning)
            {
                foreach (var fileName in new string[] { "install.log", "config.merge.json" })
                {
                    var file = Path.Combine(Helper.InstallLocation, fileName);
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
            }
            // Temp files are always attempted, and individual delete errors are ignored.
            foreach (var file in Directory.GetFiles(Helper.InstallLocation, "*.tmp"))
            {
                if (File.Exists(file))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                    }
                }
            }
            #endregion
        }

        private void UpdateConfig()
        {
            // Values come from installer context parameters, such as `/ProxyServer=...` passed on
            // the install command line.
            var server = this.Context.Parameters["ProxyServer"];
            var port = this.Context.Parameters["ProxyPort"];
            logger.Info($" server: {server}, port: {port}");

            // SCT-594 [Installation] Configure Proxy Settings in config.json
            // old customer who each time reinstall product
            if (File.Exists(Helper.CONFIG_PATH))
            {
                logger.Info("config.json exists.");

                var config = Helper.GetConfig();
                // Proxy is enabled only when both values are non-blank and the port parses to a
                // positive number. For example, " proxy.local " with "8080" stores "proxy.local"
                // and 8080, while a port of "0" or a blank server disables and clears the proxy.
                if (!string.IsNullOrWhiteSpace(server) && !string.IsNullOrWhiteSpace(port)
                    && Helper.ParseInt(port, -1) > 0)
                {
                    config.EnableProxy = true;
                    config.ProxyServer = server.Trim();
                    config.ProxyPort = Helper.ParseInt(port, -1);
                }
                else
                {
                    config.EnableProxy = false;
                    config.ProxyServer = string.Empty;
                    config.ProxyPort = -1;
                }
                Helper.SaveConfig(config);
            }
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
        /// Holds the designer defaults; `initService` later replaces the description, display name
        /// and service name. Delayed automatic start defers launch until after boot-time automatic
        /// services. The three install/uninstall handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new ServiceProcessInstaller();
            this.serviceInstaller1 = new ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.DelayedAutoStart = true;
            this.serviceInstaller1.Description = "MineVio Workstation Service";
            this.serviceInstaller1.DisplayName = "MineVio Workstation Service";
            this.serviceInstaller1.ServiceName = "MineVioWorkstationService";
            this.serviceInstaller1.StartType = ServiceStartMode.Automatic;
            this.serviceInstaller1.AfterInstall += new InstallEventHandler(this.serviceInstaller1_AfterInstall);
            this.serviceInstaller1.BeforeInstall += new InstallEventHandler(this.serviceInstaller1_BeforeInstall);
            this.serviceInstaller1.BeforeUninstall += new InstallEventHandler(this.serviceInstaller1_BeforeUninstall);
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});
        }
    }
}
