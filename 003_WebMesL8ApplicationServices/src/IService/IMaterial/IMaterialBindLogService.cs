/*
 * Declares one void handler that takes a MaterialBindLogModel and returns nothing to callers.
 */
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Application.Services.IService.IMaterial
{
    public interface IMaterialBindLogService
    {
        void HandleMaterialBindLogTask(MaterialBindLogModel model);
    }
}
