using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IPack
{
    /// <summary>
    /// Repository of seq_ctrl_pallet rows.
    /// </summary>
    public interface ISeqCtrlPalletRepository : IRepository<seq_ctrl_pallet>
    {

        /// <summary>
        /// 车间当天的下一个成品托盘号：车间 + yyMMdd + 等级 + 4 位流水
        /// </summary>
        string GetFgPalletNoNew(string area, string wksId, string grade);
    }
}
