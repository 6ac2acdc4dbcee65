using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    public class ButtonRepository : Repository<button>, IButtonRepository
    {
        public ButtonRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// 获取系统所有按钮
        /// </summary>
        /// <returns></returns>
        public List<button> GetButtonList()
        {
            // Sorted by module_name so that buttons can be shown grouped by module.
            return Db.Queryable<button>().OrderBy(s => s.module_name, OrderByType.Asc).ToList();
        }
    }
}
