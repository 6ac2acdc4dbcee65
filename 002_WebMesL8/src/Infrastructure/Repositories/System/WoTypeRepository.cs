using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
  public  class WoTypeRepository:Repository<df_wo_type>,IWoTypeRepository
    {
        public WoTypeRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Returns every work-order type, unfiltered.
        /// </summary>
        public List<df_wo_type> GetWoTypeOption()
        {
            return Db.Queryable<df_wo_type>().ToList();
        }

    }
}
