using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Repositories.Preparation;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    /// <summary>
    /// Repository for config_mat_cell_attr_log rows; it only appends entries.
    /// </summary>
    public class ConfigMatCellAttrLogRepository : Repository<config_mat_cell_attr_log>, IConfigMatCellAttrLogRepository
    {
        public ConfigMatCellAttrLogRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }



        public bool Insert(config_mat_cell_attr_log data)
        {
            return Db.Insertable(data).ExecuteCommand() > 0;
        }
    }
}
