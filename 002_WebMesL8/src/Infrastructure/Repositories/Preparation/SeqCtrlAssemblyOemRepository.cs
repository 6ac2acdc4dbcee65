using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    /// <summary>
    /// Repository for the OEM assembly serial counters, keyed by presuffix.
    /// </summary>
    public class SeqCtrlAssemblyOemRepository : Repository<seq_ctrl_assembly_oem>, ISeqCtrlAssemblyOemRepository
    {
        public SeqCtrlAssemblyOemRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        /// <summary>
        /// 插入OEM控制表
        /// </summary>
        public bool Insert(seq_ctrl_assembly_oem data)
        {
            return Db.Insertable(data).ExecuteCommand() > 0;
        }

        /// <summary>
        /// 更新序列号
        /// </summary>
        /// <param name="createCount"></param>
        /// <param name="preSuffix"></param>
        /// <returns></returns>
        public bool Update(int createCount, string preSuffix)
        {
            // Advances the counter by createCount in a single statement, reserving a block of
            // numbers. For example, seq_nbr 100 with a createCount of 5 becomes 105.
            var sql = string.Format(@"
UPDATE mes_main.dbo.seq_ctrl_assembly_oem 
			SET seq_nbr=seq_nbr+ {0}
			WHERE presuffix=@presuffix", createCount);

            // False means no counter row exists for this presuffix, and nothing was reserved.
            return Db.Ado.ExecuteCommand(sql, new { presuffix = preSuffix }) > 0;
        }
    }
}
