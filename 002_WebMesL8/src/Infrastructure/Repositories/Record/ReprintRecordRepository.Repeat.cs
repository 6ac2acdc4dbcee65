/*
 * Repository for ReprintRecord rows that adds no members of its own. All of its operations come
 * from the Repository base and the unit of work it is given.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IRecord;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Record
{
    public class ReprintRecordRepository : Repository<ReprintRecord>, IReprintRecordRepository
    {
        public ReprintRecordRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
