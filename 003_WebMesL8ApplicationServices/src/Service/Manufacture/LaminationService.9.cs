using WebMes_L8.Application.Services.IService.IManufacture;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    public partial class LaminationService : ILaminationService
    {
    }
}
