/*
 * Holds the service settings that are read from and written to the JSON config file, with every
 * property marked as a DataMember. It can copy itself, convert to ConfigEntity, compare itself
 * with another instance to detect changes, and print all its fields for logging.
 */
using MineVio.Infrastructure.Entities;
using MineVio.Infrastructure.Entities.Enums;
using System;
using System.Runtime.Serialization;

namespace MineVio.ServiceLogic.Entities
{
    [Serializable]
    [DataContract]
    public class ServiceConfigEntity : ICloneable, IComparable<ServiceConfigEntity>
    {
        [DataMember]
        public string UpgradeServerUrl { get; set; }

        [DataMember]
        public UpgradeMode UpgradeMode { get; set; }

        [DataMember]
        public bool IsAutoUpgradeWhenStarting { get; set; }

        [DataMember]
        public string AutoUpgradeTime { get; set; }

        /// <summary>
        /// Read as minutes by CheckJavaServiceJob; zero or less turns the periodic status check
        /// off.
        /// </summary>
        [DataMember]
        public int CheckJavaServiceStatusInterval { get; set; }

        [DataMember]
        public string LocalVersion { get; set; }

        [DataMember]
        public string ServerVersionFile { get; set; }

        [DataMember]
        public string WebStartJarFile { get; set; }

        /// <summary>
        /// Used by JavaServiceBLL whenever a caller passes a port below 1.
        /// </summary>
        [DataMember]
        public int OverridePort { get; set; }

        /// <summary>
        /// Proxy settings reach the start batch file only when this is true, ProxyServer is not
        /// blank and ProxyPort is positive.
        /// </summary>
        [DataMember]
        public bool EnableProxy { get; set; }

        [DataMember]
        public string ProxyServer { get; set; }

        [DataMember]
        public int ProxyPort { get; set; }

        /// <summary>
        /// Copies all twelve settings field by field into a new ConfigEntity.
        /// </summary>
        public ConfigEntity Convert()
        {
            return new ConfigEntity
            {
                AutoUpgradeTime = this.AutoUpgradeTime,
                CheckJavaServiceStatusInterval = this.CheckJavaServiceStatusInterval,
                EnableProxy = this.EnableProxy,
                IsAutoUpgradeWhenStarting = this.IsAutoUpgradeWhenStarting,
                LocalVersion = this.LocalVersion,
                OverridePort = this.OverridePort,
                ProxyPort = this.ProxyPort,
                ProxyServer = this.ProxyServer,
                ServerVersionFile = this.ServerVersionFile,
                UpgradeMode = this.UpgradeMode,
                UpgradeServerUrl = this.UpgradeServerUrl,
                WebStartJarFile = this.WebStartJarFile
            };
        }

        /// <summary>
        /// Member-wise copy of all twelve properties; the result refers to the same string
        /// instances as this one.
        /// </summary>
        public object Clone()
        {
            return new ServiceConfigEntity()
            {
                UpgradeServerUrl = this.UpgradeServerUrl,
                UpgradeMode = this.UpgradeMode,
                IsAutoUpgradeWhenStarting = this.IsAutoUpgradeWhenStarting,
                AutoUpgradeTime = this.AutoUpgradeTime,
                CheckJavaServiceStatusInterval = this.CheckJavaServiceStatusInterval,
                LocalVersion = this.LocalVersion,
                ServerVersionFile = this.ServerVersionFile,
                WebStartJarFile = this.WebStartJarFile,
                OverridePort = this.OverridePort,
                EnableProxy = this.EnableProxy,
                ProxyServer = this.ProxyServer,
                ProxyPort = this.ProxyPort
            };
        }

        /// <summary>
        /// Works as an equality test rather than an ordering: it returns 0 when nine of the
        /// settings match and 1 otherwise, never a negative value. UpgradeServerUrl,
        /// ServerVersionFile and WebStartJarFile are not compared. A null LocalVersion on this
        /// instance throws, while a null only on other yields 1.
        /// </summary>
        public int CompareTo(ServiceConfigEntity other)
        {
            if (LocalVersion.CompareTo(other.LocalVersion) == 0
                && AutoUpgradeTime == other.AutoUpgradeTime
                && CheckJavaServiceStatusInterval == other.CheckJavaServiceStatusInterval
                && IsAutoUpgradeWhenStarting == other.IsAutoUpgradeWhenStarting
                && UpgradeMode == other.UpgradeMode
                && OverridePort == other.OverridePort
                && EnableProxy == other.EnableProxy
                && ProxyServer == other.ProxyServer
                && ProxyPort == other.ProxyPort)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// One-line dump of all twelve properties, used by the debug logs in GetConfig and
        /// CheckJavaServiceJob.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "UpgradeServerUrl={0},UpgradeMode={1},IsAutoUpgradeWhenStarting={2},AutoUpgradeTime={3},CheckJavaServiceStatusInterval={4},LocalVersion={5},ServerVersionFile={6},WebStartJarFile={7},OverridePort={8},EnableProxy={9},ProxyServer={10},ProxyPort={11}",
                UpgradeServerUrl,
                UpgradeMode,
                IsAutoUpgradeWhenStarting,
                AutoUpgradeTime,
                CheckJavaServiceStatusInterval,
                LocalVersion,
                ServerVersionFile,
                WebStartJarFile,
                OverridePort,
                EnableProxy,
                ProxyServer,
                ProxyPort
                );
        }
    }
}
