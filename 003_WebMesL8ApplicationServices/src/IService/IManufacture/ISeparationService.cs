/*
 * Declares one operation that returns a string and fills a SeparationReturnModel through an out
 * parameter.
 */
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Application.Services.IService.IManufacture
{
    public interface ISeparationService
    {
        string Separation(SeparationModel model, string user, out SeparationReturnModel data);
    }
}
