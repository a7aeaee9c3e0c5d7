#region Usings

using System;

#endregion

namespace MineVio.Infrastructure.Entities
{
    /// <summary>
    ///     A class containing Various Enum definition to be used by the application
    /// </summary>
    [Serializable]
    public class Enums
    {
        /// <summary>
        ///     Mode for upgrade service
        /// </summary>
        public enum UpgradeMode
        {
            /// <summary>
            ///     Auto upgrade mode for the upgrade service
            /// </summary>
            AUTO = 1,

            /// <summary>
            ///     Manual mode for the upgrade service. User will be notified of new upgrades.
            /// </summary>
            MANUAL = 2
        }

        /// <summary>
        ///     Status of Java Web Start Service
        /// </summary>
        public enum ServiceStatus
        {
            /// <summary>
            ///     An indication that the service state is running
            /// </summary>
            STARTED,

            /// <summary>
            ///     Service stopped with the give explicit call
            /// </summary>
            STOPPEDWITHCALLER,

            /// <summary>
            ///     Service stopped without any explicit call
            /// </summary>
            STOPPED
        }
    }
}
