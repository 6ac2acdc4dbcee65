using System.Linq.Expressions;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class SerialBaseinfoModelRepository : Repository<Serial_Baseinfo_Model>, Interfaces.IWorkOrder.ISerialBaseinfoModelRepository
    {
        /// <summary>
        /// Plain repository over the inherited base; any custom query for this entity has to be
        /// added here.
        /// </summary>
        public SerialBaseinfoModelRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }
    }
}
