using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of Strandel_trace_workstation_visit rows.
    /// </summary>
    public interface IStrandelTraceWorkstationVisitRepository : IRepository<Strandel_trace_workstation_visit>
    {
    }
}
