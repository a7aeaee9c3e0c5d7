/*
 * Contract for loading, saving and merging the service configuration held in a
 * ServiceConfigEntity.
 */
using MineVio.Infrastructure.Entities;
using MineVio.ServiceLogic.Entities;

namespace MineVio.ServiceLogic.IBLL
{
    public interface IServiceConfigBLL
    {

        void SaveConfig(ServiceConfigEntity newConfig);
        ServiceConfigEntity GetConfig();

        void MergeConfig(ServiceConfigEntity current, ServiceConfigEntity merged);
    }
}
