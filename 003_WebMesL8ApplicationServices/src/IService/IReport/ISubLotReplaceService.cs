/*
 * Both take a SubLotReplaceModel, and Replace returns a string and sets an out int.
 */
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Application.Services.IService.IReport
{
    public interface ISubLotReplaceService
    {
        SubLotReplaceQueryModel Query(SubLotReplaceModel model);
        string Replace(SubLotReplaceModel model, out int rows);
    }
}
