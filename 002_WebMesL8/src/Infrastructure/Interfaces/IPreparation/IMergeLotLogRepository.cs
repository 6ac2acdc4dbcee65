/*
 * Adds to IRepository<MergeLot_Log> one insert that returns a bool.
 */
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IPreparation
{
    public interface IMergeLotLogRepository : IRepository<MergeLot_Log>
    {
        bool Insert(MergeLot_Log data);
    }
}
