/*
 * Contract for reading the status of, starting and stopping the Java service on a given port.
 */
using MineVio.Infrastructure.Entities.Enums;
using MineVio.ServiceLogic.Entities;

namespace MineVio.ServiceLogic.IBLL
{
    public interface IJavaServiceBLL
    {
        ServiceStatus GetServiceStatus(int port);

        bool StartService(int port);

        bool StopService(int port);
    }
}
