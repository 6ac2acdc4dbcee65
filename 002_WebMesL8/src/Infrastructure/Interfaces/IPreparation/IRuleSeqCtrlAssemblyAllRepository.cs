/*
 * Data access for rule_seq_ctrl_assembly_ALL rows: the generic repository plus one insert that
 * reports success as bool.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Interfaces.IPreparation
{
    /// <summary>
    /// 组件流水
    /// </summary>
    public interface IRuleSeqCtrlAssemblyAllRepository : IRepository<rule_seq_ctrl_assembly_ALL>
    {
        bool Insert(rule_seq_ctrl_assembly_ALL data);
    }
}
