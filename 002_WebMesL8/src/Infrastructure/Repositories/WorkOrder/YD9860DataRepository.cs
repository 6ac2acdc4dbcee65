/*
 * Gives access to YD9860_Data rows through the inherited Repository members alone, bound to the
 * unit of work passed in.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class YD9860DataRepository:Repository<YD9860_Data>,IYD9860DataRepository
    {
        public YD9860DataRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
