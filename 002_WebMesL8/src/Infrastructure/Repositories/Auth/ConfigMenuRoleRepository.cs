using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    public class ConfigMenuRoleRepository : Repository<config_menurole>, IConfigMenuRoleRepository
    {
        public ConfigMenuRoleRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }
    }
}
