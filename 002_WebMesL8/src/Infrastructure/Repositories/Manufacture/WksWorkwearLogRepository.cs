/*
 * Serves wks_Workwear_Log records through IWksWorkwearLogRepository, inheriting all behavior from
 * the generic Repository.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Manufacture
{
    public class WksWorkwearLogRepository : Repository<wks_Workwear_Log>, IWksWorkwearLogRepository
    {
        /// <summary>
        /// Passes the unit of work to the base repository; this class adds nothing.
        /// </summary>
        public WksWorkwearLogRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }
    }
}
