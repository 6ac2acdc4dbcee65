using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IRecord;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Record
{
    /// <summary>
    /// Only the generic repository operations are used for rollback records.
    /// </summary>
    public class RollbackRecordRepository : Repository<RollbackRecord>, IRollbackRecordRepository
    {
        public RollbackRecordRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
