/*
 * Unit of scheduled work, called with the current config and time.
 */
using MineVio.ServiceLogic.Entities;
using System;

namespace MineVio.ServiceLogic.Jobs
{
    public interface IJob
    {
        void Run(ServiceConfigEntity config, DateTime now);
    }
}
