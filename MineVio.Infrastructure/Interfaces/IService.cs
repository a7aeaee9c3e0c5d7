using System;

namespace MineVio.ServiceInterface
{
    /// <summary>
    ///     The workstation service that the Windows service loads from the install folder
    /// </summary>
    public interface IService
    {
        /// <summary>
        ///     starts the Java service; true when it runs
        /// </summary>
        bool Start();

        /// <summary>
        ///     lets every job decide whether it is due at now, and runs it
        /// </summary>
        void RunJobs(DateTime now);
    }
}
