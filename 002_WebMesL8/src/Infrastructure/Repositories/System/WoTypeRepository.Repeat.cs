/*
 * Reads every work order type row from df_wo_type, with no filter or ordering, as an option list.
 */
using WebMes_L8.Infrastructure.Entity;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;
using System.Collections.Generic;
using System.Linq;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class WoTypeRepository : Repository<df_wo_type>, IWoTypeRepository
    {
        public WoTypeRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        public List<df_wo_type> GetWoTypeOption()
        {
            return Db.Queryable< df_wo_type> ().ToList();
        }
    }
}
