/*
 * Writes one separator request log row into the mes_level2_iface database through a short-lived
 * provider, and returns the insert's string result unchanged.
 */
using SqlSugar;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class SeparatorRrequestLogRepository : Repository<separator_request_log>, ISeparatorRrequestLogRepository
    {
        public SeparatorRrequestLogRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
        /// <summary>
        /// 保存日志
        /// </summary>
        /// <param name="log"></param>
        /// <returns></returns>
        public string Addlog(separator_request_log log)
        {

            using (var adoDataProvider = NewSource())
            {
                // The provider must be switched to mes_level2_iface before the insert, or the row
                // would go to the provider's starting database.
                adoDataProvider.Change("mes_level2_iface");
                return adoDataProvider.Insert(log);
            }
        }
    }
}
