using WebMes_L8.Application.Services.IService.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class CreateWorkOrderService : ICreateWorkOrderService
    {
    }
}
