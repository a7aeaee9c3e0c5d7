#region Usings

using System;
using System.Runtime.Serialization;

#endregion

namespace MineVio.Infrastructure.Entities
{
    /// <summary>
    /// Client configuration entity for in memory representation of the configurations for the Client
    /// </summary>
    [DataContract]
    [Serializable]
    public class ConfigEntity : ICloneable,IComparable<ConfigEntity>
    {

        /// <summary>
        /// Url of Upgrade server. 
        /// An upgrade package tobe downloaded from hightst revion in folder pased as url.
        /// this folder should also have a file with name mention in <see cref="ServerVersionFile"/> configuration
        /// </summary>
        [DataMember]
        public string UpgradeServerUrl { get; set; }

        /// <summary>
        /// Upgrade mode. Auto or Manual
        /// In Auto mode the latest version will automatically be downloaded from upgrade Url and installed
        /// in Manual mode only the latest version available will be notidied
        /// </summary>
        [DataMember]
        public Enums.UpgradeMode UpgradeMode { get; set; }

        /// <summary>
        /// Whether or not to upgrade automatically when Java is starting or already running
        /// </summary>
        [DataMember]
        public bool IsAutoUpgradeWhenStarting { get; set; }

        /// <summary>
        /// HH:mn:ss format tuime to check ofr new upgrade every day
        /// </summary>
        [DataMember]
        public string AutoUpgradeTime { get; set; }

        /// <summary>
        /// Interval in seconds at which Monitor call to MonitorJava service should be made
        /// </summary>
        [DataMember]
        public int CheckJavaServiceStatusInterval { get; set; }

        /// <summary>
        /// Locla Version of client. Teh source of truth for the version of current client application
        /// </summary>
        [DataMember]
        public string LocalVersion { get; set; }

        /// <summary>
        /// File Name on which upgrade server reosurces version will be updated when changes are published
        /// </summary>
        [DataMember]
        public string ServerVersionFile { get; set; }

        /// <summary>
        /// Maine JAR file for Java Web Start
        /// </summary>
        [DataMember]
        public string WebStartJarFile { get; set; }

        /// <summary>
        ///     Port on which java web socket server should listen.
        ///     Override port or -1 of app should use default JAR given port
        /// </summary>
        [DataMember]
        public int OverridePort { get; set; }

        /// <summary>
        ///  Whether or not setup Http proxy for JAvaWeb start
        /// </summary>
        [DataMember]
        public bool EnableProxy { get; set; }

        /// <summary>
        /// proxy server to be used for setting webstart proxy
        /// </summary>
        [DataMember]
        public string ProxyServer { get; set; }

        /// <summary>
        ///     Port of the proxy server used for setting webstart proxy
        /// </summary>
        [DataMember]
        public int ProxyPort { get; set; }

        #region Implement ICloneable

        /// <summary>
        /// Implements cloning for configuration entity
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Every property is copied, and strings are immutable, so the clone shares no mutable
            // state with the source. Any new property must be added here too, or clones will
            // silently drop it.
            return new ConfigEntity
            {
                UpgradeServerUrl = UpgradeServerUrl,
                UpgradeMode = UpgradeMode,
                IsAutoUpgradeWhenStarting = IsAutoUpgradeWhenStarting,
                AutoUpgradeTime = AutoUpgradeTime,
                CheckJavaServiceStatusInterval =
                    CheckJavaServiceStatusInterval,
                LocalVersion = LocalVersion,
                ServerVersionFile = ServerVersionFile,
                WebStartJarFile = WebStartJarFile,
                OverridePort = OverridePort,
                EnableProxy = EnableProxy,
                ProxyServer = ProxyServer,
                ProxyPort = ProxyPort

            };

        }
        #endregion

        /// <summary>
        /// This is a change check, not an ordering. It returns 1 when any compared setting differs
        /// and 0 when all match, and never returns a negative value. UpgradeServerUrl,
        /// ServerVersionFile and WebStartJarFile are not compared, so a change limited to those
        /// reads as equal.
        /// </summary>
        public int CompareTo(ConfigEntity other)
        {
            // LocalVersion must be non-null on this instance, and other must be non-null, or this
            // throws NullReferenceException. The culture-sensitive CompareTo result matters only
            // as zero versus non-zero. The remaining strings use ordinal equality, so two nulls
            // count as equal.
            return ((this.LocalVersion.CompareTo(other.LocalVersion) != 0
                    || this.AutoUpgradeTime != other.AutoUpgradeTime
                    || this.CheckJavaServiceStatusInterval != other.CheckJavaServiceStatusInterval
                    || this.IsAutoUpgradeWhenStarting != other.IsAutoUpgradeWhenStarting
                    || this.UpgradeMode != other.UpgradeMode
                    || this.OverridePort != other.OverridePort
                    || this.EnableProxy != other.EnableProxy
                    || this.ProxyServer != other.ProxyServer
                    || this.ProxyPort != other.ProxyPort))?1:0;
        }
    }
}
