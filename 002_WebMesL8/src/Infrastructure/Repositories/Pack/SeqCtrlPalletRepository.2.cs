using System;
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

        /// <summary>
        /// 成品托盘号：车间 + yyMMdd + 等级 + 4 位流水号；流水号按车间每天从 1 开始。
        /// Returns an empty string when the serial can't be recorded.
        /// </summary>
        public string GetFgPalletNoNew(string area, string wksId, string grade)
        {
            var dateCode = DateTime.Now.ToString("yyMMdd");
            var seq = QuerySingle(it => it.area_code == area);
            var seqNbr = (short)(seq == null || seq.last_date != dateCode ? 1 : seq.seq_nbr + 1);
            var row = new seq_ctrl_pallet { area_code = area, last_date = dateCode, seq_nbr = seqNbr };
            if (!Saveable(row))
                return string.Empty;
            return area + dateCode + grade + seqNbr.ToString().PadLeft(4, '0');
        }
    }
}
