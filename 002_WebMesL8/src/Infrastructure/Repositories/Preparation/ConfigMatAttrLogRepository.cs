using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Repositories.Preparation;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    /// <summary>
    /// Repository for config_mat_attr_log rows; it only appends entries and offers no update or
    /// query of its own.
    /// </summary>
    public class ConfigMatAttrLogRepository : Repository<config_mat_attr_log>, IConfigMatAttrLogRepository
    {
        public ConfigMatAttrLogRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }



        /// <summary>
        /// Returns true when at least one row was inserted, so a zero affected count comes back as
        /// false rather than as an exception.
        /// </summary>
        public bool Insert(config_mat_attr_log data)
        {
            return Db.Insertable(data).ExecuteCommand() > 0;
        }
    }
}
