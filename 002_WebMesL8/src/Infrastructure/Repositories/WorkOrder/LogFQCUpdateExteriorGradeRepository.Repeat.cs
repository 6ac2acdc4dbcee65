/*
 * Exposes log_FQC_UpdateExteriorGrade records through the generic base repository, which receives
 * the injected unit of work and supplies all operations.
 */
using SqlSugar;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class LogFQCUpdateExteriorGradeRepository : Repository<log_FQC_UpdateExteriorGrade>, ILogFQCUpdateExteriorGradeRepository
    {
        public LogFQCUpdateExteriorGradeRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
