/*
 * Declares the two lookups for a work order: one named attribute value, and the module size from
 * its product configuration.
 */
using WebMes_L8.Domain.Common;
using WebMes_L8.Domain.Entity.Base;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.ViewModel.Base;
using WebMes_L8.Infrastructure.Enum;

namespace WebMes_L8.Application.Services.IService.IEL
{
    public interface IContractPackService
    {

        SerPropInfo GetSerialModuleWeight(string v_workorder, string type);

        SerPropInfo GetSerialModuleSize(string v_workorder);

    }
}
