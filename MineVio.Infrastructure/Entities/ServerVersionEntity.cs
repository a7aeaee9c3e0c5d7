#region Usings

using System;
using System.Xml.Serialization;

#endregion

namespace MineVio.Infrastructure.Entities
{
    /// <summary>
    ///     This is the model entity which represents the version served by upgrade server from which
    ///     the upgrader will download the latest version from
    /// </summary>
    [Serializable]
    [XmlRoot("UpgradList")]
    public class ServerVersionEntity
    {
        /// <summary>
        ///     version number of the latest version
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        ///     whether this is trainer version
        /// </summary>
        public bool IsTrainer { get; set; }

        /// <summary>
        ///     Date of release of the upgrade package
        /// </summary>
        public string ReleaseDate { get; set; }

        /// <summary>
        ///     Download URL for the latest package
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        ///     Md5 checksum of the latest upgrade package
        /// </summary>
        public string MD5 { get; set; }
    }
}
