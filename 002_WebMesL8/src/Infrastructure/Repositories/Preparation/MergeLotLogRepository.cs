using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Repositories.Preparation;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    /// <summary>
    /// Repository for MergeLot_Log rows; it only appends entries for lot merges.
    /// </summary>
    public class MergeLotLogRepository : Repository<MergeLot_Log>, IMergeLotLogRepository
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
