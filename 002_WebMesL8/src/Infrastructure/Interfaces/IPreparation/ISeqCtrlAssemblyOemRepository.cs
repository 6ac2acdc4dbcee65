/*
 * Data access for seq_ctrl_assembly_oem rows: the generic repository plus an insert and an update
 * that takes a count and a preSuffix string, each returning bool.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Interfaces.IPreparation
{
    /// <summary>
    /// 组件流水
    /// </summary>
    public interface ISeqCtrlAssemblyOemRepository : IRepository<seq_ctrl_assembly_oem>
    {
        bool Insert(seq_ctrl_assembly_oem data);
        bool Update(int createCount, string preSuffix);
    }
}
