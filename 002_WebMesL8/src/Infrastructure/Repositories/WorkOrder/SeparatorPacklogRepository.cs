using Apewer.Source;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using SqlSugar;
using System.Linq.Expressions;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class SeparatorPacklogRepository : Repository<separator_pack_log>, ISeparatorPacklogRepository
    {
        public SeparatorPacklogRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Same pattern as the request log: a fresh client switched to mes_level2_iface, outside
        /// the unit-of-work transaction, returning the insert call's string result.
        /// </summary>
        public string Addlog(separator_pack_log log)
        {
            using (IDbClient db = NewSource())
            {
                db.Change("mes_level2_iface");
                return db.Insert(log, null, true);
            }
        }
    }
}
