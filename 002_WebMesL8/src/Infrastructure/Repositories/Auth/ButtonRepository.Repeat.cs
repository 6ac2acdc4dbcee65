/*
 * Reads the full button catalogue, ordered by module_name so that buttons of one module come out
 * next to each other.
 */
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

        public List<button> GetButtonList()
        {
            return Db.Queryable<button>().OrderBy(s => s.module_name).ToList();
        }
    }
}
