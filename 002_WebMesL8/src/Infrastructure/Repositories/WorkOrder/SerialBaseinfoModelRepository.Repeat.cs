/*
 * Provides Serial_Baseinfo_Model record access through the generic base repository, which is given
 * the unit of work and supplies every operation.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class SerialBaseinfoModelRepository : Repository<Serial_Baseinfo_Model>, ISerialBaseinfoModelRepository
    {
        public SerialBaseinfoModelRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
