/*
 * Reads and writes the OrderData table through SqlSugar, using the Db client that comes from the
 * base Repository. The list, option and page queries are raw SQL. They join each order to product
 * data and compute, per sale order, the quantity already planned by New_WorkOrder_info rows
 * (usedNum) and what is left (remainNum). Lookups, insert and delete use SqlSugar's typed
 * builders, while the update is a hand-written statement.
 */
using SqlSugar;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IRepository;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class OrderDataRepository : Repository<OrderData>, IOrderDataRepository
    {
        public OrderDataRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        ///     获取订单列表
        /// </summary>
        /// <param name="model"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<object> GetOrderDataList(OrderTypePageModel model,ref int total)
        {
            // TOP(2000) together with the ORDER BY appended below keeps only the 2000 most
            // recently created orders, so paging and total cover at most that many rows. The
            // mp.part_type filter drops orders that have no MODULE row in master_part, despite the
            // LEFT JOIN. SaleNum falls back to TotalNum and then 0. Customer shows the matching
            // df_source description when one exists. alias prefers FactoryAlias over
            // FactoryProfile.
            string sql = @"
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

            // An empty search returns every order; otherwise the sale order is matched as a
            // substring, and WHERE 1 = 1 lets the clause start with AND.
            if (!string.IsNullOrEmpty(model.SaleOrder))
            {
                sql += " AND od.SaleOrder LIKE @SaleOrder";
            }

            // ORDER BY is appended after all filters and also decides which 2000 rows TOP keeps.
            sql += " ORDER BY od.CreateTime DESC";

            // Returns only the requested page and writes the count of all matching rows into
            // total.
            return Db.SqlQueryable<object>(sql)
                .AddParameters(new
                {
                    SaleOrder = "%" + model.SaleOrder + "%"
                })
                .ToPageList(model.Page, model.PageSize, ref total);
        }

        public List<object> GetOrderDataListByProductCode(string saleorder)
        {
            // Returns one row with the total, the summed plan_qty of the order's work orders as
            // OnlineNum, and the difference as OfflineNum. An order without work orders still
            // yields a row because of the LEFT JOIN, but SUM is then NULL, so both figures come
            // back NULL rather than 0.
            string sql = $@"SELECT a.SaleOrder, a.TotalNum,sum(b.plan_qty) as OnlineNum, a.TotalNum - sum(b.plan_qty) as OfflineNum
                         FROM mes_main.dbo.OrderData a 
                         left join mes_main.dbo.New_WorkOrder_info b
                         on a.SaleOrder = b.sale_order
                         WHERE a.SaleOrder = @SaleOrder
                         GROUP BY a.SaleOrder,a.TotalNum  ";
            return Db.SqlQueryable<object>(sql)
                .AddParameters(new
                {
                    SaleOrder = saleorder ?? ""
                })
                .ToList();
        }

        /// <summary>
        /// Returns the identity generated for the new row, not an affected-row count.
        /// </summary>
        public int AddOrderData(OrderData model)
        {
            return Db.Insertable(model).ExecuteReturnIdentity();
        }

        /// <summary>
        /// Overwrites all nine columns in one statement, so callers must pass current values for
        /// fields they do not mean to change. SaleOrder and ProductCode stay as they are, and null
        /// strings are stored as empty strings.
        /// </summary>
        public bool UpdateOrderData(int totalNum, long inboundNum, int saleNum, string PowerGear, string customer, int id, string begintime, string endtime,string PowerGearRange1, string PowerGearRange2)
        {
            var sql = "UPDATE mes_main.dbo.OrderData SET TotalNum = @TotalNum, InboundNum = @InboundNum, Customer = @Customer,SaleNum = @SaleNum, PowerGear =@PowerGear,BeginTime=@BeginTime,EndTime=@EndTime,PowerGearRange1=@PowerGearRange1,PowerGearRange2=@PowerGearRange2 WHERE Id = @Id";

            return Db.Ado.ExecuteCommand(sql, new
            {
                TotalNum = totalNum,
                InboundNum = inboundNum,
                Customer = customer ?? "",
                SaleNum = saleNum,
                PowerGear = PowerGear ?? "",
                BeginTime = begintime ?? "",
                EndTime = endtime ?? "",
                PowerGearRange1 = PowerGearRange1 ?? "",
                PowerGearRange2 = PowerGearRange2 ?? "",
                Id = id
            }) > 0;
        }

        public bool DeleteOrderData(int id)
        {
            return Db.Deleteable<OrderData>().Where(it => it.Id == id).ExecuteCommand() > 0;
        }

        /// <summary>
        /// Exact match on the sale order; returns an empty list when none matches.
        /// </summary>
        public List<OrderData> GetOrderDataForCheck(string saleOrder)
        {
            return Db.Queryable<OrderData>().Where(it => it.SaleOrder == saleOrder).ToList();
        }

        public List<OrderData> GetOrderDataForCheck(int id)
        {
            return Db.Queryable<OrderData>().Where(it => it.Id == id).ToList();
        }

        public List<OrderData> GetOrderDataOption()
        {
            return Db.Queryable<OrderData>().ToList();
        }

        public List<object> GetOrderOption()
        {
            // Unpaged option list: the product_desc IS NOT NULL test drops orders without a
            // matching New_ProductAuthorizedState row. For example, a TotalNum of 1000 with
            // work-order plans of 300 and 250 gives usedNum 550 and remainNum 450. remainNum turns
            // negative when the plans exceed the total.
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

            return Db.SqlQueryable<object>(sql)
                .AddParameters(new
                {
                })
                .ToList();
        }
        /// <summary>
        ///     获取订单列表
        /// </summary>
        /// <param name="model"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<object> GetOrderPageList(GetOrderPageModel model,ref int total)
        {
            // Unlike the first list query, there is no TOP, MODULE filter or ORDER BY, so orders
            // without a master_part match are paged too, with an empty productName.
            var sql = $@"SELECT od.Id,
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
                // The base SQL has no WHERE, so the search opens one here; any further filter must
                // use AND when a search is present.
                sql += " WHERE od.SaleOrder LIKE @SaleOrder";
            }

            // Wraps SearchData in % for a substring match; with no search term the parameter is
            // passed but not referenced.
            return Db.SqlQueryable<object>(sql)
                .AddParameters(new
                {
                    SaleOrder = "%" + model.SearchData + "%"
                })
                .ToPageList(model.Page, model.PageSize, ref total);
        }
    }
}
