namespace MineVio.Infrastructure.Entities.Enums
{
    /// <summary>
    ///     Mode for upgrade service
    /// </summary>
    public enum UpgradeMode
    {
        /// <summary>
        ///     Auto upgrade mode for the upgrade service
        /// </summary>
        Auto = 1,

        /// <summary>
        ///     Manual mode for the upgrade service. User will be notified of new upgrades.
        /// </summary>
        Manual = 2
    }

    /// <summary>
    ///     Status of Java Web Start Service, as read from the sockets on its port
    /// </summary>
    public enum ServiceStatus
    {
        /// <summary>
        ///     The service listens on its port
        /// </summary>
        Alive,

        /// <summary>
        ///     The port is still in use by a connection, but nothing listens on it
        /// </summary>
        PortReleased,

        /// <summary>
        ///     Nothing uses the port
        /// </summary>
        NotStarted
    }
}
