/*
 * Tests the workstation service's parts against the install folder of the InstallFolderTest base:
 * saving config through the BLL, detecting status from the port, starting and stopping the
 * service, and the two scheduled jobs. Port, JavaService, ChangeConfig, ReadConfig and WaitFor
 * come from that base class.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MineVio.Infrastructure.Entities.Enums;
using MineVio.Infrastructure.Helpers;
using MineVio.ServiceLogic.BLL;
using MineVio.ServiceLogic.Entities;
using MineVio.ServiceLogic.Jobs;
using Xunit;

namespace MineVio.Tests
{
    public class ServiceTests : InstallFolderTest
    {
        /// <summary>
        /// Exposes the protected OnStart and OnStop so a test can call them directly.
        /// </summary>
        private class StartableService : MineVioWorkstationService
        {
            public void RunOnStart() => OnStart(new string[0]);
            public void RunOnStop() => OnStop();
        }

        [Fact]
        public void ConfigSavedThroughTheBllIsReadBackAsConfigEntity()
        {
            var bll = new ServiceConfigBLL();
            var config = bll.GetConfig();
            config.ProxyServer = "127.0.0.1";
            config.CheckJavaServiceStatusInterval = 9;
            bll.SaveConfig(config);

            var saved = Helper.GetConfig();
            Assert.Equal("127.0.0.1", saved.ProxyServer);
            Assert.Equal(9, saved.CheckJavaServiceStatusInterval);
            Assert.Equal(UpgradeMode.Manual, saved.UpgradeMode);
            // SaveJSON writes indented JSON, so spaces are stripped before checking that the enum
            // is stored as its number, 2.
            Assert.Contains("\"UpgradeMode\":2", File.ReadAllText(Helper.CONFIG_PATH).Replace(" ", ""));

            // Deleting the file checks that SaveConfig still works when config.json is absent.
            File.Delete(Helper.CONFIG_PATH);
            bll.SaveConfig(config);
            Assert.Equal(9, Helper.GetConfig().CheckJavaServiceStatusInterval);
        }

        [Fact]
        public void StatusIsAliveWhileListeningThenPortReleasedThenNotStarted()
        {
            var listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Assert.Equal(ServiceStatus.Alive, JavaService.GetServiceStatus(Port));
            // One connection accepted and closed, followed by stopping the listener, turns the
            // port from Alive to PortReleased; Port + 1 was never opened, so it reads NotStarted.
            using (var client = new TcpClient("127.0.0.1", Port))
            using (var accepted = listener.AcceptTcpClient())
            {
                accepted.Close();
            }
            listener.Stop();
            Assert.Equal(ServiceStatus.PortReleased, JavaService.GetServiceStatus(Port));
            Assert.Equal(ServiceStatus.NotStarted, JavaService.GetServiceStatus(Port + 1));
        }

        [Fact]
        public void ServiceStartMergesConfigAndStartsJavaWithProxyAndStopClosesThePort()
        {
            ChangeConfig(c => { c.EnableProxy = true; c.ProxyServer = "127.0.0.1"; c.ProxyPort = 3128; });
            var merge = Path.Combine(Helper.ServiceLocation, "config.merge.json");
            // The merge file asks for an interval of 7 and version 9.9.9; after start, the
            // interval is taken, LocalVersion stays 1.0.0, and the merge file is deleted.
            Helper.SaveJSON(new ServiceConfigEntity { CheckJavaServiceStatusInterval = 7, LocalVersion = "9.9.9" }, merge);
            var service = new StartableService();

            service.RunOnStart();

            Assert.Equal(ServiceStatus.Alive, JavaService.GetServiceStatus(Port));
            Assert.False(File.Exists(merge));
            Assert.Equal(7, ReadConfig().CheckJavaServiceStatusInterval);
            Assert.Equal("1.0.0", ReadConfig().LocalVersion);
            Assert.Contains("proxy 127.0.0.1:3128", File.ReadAllLines(Path.Combine(Helper.ServiceLocation, "logs", "wss.log")).Last(l => l.Contains("listening")));

            service.RunOnStop();

            Assert.NotEqual(ServiceStatus.Alive, JavaService.GetServiceStatus(Port));
        }

        [Fact]
        public void CheckJobStartsTheJavaServiceOnlyOnceTheIntervalHasPassed()
        {
            ChangeConfig(c => c.CheckJavaServiceStatusInterval = 1);
            var job = new CheckJavaServiceJob(JavaService);

            // Right after the job is created the interval has not passed, so this run must leave
            // the service down.
            job.Run(ReadConfig(), DateTime.Now);
            Assert.NotEqual(ServiceStatus.Alive, JavaService.GetServiceStatus(Port));

            // Backdates the private dtRun by one minute, which with an interval of 1 makes the
            // next run due.
            typeof(CheckJavaServiceJob).GetField("dtRun", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                                       .SetValue(job, DateTime.Now.AddMinutes(-1));
            job.Run(ReadConfig(), DateTime.Now);
            Assert.Equal(ServiceStatus.Alive, JavaService.GetServiceStatus(Port));

            // one exit message, sent before the socket is disposed, stops it; SSL 3.0 stays off
            WebSocketHelper.SendWSSMessage(WebSocketHelper.GetLocalWSSUrl(Port), "{\"method\":\"exit\"}");
            Assert.True(WaitFor(() => JavaService.GetServiceStatus(Port) != ServiceStatus.Alive));
            Assert.False(ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Ssl3));
        }

        [Fact]
        public void CleanTempDeletesZipsAndAllButTheNewestFolderOnlyAtSunday0200()
        {
            var temp = Helper.TEMP_FOLDER_PATH;
            if (Directory.Exists(temp)) Directory.Delete(temp, true);
            var older = Directory.CreateDirectory(Path.Combine(temp, "1.0.0"));
            // Backdating 1.0.0 by a day makes it the older folder by write time as well as by
            // name.
            older.LastWriteTime = DateTime.Now.AddDays(-1);
            Directory.CreateDirectory(Path.Combine(temp, "2.0.0"));
            File.WriteAllText(Path.Combine(temp, "2.0.0.zip"), "");
            var job = new CleanTempServiceJob();

            // 13 Dec 2026 is a Sunday; at 02:01 the job does nothing, so the zip and both folders
            // remain, while at 02:00 it deletes the zip and every folder except 2.0.0.
            job.Run(ReadConfig(), new DateTime(2026, 12, 13, 2, 1, 0));
            Assert.Equal(3, Directory.GetFileSystemEntries(temp).Length);

            job.Run(ReadConfig(), new DateTime(2026, 12, 13, 2, 0, 0));
            Assert.Equal(new[] { Path.Combine(temp, "2.0.0") }, Directory.GetFileSystemEntries(temp));
        }
    }
}
