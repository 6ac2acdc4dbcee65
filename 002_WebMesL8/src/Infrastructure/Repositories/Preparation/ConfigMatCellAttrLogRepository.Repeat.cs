/*
 * Adds rows to config_mat_cell_attr_log through the Db object inherited from the Repository base
 * class.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    public class ConfigMatCellAttrLogRepository : Repository<config_mat_cell_attr_log>, IConfigMatCellAttrLogRepository
    {
        public ConfigMatCellAttrLogRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// config_mat_cell_attr_log 数据表新增一行数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Insert(config_mat_cell_attr_log data)
        {
            // True when the insert reports at least one affected row, false otherwise.
            return Db.Insertable(data).ExecuteCommand() > 0;
        }
    }
}
