/*
 * Lists every df_order_type row through one unfiltered SqlSugar query.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class OrderTypeRepository : Repository<df_order_type>, IOrderTypeRepository
    {
        public OrderTypeRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public List<df_order_type> GetOrderTypeOption()
        {
            // Returns the whole table in no set order, or an empty list when it has no rows.
            return Db.Queryable<df_order_type>().ToList();
        }
    }
}
