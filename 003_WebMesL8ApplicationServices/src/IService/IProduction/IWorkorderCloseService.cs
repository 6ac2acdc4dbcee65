/*
 * Declares a work-order query returning untyped rows and a disposal call answering with a string.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Application.Services.IService.IProduction
{
    public interface IWorkorderCloseService
    {
        List<object> GetWorkorderData(GetWoInfoModel model);
        string DisposeWorkorder(DisWoModel model);
    }
}
