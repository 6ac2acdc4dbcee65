using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Pack
{
    /// <summary>
    /// Repository for pallet serial counters; it adds only the generic base operations.
    /// </summary>
    public class SeqCtrlPalletRepository: Repository<seq_ctrl_pallet>, ISeqCtrlPalletRepository
    {
        public SeqCtrlPalletRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public string GetFgPalletNoNew(string area, string wksId, string grade)
        {
            var today = global::System.DateTime.Now.ToString("yyMMdd");
            var seq = Db.Queryable<seq_ctrl_pallet>().First(it => it.area_code == area);
            short next = 1;
            if (seq == null)
            {
                Db.Insertable(new seq_ctrl_pallet { area_code = area, last_date = today, seq_nbr = next }).ExecuteCommand();
            }
            else
            {
                if (seq.last_date == today)
                    next = (short)(seq.seq_nbr + 1);
                Db.Ado.ExecuteCommand("update mes_main.dbo.seq_ctrl_pallet set last_date = @last_date, seq_nbr = @seq_nbr where area_code = @area_code", new { last_date = today, seq_nbr = next, area_code = area });
            }
            return area + today + grade + next.ToString("0000");
        }
    }
}
