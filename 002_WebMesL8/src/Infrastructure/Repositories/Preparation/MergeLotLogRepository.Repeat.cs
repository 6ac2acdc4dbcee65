/*
 * Writes one merge log row per call and returns true when the insert affected at least one row.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    public class MergeLotLogRepository: Repository<MergeLot_Log>, IMergeLotLogRepository
    {
        public MergeLotLogRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public bool Insert(MergeLot_Log data)
        {
            return Db.Insertable(data).ExecuteCommand() > 0;
        }
    }
}
