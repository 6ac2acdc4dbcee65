/*
 * Keeps the process groups configured for each product, keyed by area and process type, in
 * mes_main.dbo.config_product_process. A display query joins these rows to config_process_group
 * and area names; the remaining methods insert rows, fetch or delete them by product, area and
 * type, list or reset rows of a process type, and list or delete all rows of a product.
 * GetProductProcessByProcessType and UpdateProcessType both key on ProcessTypeId, so the list
 * shows exactly the rows the reset changes.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    public class ProductProcessRepository : Repository<config_product_process>, IProductProcessRepository
    {
        public ProductProcessRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
            
        }


        /// <summary>
        /// 获取产品设置工序
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns></returns>
        public List<object> GetProductProcessList(string productCode)
        {
            // Filtering on b.product_code after the left join keeps only groups with a row for
            // this product, one output row per entry. area_code '*' shows a fixed all-areas label;
            // other codes take the df_areas description, null when unknown, and the subquery must
            // yield at most one row or SQL Server raises an error.
            string sql = @"
SELECT a.process_group_id,
       a.descriptions processGroupDesc,
       a.process_group_code processGroupName,
       b.ProcessTypeId,
       b.ProcessTypeName,
       b.area_code,
       (CASE b.area_code
            WHEN '*' THEN
                '全部车间'
            ELSE
        (
            SELECT descriptions
            FROM mes_main.dbo.df_areas
            WHERE area_code = b.area_code
        )
        END
       ) descriptions
FROM mes_main.dbo.config_process_group a
    LEFT JOIN mes_main.dbo.config_product_process b
        ON b.process_group_id = a.process_group_id
WHERE b.product_code = @ProductCode";

            // Rows come back as untyped objects with the aliases above.
            return Db.SqlQueryable<object>(sql).AddParameters(new
            {
                ProductCode = productCode
            }).ToList();
        }

        /// <summary>
        /// 新增产品流程
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int InsertProductProcess(config_product_process model)
        {
            // Returns the number of rows inserted.
            return Db.Insertable(model).ExecuteCommand();
        }

        /// <summary>
        /// 根据产品编码和车间查询
        /// </summary>
        /// <param name="productCode"></param>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        public List<config_product_process> GetProductProcessByProductAndArea(string productCode, string areaCode,int processTypeId)
        {
            // All three keys must match; an empty list means no such entry.
            string sql =
                "SELECT * FROM mes_main.dbo.config_product_process WHERE product_code = @ProductCode AND  area_code = @AreaCode AND ProcessTypeId = @ProcessTypeId";
            return Db.SqlQueryable<config_product_process>(sql).AddParameters(new
                {
                    ProductCode = productCode,
                    AreaCode = areaCode,
                    ProcessTypeId = processTypeId
                })
                .ToList();
        }
        /// <summary>
        /// 根据产品编码和车间删除产品工序
        /// </summary>
        /// <param name="productCode"></param>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        public bool DeleteProductProcessByProductAndArea(string productCode, string areaCode,int processTypeId)
        {
            // The int type id is interpolated, while product and area are bound, e.g. type 2
            // removes only that product's type-2 rows in the given area.
            string sql =
                $"DELETE FROM mes_main.dbo.config_product_process WHERE product_code = @ProductCode AND  area_code = @AreaCode AND ProcessTypeId = {processTypeId}";
            // True when at least one row was deleted.
            return Db.Ado.ExecuteCommand(sql, new { ProductCode = productCode, AreaCode = areaCode }) > 0;
        }

        /// <summary>
        /// 根据类型id查询产品设置
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public List<config_product_process> GetProductProcessByProcessType(int typeId)
        {
            // Rows of every product that uses the given type.
            return Db.Queryable<config_product_process>().Where(it => it.ProcessTypeId == typeId).ToList();
        }

        /// <summary>
        /// 根据类型id更新产品工序
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public bool UpdateProcessType(int typeId)
        {
            // Every row with the type gets ProcessTypeId 0 and an empty name, e.g. typeId 5 moves
            // all type-5 rows to 0; typeId is interpolated.
            string sql =
                $"UPDATE mes_main.dbo.config_product_process SET ProcessTypeId = 0, ProcessTypeName = '' WHERE ProcessTypeId = {typeId}";
            // True when any row was changed.
            return Db.Ado.ExecuteCommand(sql) > 0;
        }

        /// <summary>
        /// 根据产品编码查询工序设置
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns></returns>
        public List<config_product_process> GetProductProcessByProduct(string productCode)
        {
            // All entries of the product across areas and types; empty when none.
            return Db.Queryable<config_product_process>().Where(it => it.product_code == productCode).ToList();
        }

        /// <summary>
        /// 根据物料编码彻底删除
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns></returns>
        public bool DeleteProductProcessAll(string productCode)
        {
            // Removes all entries of the product regardless of area or type.
            string sql =
                "DELETE FROM mes_main.dbo.config_product_process WHERE product_code = @ProductCode";
            // True when at least one row existed and was deleted.
            return Db.Ado.ExecuteCommand(sql, new { ProductCode = productCode }) > 0;
        }
    }
}
