/*
 * Adds to IRepository<config_mat_cell_attr_log> one insert that returns a bool.
 */
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IPreparation
{
    public interface IConfigMatCellAttrLogRepository : IRepository<config_mat_cell_attr_log>
    {
        bool Insert(config_mat_cell_attr_log data);
    }
}
