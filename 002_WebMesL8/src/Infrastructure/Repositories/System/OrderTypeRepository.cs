/*
 * Returns all df_order_type rows, with no filter or sort, via SqlSugar.
 */
using Apewer;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class OrderTypeRepository : Repository<df_order_type>, IOrderTypeRepository
    {
        public OrderTypeRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// 查询工单类型
        /// </summary>
        /// <returns></returns>
        public List<df_order_type> GetOrderTypeOption()
        {
            // Nothing is filtered or ordered, so callers receive the table as the database returns
            // it.
            return Db.Queryable<df_order_type>().ToList();
        }
    }
}
