/*
 * Adds rows to assembly_Reprintlog through the Db object inherited from the Repository base class.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    public class AssemblyReprintLogRepository : Repository<assembly_Reprintlog>, IAssemblyReprintLogRepository
    {
        public AssemblyReprintLogRepository(IUnitOfWork unitOfWork) : base(unitOfWork) {}

        /// <summary>
        /// assembly_Reprintlog 数据表新增一行数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Insert(assembly_Reprintlog data)
        {
            // True when the insert reports at least one affected row, false otherwise.
            return Db.Insertable(data).ExecuteCommand() > 0;
        }
    }
}
