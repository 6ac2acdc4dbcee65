/*
 * Repository for RollbackRecord rows that adds no members of its own. All of its operations come
 * from the Repository base and the unit of work it is given.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IRecord;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Record
{
    public class RollbackRecordRepository : Repository<RollbackRecord>, IRollbackRecordRepository
    {
        public RollbackRecordRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
