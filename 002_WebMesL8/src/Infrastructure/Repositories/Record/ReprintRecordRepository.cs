using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IRecord;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Record
{
    /// <summary>
    /// Only the generic repository operations are used for reprint records.
    /// </summary>
    public class ReprintRecordRepository :Repository<ReprintRecord>, IReprintRecordRepository
    {
        public ReprintRecordRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
