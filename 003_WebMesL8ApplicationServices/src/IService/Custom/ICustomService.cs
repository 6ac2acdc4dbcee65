/*
 * Declares syncing of batch, material and supplier data, none of which returns a value, and an AGV
 * call that returns a string and gives a task id through an out parameter.
 */
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.Custom
{
    public interface ICustomService
    {
        void SyncBatchInfo(BatchSyncModel model);
        void SyncMaterialInfo(MaterialSyncModel model);
        void SyncSupplierInfo(SupplierSyncModel model);

        string CallAgv(AgvCallModel model, out string taskId);

    }
}
