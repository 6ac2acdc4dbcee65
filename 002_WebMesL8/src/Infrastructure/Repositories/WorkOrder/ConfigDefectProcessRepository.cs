using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// 不良处理方式配置仓储实现（表：config_defect_process）
    /// </summary>
    public class ConfigDefectProcessRepository : Repository<config_defect_process>, IConfigDefectProcessRepository
    {
        /// <summary>
        /// Adds no members; defect-process settings are accessed through the inherited base
        /// repository.
        /// </summary>
        public ConfigDefectProcessRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
