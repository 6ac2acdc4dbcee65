using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IRecord
{
    /// <summary>
    /// Repository of ReprintRecord rows.
    /// </summary>
    public interface IReprintRecordRepository : IRepository<ReprintRecord>
    {
    }
}
