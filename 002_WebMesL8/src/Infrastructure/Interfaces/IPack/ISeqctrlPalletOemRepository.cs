using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IPack
{
    /// <summary>
    /// Repository of seq_ctrl_pallet_oem rows.
    /// </summary>
    public interface ISeqctrlPalletOemRepository : IRepository<seq_ctrl_pallet_oem>
    {
    }
}
