using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    public class DfUserRoleRepository : Repository<df_userrole>, IDfUserRoleRepository
    {
        public DfUserRoleRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }
    }
}
