using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of log_FQC_UpdateExteriorGrade rows.
    /// </summary>
    public interface ILogFQCUpdateExteriorGradeRepository : IRepository<log_FQC_UpdateExteriorGrade>
    {
    }
}
