using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of Scan_Code_Special_Action rows.
    /// </summary>
    public interface IScanCodeSpecialActionRepository : IRepository<Scan_Code_Special_Action>
    {
    }
}
