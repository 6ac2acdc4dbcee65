/*
 * Provides data access for df_code_option records by inheriting all its operations from the
 * generic repository, built on the shared unit of work.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class DfCodeOptionRepository : Repository<df_code_option>, IDfCodeOptionRepository
    {
        public DfCodeOptionRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
