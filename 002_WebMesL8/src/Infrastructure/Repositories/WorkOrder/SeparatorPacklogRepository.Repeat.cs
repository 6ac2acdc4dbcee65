/*
 * Inserts one separator pack log row into the mes_level2_iface database using a provider that is
 * disposed afterwards, and returns the insert's string result.
 */
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class SeparatorPacklogRepository : Repository<separator_pack_log>, ISeparatorPacklogRepository
    {
        public SeparatorPacklogRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {

        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="log"></param>
        /// <returns></returns>
        public string Addlog(separator_pack_log log)
        {
            using (var adoDataProvider = NewSource())
            {
                // The database must be switched before Insert; reversing the two calls would write
                // to the provider's starting database.
                adoDataProvider.Change("mes_level2_iface");
                return adoDataProvider.Insert(log);
            }
        }
    }
}
