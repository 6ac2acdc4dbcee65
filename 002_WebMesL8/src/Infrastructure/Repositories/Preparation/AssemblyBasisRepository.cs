using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    public class AssemblyBasisRepository : Repository<assembly_basis>, IAssemblyBasisRepository
    {
        public AssemblyBasisRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Returns true when at least one row was inserted.
        /// </summary>
        public bool Insert(assembly_basis data)
        {
            return base.Db.Insertable<assembly_basis>(data).ExecuteCommand() > 0;
        }
    }
}
