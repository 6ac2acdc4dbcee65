using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    /// <summary>
    /// Repository for the assembly serial rule control table; only inserts are added here.
    /// </summary>
    public class RuleSeqCtrlAssemblyAllRepository: Repository<rule_seq_ctrl_assembly_ALL>, IRuleSeqCtrlAssemblyAllRepository
    {
        public RuleSeqCtrlAssemblyAllRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        /// <summary>
        /// 插入规则控制表
        /// </summary>
        public bool Insert(rule_seq_ctrl_assembly_ALL data)
        {
            // True when at least one row was written.
            return Db.Insertable(data).ExecuteCommand() > 0;
        }
    }
}
