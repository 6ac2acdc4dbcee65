using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IPack
{
    /// <summary>
    /// Repository of seq_ctrl_pallet rows.
    /// </summary>
    public interface ISeqCtrlPalletRepository : IRepository<seq_ctrl_pallet>
    {
        /// <summary>
        /// Gives the next finished-goods pallet number of the area and records its serial.
        /// </summary>
        string GetFgPalletNoNew(string area, string wksId, string grade);
    }
}
