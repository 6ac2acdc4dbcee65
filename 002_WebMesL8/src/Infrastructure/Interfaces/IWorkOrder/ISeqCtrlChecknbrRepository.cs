using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of seq_ctrl_checknbr rows.
    /// </summary>
    public interface ISeqCtrlChecknbrRepository : IRepository<seq_ctrl_checknbr>
    {
    }
}
