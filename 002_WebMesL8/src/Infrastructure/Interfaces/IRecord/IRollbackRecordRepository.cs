using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IRecord
{
    /// <summary>
    /// Repository of RollbackRecord rows.
    /// </summary>
    public interface IRollbackRecordRepository : IRepository<RollbackRecord>
    {
    }
}
