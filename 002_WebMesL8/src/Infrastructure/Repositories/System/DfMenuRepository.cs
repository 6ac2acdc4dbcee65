/*
 * Adds nothing beyond the constructor, which binds the repository base to df_menu through the unit
 * of work.
 */
using Microsoft.AspNetCore.Http;
using SqlSugar;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class DfMenuRepository : Repository<df_menu>, IDfMenuRepository
    {
        public DfMenuRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
