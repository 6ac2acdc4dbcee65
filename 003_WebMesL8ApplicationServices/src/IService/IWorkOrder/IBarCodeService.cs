/*
 * Declares barcode lookups and actions. Lookups return BarCodeModel, assembly_status or
 * BarCodeResponse; GetAssemblyStatus, RecoverBarcode and SerialReturn take a barcode plus a user
 * id and report through a string.
 */
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IWorkOrder
{
    public interface IBarCodeService
    {
        BarCodeModel GetBarCodeSbuString(string req);
        assembly_status GetAssemblyStatusByBarCode(string code);
        int SetBarCodeSbuList1();
        string GetAssemblyStatus(string barCode, string userId);
        BarCodeResponse SelectScrapBarCode(BarCodeRequest request);
        string RecoverBarcode(string barCode, string userId);
        BarCodeResponse SearchBarCode(BarCodeRequest request);
        string SerialReturn(string barCode, string userId);
    }
}
