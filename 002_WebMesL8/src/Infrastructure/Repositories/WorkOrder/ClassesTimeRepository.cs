using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// 班次时间配置仓储实现（表：df_classeshift_time）
    /// </summary>
    public class ClassesTimeRepository : Repository<ClassesTime>, IClassesTimeRepository
    {
        /// <summary>
        /// Adds no members; shift time settings are read through the inherited base repository.
        /// </summary>
        public ClassesTimeRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }
    }
}
