/*
 * Inserts one sequencing-control assembly rule row per call and returns true when the insert
 * affected at least one row.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    public class RuleSeqCtrlAssemblyAllRepository: Repository<rule_seq_ctrl_assembly_ALL>, IRuleSeqCtrlAssemblyAllRepository
    {
        public RuleSeqCtrlAssemblyAllRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public bool Insert(rule_seq_ctrl_assembly_ALL data)
        {
            return Db.Insertable(data).ExecuteCommand() > 0;
        }
    }
}
