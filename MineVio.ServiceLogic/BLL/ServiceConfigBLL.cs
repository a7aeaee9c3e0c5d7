/*
 * Reads and writes the service configuration as JSON at Helper.CONFIG_PATH, rereading the file on
 * every GetConfig call instead of caching it. SaveConfig writes only when the stored config
 * differs from the new one, and MergeConfig copies selected values into a config before saving it.
 */
using MineVio.Infrastructure.Entities.Enums;
using MineVio.Infrastructure.Helpers;
using MineVio.Infrastructure.Interfaces;
using MineVio.ServiceLogic.Entities;
using MineVio.ServiceLogic.IBLL;
using System;
using System.Linq;

namespace MineVio.ServiceLogic.BLL
{
    [Serializable]
    public class ServiceConfigBLL : IServiceConfigBLL
    {
        const string VERSION_KEY = "version";
        /// <summary>
        /// Static so the read-compare-write in SaveConfig is serialized across all instances in the
        /// process.
        /// </summary>
        static object SyncRoot = new object();


        public ServiceConfigEntity GetConfig()
        {
            ILogWrapper logger = Helper.GetLogger(this.GetType(), "GetConfig");
            ServiceConfigEntity data = Helper.ReadJSON<ServiceConfigEntity>(Helper.CONFIG_PATH);
            logger.DebugFormat("config: {0}", data != null ? data.ToString() : "null");
            return data;
        }

        public void SaveConfig(ServiceConfigEntity newConfig)
        {
            if (newConfig == null)
            {
                return;
            }

            lock (SyncRoot)
            {
                // GetConfig returns null when there is no config file yet.
                var current = GetConfig();
                // CompareTo ignores UpgradeServerUrl, ServerVersionFile and WebStartJarFile, so a
                // change limited to those fields is not written.
                if (current == null || current.CompareTo(newConfig) != 0)
                {
                    Helper.SaveJSON(newConfig, Helper.CONFIG_PATH);
                }
            }
        }

        public void MergeConfig(ServiceConfigEntity current, ServiceConfigEntity merged)
        {
            ILogWrapper logger = Helper.GetLogger(this.GetType(), "MergeConfig");

            // Only the check interval is taken from merged; current is changed in place and then
            // saved.
            if (current.CheckJavaServiceStatusInterval != merged.CheckJavaServiceStatusInterval)
            {
                logger.InfoFormat("merge CheckJavaServiceStatusInterval {0} with {1}", current.CheckJavaServiceStatusInterval, merged.CheckJavaServiceStatusInterval);
                current.CheckJavaServiceStatusInterval = merged.CheckJavaServiceStatusInterval;
            }
            // Some config must priority from server
            SaveConfig(current);
        }
    }
}
