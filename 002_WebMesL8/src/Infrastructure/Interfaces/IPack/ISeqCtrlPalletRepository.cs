using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IPack
{
    /// <summary>
    /// Repository of seq_ctrl_pallet rows.
    /// </summary>
    public interface ISeqCtrlPalletRepository : IRepository<seq_ctrl_pallet>
    {
    }
}
