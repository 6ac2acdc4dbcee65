/*
 * Stores each product's sign-off state in mes_main.dbo.New_ProductAuthorizedState and lists
 * products in a given state together with their configuration, process group and family. The list
 * query starts from the state table and left-joins the other tables, so state rows without product
 * configuration still appear. The remaining methods insert, read, update and delete one state row
 * by product code through the inherited Db.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    public class ProductAuthorizedStateRepository : Repository<New_ProductAuthorizedState>, IProductAuthorizedStateRepository
    {
        public ProductAuthorizedStateRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        public List<object> GetProductList(int type)
        {
            // type is an int interpolated into the WHERE; product_status labels 1 and 0 separately
            // and anything else with a third label. Description prefers b, joined through
            // a.product_code, falling back to Pro.product_desc when config_products has no row.
            // Family code prefers the state row, then config_products, and family_code_desc
            // becomes an empty string when df_familys has no match. At most 2000 rows, newest
            // create_date first, with null dates last.
            string sql = $@"SELECT TOP(2000) ISNULL(Pro.product_code, a.product_code) AS product_code,
       ISNULL(b.product_desc, Pro.product_desc) product_code_desc,
       ISNULL(Pro.family_code, a.family_code) family_code,
       ISNULL(d.descriptions, '') family_code_desc,
       ISNULL(Pro.Authorized_state, 1) Authorized_state,
       a.process_group_id,
       crys_type_id,
       crys_type_desc,
       crys_type_value,
       busbar_type_id,
       busbar_type_desc,
       busbar_type_value,
       ISNULL(cell_qty, '') cell_qty,
       ISNULL(cell_qty_desc, '') cell_qty_desc,
	   ISNULL(cell_qty_value, '') cell_qty_value,
       cell_color_id,
       cell_color_desc,
       cell_color_value,
       mod_spec_id,
       mod_spec_desc,
       mod_spec_value,
       mod_weight,
       fg_code,
       create_date,
       c.descriptions process_group_desc,
       last_update,
       last_update_user,
       process_type,
       process_type_desc,
       feature_code,
       feature_code_desc,
       CASE
           WHEN Pro.Authorized_state = 1 THEN
               '已签核'
           WHEN Pro.Authorized_state = 0 THEN
               '未签核'
           ELSE
               '未知状态'
       END AS 'product_status',
	   a.SerialCodeRule,
	   a.PalletCodeRule
FROM mes_main.dbo.New_ProductAuthorizedState AS Pro
    LEFT JOIN mes_main.dbo.config_products a
        ON Pro.product_code = a.product_code
   -- LEFT JOIN mes_level4_iface.dbo.master_part b ON ISNULL(Pro.product_code, a.product_code) = b.bom_part_nbr AND b.part_type = 'MODULE'
LEFT JOIN mes_main.dbo.New_ProductAuthorizedState b on  b.product_code = a.product_code
    LEFT JOIN mes_main.dbo.config_process_group c
        ON a.process_group_id = c.process_group_id
    LEFT JOIN mes_main.dbo.df_familys d
        ON ISNULL(Pro.family_code, a.family_code) = d.family_code
WHERE Pro.Authorized_state = {type}
ORDER BY a.create_date DESC";
            // Returns untyped objects carrying the aliases above.
            return Db.Ado.SqlQuery<object>(sql).ToList();
        }

        public int Insert(New_ProductAuthorizedState model)
        {
            // Returns the number of rows inserted.
            return Db.Insertable(model).ExecuteCommand();
        }
        /// <summary>
        /// 查询产品签核状态
        /// </summary>
        /// <returns></returns>
        public New_ProductAuthorizedState GetProductState(string productCode)
        {
            string sql = "SELECT * FROM mes_main.dbo.New_ProductAuthorizedState WHERE product_code = @ProductCode";
            // Null when the product has no state row.
            return Db.Ado.SqlQuery<New_ProductAuthorizedState>(sql, new { ProductCode = productCode }).FirstOrDefault();
        }

        public int UpdateProduct(ProductModel model)
        {
            // The family description is copied from the first df_familys row with that code, or
            // set to null when the code is unknown.
            string sql = @"UPDATE mes_main.dbo.New_ProductAuthorizedState
SET family_code = @FamilyCode,
    family_desc = (select top 1 descriptions from mes_main.dbo.df_familys where family_code =@FamilyCode),
product_desc = @ProductDesc
WHERE product_code=@ProductCode ";
// Returns the affected row count; zero means no state row exists for the product.
return Db.Ado.ExecuteCommand(sql, new { FamilyCode = model.FamilyCode, ProductDesc = model.ProductDesc, ProductCode = model.ProductCode });
        }

        /// <summary>
        /// 删除产品签核状态
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns></returns>
        public bool DeleteProductState(string productCode)
        {
            string sql = "DELETE FROM mes_main.dbo.New_ProductAuthorizedState WHERE product_code = @ProductCode";
            // True when a row was deleted.
            return Db.Ado.ExecuteCommand(sql, new { ProductCode = productCode }) > 0;
        }

        /// <summary>
        /// Sets the sign-off state of one product.
        /// </summary>
        public bool UpdateState(string productCode, int state)
        {
            // The int state is interpolated while the product code is bound, e.g. state 0 gives
            // SET Authorized_state = 0.
            string sql = $"UPDATE mes_main.dbo.New_ProductAuthorizedState SET Authorized_state = {state} WHERE product_code = @ProductCode";
            // True when the product had a state row.
            return Db.Ado.ExecuteCommand(sql, new { ProductCode = productCode }) > 0;
        }
    }
}
