using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    /// <summary>
    /// Repository for user role configuration; it adds nothing to the base repository.
    /// </summary>
    public class ConfigUserRoleRepository : Repository<config_userrole>, IConfigUserRoleRepository
    {
        public ConfigUserRoleRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }
    }
}
