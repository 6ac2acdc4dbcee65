using WebMes_L8.Domain.ViewModel.System;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;
namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// 菜单表
    /// </summary>
    public class DfMenuRepository : Repository<df_menu>, IDfMenuRepository
    {
        /// <summary>
        /// 菜单表
        /// </summary>
        public DfMenuRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }
    }
}
