/*
 * Keeps per-prefix assembly sequence counters in seq_ctrl_assembly_oem: Insert adds a counter row,
 * and Update advances an existing row's seq_nbr by a block of numbers.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    public class SeqCtrlAssemblyOemRepository : Repository<seq_ctrl_assembly_oem>, ISeqCtrlAssemblyOemRepository
    {
        public SeqCtrlAssemblyOemRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        public bool Insert(seq_ctrl_assembly_oem data)
        {
            return Db.Insertable(data).ExecuteCommand() > 0;
        }

        public bool Update(int createCount, string preSuffix)
        {
            // createCount is inserted into the SQL text, not passed as a parameter, so seq_nbr 100
            // with createCount 5 becomes 105; false means no row has that prefix.
            var sql = $@"
UPDATE mes_main.dbo.seq_ctrl_assembly_oem 
			SET seq_nbr=seq_nbr+ {createCount}
			WHERE presuffix=@preSuffix";
            return Db.Ado.ExecuteCommand(sql, new { preSuffix }) > 0;
        }
    }
}
