/*
 * Test base class that changes config.json for a test and restores its saved raw text in Dispose,
 * after disposing loaded services and stopping the Java service on Port. Subclasses change
 * settings through ChangeConfig and poll for results with WaitFor.
 */
using System;
using System.Diagnostics;
using System.IO;
using MineVio.Infrastructure.Helpers;
using MineVio.ServiceLogic.BLL;
using MineVio.ServiceLogic.Entities;

namespace MineVio.Tests
{
    /// <summary>
    /// Each test works on the install folder the tests run in, tests/bin/, with the Java service on
    /// Port; its config.json is put back and the Java service stopped afterwards.
    /// </summary>
    public abstract class InstallFolderTest : IDisposable
    {
        protected const int Port = 18543;
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the file as it was
        /// before OverridePort is set.
        /// </summary>
        private readonly string savedConfig = File.ReadAllText(Helper.CONFIG_PATH);

        protected InstallFolderTest()
        {
            ChangeConfig(c => c.OverridePort = Port);
        }

        /// <summary>
        /// Builds a new instance on each access.
        /// </summary>
        protected static JavaServiceBLL JavaService => new JavaServiceBLL(new ServiceConfigBLL());

        protected static ServiceConfigEntity ReadConfig() => Helper.ReadJSON<ServiceConfigEntity>(Helper.CONFIG_PATH);

        protected static void ChangeConfig(Action<ServiceConfigEntity> change)
        {
            var config = ReadConfig();
            change(config);
            Helper.SaveJSON(config, Helper.CONFIG_PATH);
        }

        /// <summary>
        /// Checks condition every 100 ms and runs pump between checks; a condition never met gives
        /// false after about 1200 checks, once 120 seconds have passed.
        /// </summary>
        protected static bool WaitFor(Func<bool> condition, Action pump = null)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > 120) return false;
                pump?.Invoke();
                System.Threading.Thread.Sleep(100);
            }
            return true;
        }

        public virtual void Dispose()
        {
            Helper.DisposeServices();
            JavaService.StopService(Port);
            File.WriteAllText(Helper.CONFIG_PATH, savedConfig);
        }
    }
}
