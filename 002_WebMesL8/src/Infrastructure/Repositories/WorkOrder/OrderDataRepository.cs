using Apewer.Source;
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class OrderDataRepository: Repository<OrderData>, Interfaces.IWorkOrder.IOrderDataRepository
    {
        public OrderDataRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        /// <summary>
        /// 获取订单列表
        /// </summary>
        /// <param name="model"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<object> GetOrderDataList(OrderTypePageModel model, ref int total)
        {

            // Inner caps at 2000 rows before paging, so pages past that count come back empty.
            // usedNum sums plan_qty across all work orders of the sale order; remainNum = TotalNum
            // − usedNum, e.g. 500 − 320 = 180, and it goes negative when work orders over-plan.
            // The part_type filter on the left-joined master_part drops orders with no matching
            // MODULE part.
            string sql = $@"
SELECT TOP(2000) od.Id,
       od.SaleOrder,
       ISNULL(mp.descriptions, '') productName,
       ISNULL(mp.bom_part_nbr, '') productCode,
       ISNULL(pro.family_code, '') familyCode,
       ISNULL(od.TotalNum, 0) TotalNum,
	   ISNULL(od.SaleNum, ISNULL(od.TotalNum, 0)) SaleNum,
	   ISNULL(od.PowerGear, '') PowerGear,
		 ISNULL(od.PowerGearRange1, '') PowerGearRange1,
		 ISNULL(od.PowerGearRange2, '') PowerGearRange2,
       ISNULL(
       (
           SELECT SUM(plan_qty)
           FROM mes_main.dbo.New_WorkOrder_info
           WHERE sale_order = od.SaleOrder
       ),
       0
             ) usedNum,
       (od.TotalNum - ISNULL(
                      (
                          SELECT SUM(plan_qty)
                          FROM mes_main.dbo.New_WorkOrder_info
                          WHERE sale_order = od.SaleOrder
                      ),
                      0
                            )
       ) remainNum,
       od.BeginTime,
       od.EndTime,
      isnull( oem.source_desc,od.Customer) Customer,
       od.InboundNum,
	   ISNULL(od.FactoryAlias, ISNULL(od.FactoryProfile, '')) as alias
FROM mes_main.dbo.OrderData od
    LEFT JOIN mes_level4_iface.dbo.master_part mp
        ON od.ProductCode = mp.bom_part_nbr
    left join mes_main.dbo.config_products pro
     on pro.product_code = od.ProductCode
		 left join mes_main.dbo.df_source oem on oem.source_value=od.Customer
 left join mes_level4_iface.dbo.customers c on c.cust_id = od.Customer
WHERE 1 = 1 and mp.part_type = 'MODULE'
      ";

            // The LIKE filter is added only when a sale order is given; the parameter is still
            // bound every time, as "%%" when the filter is empty.
            if (!string.IsNullOrEmpty(model.SaleOrder))
            {
                sql += " AND od.SaleOrder LIKE @SaleOrder";
            }
            // The ORDER BY is appended last, so it has to follow any WHERE clause that was added
            // before it.
            sql += " ORDER BY od.CreateTime DESC";
            return Db.SqlQueryable<object>(sql)
                .AddParameters(new { SaleOrder = "%"+ model.SaleOrder + "%"}).ToPageList(model.Page, model.PageSize, ref total);
        }


        /// <summary>
        /// 根据跟生成子订单
        /// </summary>
        /// <returns></returns>
        public List<object> GetOrderDataListByProductCode(string saleorder)
        {
            // An order with no work orders gets one row whose OnlineNum and OfflineNum are null,
            // because SUM over unmatched left-join rows is null and TotalNum minus null is null.
            string sql = @"SELECT a.SaleOrder, a.TotalNum,sum(b.plan_qty) as OnlineNum, a.TotalNum - sum(b.plan_qty) as OfflineNum
                         FROM mes_main.dbo.OrderData a 
                         left join mes_main.dbo.New_WorkOrder_info b
                         on a.SaleOrder = b.sale_order
                         WHERE a.SaleOrder = @saleorder
                         GROUP BY a.SaleOrder,a.TotalNum  ";



            return Db.SqlQueryable<object>(sql).AddParameters(new { saleorder = saleorder ?? "" }).ToList();

        }


        /// <summary>
        /// 添加订单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int AddOrderData(OrderData model)
        {
            // Returns the new identity value, not a count of rows.
            return Db.Insertable(model).ExecuteReturnIdentity();
        }



        /// <summary>
        /// 编辑订单信息
        /// </summary>
        /// <param name="customer"></param>
        /// <param name="totalNum"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool UpdateOrderData(int totalNum,long inboundNum,int saleNum,string PowerGear,string customer, int id,string begintime,string endtime,string PowerGearRange1,string PowerGearRange2)
        {
            // Null strings are stored as empty strings, so a cleared power gear or time is saved
            // as "" rather than null.
            var sql = "UPDATE mes_main.dbo.OrderData SET TotalNum = @totalNum, InboundNum = @inboundNum, Customer = @customer,SaleNum = @saleNum, PowerGear =@PowerGear,BeginTime=@begintime,EndTime=@endtime,PowerGearRange1=@PowerGearRange1,PowerGearRange2=@PowerGearRange2 WHERE Id = @id";
            int rowsAffected = Db.Ado.ExecuteCommand(sql, new
            {
                totalNum,
                inboundNum,
                customer = customer ?? "",
                saleNum,
                PowerGear = PowerGear ?? "",
                begintime = begintime ?? "",
                endtime = endtime ?? "",
                PowerGearRange1 = PowerGearRange1 ?? "",
                PowerGearRange2 = PowerGearRange2 ?? "",
                id
            });
            return rowsAffected > 0;
        }

        /// <summary>
        /// 删除订单信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool DeleteOrderData(int id)
        {
            // Hard delete; work orders that reference the sale order are left untouched here.
            int rowsAffected = Db.Deleteable<OrderData>().Where(it => it.Id == id).ExecuteCommand();
            return rowsAffected > 0;
        }


        /// <summary>
        /// 获取订单信息验证
        /// </summary>
        /// <param name="saleOrder"></param>
        /// <returns></returns>
        public List<OrderData> GetOrderDataForCheck(string saleOrder)
        {
            // A list is returned so callers can detect duplicate sale order numbers; an empty list
            // means the number is unused.
            return Db.Queryable<OrderData>().Where(it => it.SaleOrder == saleOrder).ToList();
        }

        /// <summary>
        /// 获取订单信息验证
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<OrderData> GetOrderDataForCheck(int id)
        {
            return Db.Queryable<OrderData>().Where(it => it.Id == id).ToList();
        }
        /// <summary>
        /// 获取订单选项
        /// </summary>
        /// <returns></returns>
        public List<OrderData> GetOrderDataOption()
        {
            return Db.Queryable<OrderData>().ToList();
        }

        /// <summary>
        /// 获取订单选项
        /// </summary>
        /// <returns></returns>
        public List<object> GetOrderOption()
        {
            // The very large TOP exists only to allow ORDER BY inside a statement used as a
            // subquery. Products without an authorized-state description are excluded.
            string sql = $@"SELECT top(100000000) od.Id,
       od.SaleOrder,
       ISNULL(mp.product_desc, '') productName,
       od.ProductCode,
       ISNULL(od.TotalNum, 0) TotalNum,
       ISNULL(od.PowerGearRange1, '') PowerGearRange1,
	   ISNULL(od.PowerGearRange2, '') PowerGearRange2,
       ISNULL(
       (
           SELECT SUM(plan_qty)
           FROM mes_main.dbo.New_WorkOrder_info
           WHERE sale_order = od.SaleOrder
       ),
       0
             ) usedNum,
       (od.TotalNum - ISNULL(
                      (
                          SELECT SUM(plan_qty)
                          FROM mes_main.dbo.New_WorkOrder_info
                          WHERE sale_order = od.SaleOrder
                      ),
                      0
                            )
       ) remainNum,
       od.BeginTime,
       od.EndTime,
        ISNULL(od.FactoryAlias, ISNULL(od.FactoryProfile, '')) as alias
FROM mes_main.dbo.OrderData od
    LEFT JOIN mes_main.dbo.New_ProductAuthorizedState mp
        ON od.ProductCode = mp.product_code
where mp.product_desc is not null
     order by od.CreateTime desc";


            return Db.SqlQueryable<object>(sql).AddParameters(new {}).ToList();
        }

        /// <summary>
        /// Unlike GetOrderDataList there is no row cap and no explicit ordering, so page contents
        /// follow the paging layer's default order.
        /// </summary>
        public List<object> GetOrderPageList(GetOrderPageModel model, ref int total)
        {
            string sql = $@"SELECT od.Id,
       od.SaleOrder,
       ISNULL(mp.descriptions, '') productName,
       od.ProductCode,
       ISNULL(od.TotalNum, 0) TotalNum,
       ISNULL(
       (
           SELECT SUM(plan_qty)
           FROM mes_main.dbo.New_WorkOrder_info
           WHERE sale_order = od.SaleOrder
       ),
       0
             ) usedNum,
       (od.TotalNum - ISNULL(
                      (
                          SELECT SUM(plan_qty)
                          FROM mes_main.dbo.New_WorkOrder_info
                          WHERE sale_order = od.SaleOrder
                      ),
                      0
                            )
       ) remainNum,
       od.BeginTime,
       od.EndTime
FROM mes_main.dbo.OrderData od
    LEFT JOIN mes_level4_iface.dbo.master_part mp
        ON od.ProductCode = mp.bom_part_nbr";

            if (!string.IsNullOrEmpty(model.SearchData))
            {
                sql += " WHERE od.SaleOrder LIKE @SaleOrder";
            }

            return Db.SqlQueryable<object>(sql).AddParameters(new { SaleOrder = "%" + model.SearchData + "%" }).ToPageList(model.Page, model.PageSize, ref total);
        }


    }
}
