using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IManufacture
{
    /// <summary>
    /// Repository of wks_Workwear_Log rows.
    /// </summary>
    public interface IWksWorkwearLogRepository : IRepository<wks_Workwear_Log>
    {
    }
}
