/*
 * Both take a BoxReplaceModel, and Replace returns a string plus an out int.
 */
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Application.Services.IService.IReport
{
    public interface IBoxReplaceService
    {
        BoxReplaceQueryModel Query(BoxReplaceModel model);

        string Replace(BoxReplaceModel model,out int rows);
    }
}
