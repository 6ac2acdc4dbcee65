/*
 * Declares the ERP-facing calls: adding products, master parts and work orders, and deleting work
 * orders, each answered with a string, plus reading config_products by code.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService
{
    public interface IERPToMESService
    {
        string AddProduct(ERP_MaterialAddModel model);
        string AddMasterPart(ERP_MaterialAddModel model);
        string AddWorkOrder(AddWorkOrderModel model);
        string DeleteWorkOrder(DeleteWorkOrderModel model);
        List<config_products> GetProduct(string code);
    }
}
