/*
 * Repository contract for OrderData records. It covers paged listing, insert, a field-by-field
 * update, delete by id, checks by sale order or by id, dropdown options, and a lookup by sale
 * order.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    public interface IOrderDataRepository : IRepository<OrderData>
    {
        /// <summary>
        /// Returns rows for the page model; the ref total parameter lets the implementation write a
        /// second count back to the caller alongside the list.
        /// </summary>
        List<object> GetOrderDataList(OrderTypePageModel model, ref int total);

        int AddOrderData(OrderData model);

        bool UpdateOrderData(int totalNum, long inboundNum, int saleNum, string PowerGear, string customer, int id, string begintime, string endtime, string PowerGearRange1, string PowerGearRange2);

        bool DeleteOrderData(int id);

        List<OrderData> GetOrderDataForCheck(string saleOrder);

        List<OrderData> GetOrderDataForCheck(int id);

        List<OrderData> GetOrderDataOption();

        List<object> GetOrderOption();

        List<object> GetOrderPageList(GetOrderPageModel model, ref int total);

        /// <summary>
        /// 批量查询databinding接口
        /// </summary>
        /// <param name="saleorder"></param>
        /// <returns></returns>
        List<object> GetOrderDataListByProductCode(string saleorder);
    }
}
