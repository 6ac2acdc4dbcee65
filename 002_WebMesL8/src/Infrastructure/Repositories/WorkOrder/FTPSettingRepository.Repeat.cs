/*
 * Provides FTPSetting record access by handing the unit of work to the generic base repository,
 * with no members of its own.
 */
using SqlSugar;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class FTPSettingRepository : Repository<FTPSetting>, IFTPSettingRepository
    {
        public FTPSettingRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
