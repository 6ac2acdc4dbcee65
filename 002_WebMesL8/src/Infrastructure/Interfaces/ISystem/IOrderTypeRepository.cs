/*
 * Reads the list of work order types for option selection, without any filter parameter.
 */
using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    public interface IOrderTypeRepository : IRepository<df_order_type>
    {
        /// <summary>
        /// 获取工单类型
        /// </summary>
        /// <returns></returns>
        List<df_order_type> GetOrderTypeOption();
    }
}
