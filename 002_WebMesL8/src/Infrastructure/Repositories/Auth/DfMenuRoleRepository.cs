using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    /// <summary>
    /// Repository for menu role definitions; it adds nothing to the base repository.
    /// </summary>
    public class DfMenuRoleRepository : Repository<df_menurole>, IDfMenuRoleRepository
    {
        public DfMenuRoleRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }
    }
}
