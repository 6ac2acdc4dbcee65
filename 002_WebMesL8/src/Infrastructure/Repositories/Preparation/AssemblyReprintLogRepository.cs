using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    public class AssemblyReprintLogRepository : Repository<assembly_Reprintlog>, IAssemblyReprintLogRepository
    {
        public AssemblyReprintLogRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// Returns true when the reprint log row was inserted, judged by an affected-row count
        /// above zero.
        /// </summary>
        public bool Insert(assembly_Reprintlog data)
        {
            return base.Db.Insertable<assembly_Reprintlog>(data).ExecuteCommand() > 0;
        }
    }
}
