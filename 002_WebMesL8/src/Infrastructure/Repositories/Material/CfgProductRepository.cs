/*
 * Maintains the product rows of mes_main.dbo.config_products and answers product, work-order,
 * family and code-rule lookups against them, using SqlSugar builders and raw SQL with named
 * parameters. Paired operations share column sets: GetOptionProduct and UpdateProductOption both
 * address the crystal, busbar, module spec, cell quantity and process id slots.
 * GetProductByFamilyCode and UpdateProductFamilyCode both key on family_code. The option and paged
 * lists return untyped rows joined with the authorization table, and QueryByCodeFamilyCode returns
 * a single untyped row.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SqlSugar;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.unitOfWork;
using Apewer;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    public class CfgProductRepository : Repository<config_products>, ICfgProductRepository
    {
        public CfgProductRepository(IUnitOfWork unitOfWork)
           : base(unitOfWork)
        { }

        public List<config_products> GetProductList(string productCode)
        {
            var strsql = "SELECT * FROM mes_main.dbo.config_products WHERE product_code = @ProductCode";
            return Db.SqlQueryable<config_products>(strsql).AddParameters(new { ProductCode = productCode }).ToList();
        }

        public List<New_WorkOrder_info> GetWorkOrderList(string productCode)
        {
            var strsql = "SELECT * FROM [mes_main].[dbo].[New_WorkOrder_info] WHERE product_code = @ProductCode";
            return Db.SqlQueryable<New_WorkOrder_info>(strsql).AddParameters(new { ProductCode = productCode }).ToList();
        }

        public int Insert(config_products model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        public int UpdateProduct(ProductModel model)
        {
            // One statement rewrites all six option triplets (id, description, value), family_code
            // and the last_update/last_update_user pair. The timestamp is taken from the database
            // server via GETDATE().
            var strsql = @"UPDATE mes_main.dbo.config_products
SET crys_type_id = @CryType,
    crys_type_desc = @CryTypeDesc,
    crys_type_value = @CryTypeValue,
    busbar_type_id = @BusBarType,
    family_code=@FamilyCode,
    busbar_type_desc = @BusBarDesc,
    busbar_type_value = @BusBarValue,
    cell_qty = @CellQty,
    cell_qty_desc = @CellQtyDesc,
    cell_qty_value = @CellQtyValue,
    mod_spec_id = @ModSpec,
    mod_spec_desc = @ModSpecDesc,
    mod_spec_value = @ModSpecValue,
    last_update = GETDATE(),
    last_update_user = @Operator,
    process_type = @ProcessType,
    process_type_desc = @ProcessDesc,
    process_type_value = @ProcessValue,
    feature_code = @FeatureCode,
    feature_code_desc = @FeatureDesc,
    feature_code_value = @FeatureValue
WHERE product_code=@ProductCode";
            // Anonymous members keep the model's property names so they bind to the same-named
            // placeholders, e.g. model.BusBarDesc to @BusBarDesc. rows is 0 when no product has
            // model.ProductCode.
            var rows = Db.Ado.ExecuteCommand(strsql, new
            {
                model.CryType, model.CryTypeDesc, model.CryTypeValue, model.BusBarType, model.FamilyCode,
                model.BusBarDesc, model.BusBarValue, model.CellQty, model.CellQtyDesc, model.CellQtyValue, model.ModSpec,
                model.ModSpecDesc, model.ModSpecValue, model.Operator, model.ProcessType, model.ProcessDesc, model.ProcessValue,
                model.FeatureCode, model.FeatureDesc, model.FeatureValue, model.ProductCode
            });
            return rows;
        }

        public bool DeleteProduct(string productCode)
        {
            var strsql = "delete from mes_main.dbo.config_products WHERE product_code = @ProductCode";
            // Removes the product row outright; true only if something was deleted.
            return Db.Ado.ExecuteCommand(strsql, new { ProductCode = productCode }) > 0;
        }

        public List<config_products> GetOptionProduct(int optionId)
        {
            // string.Format puts the integer into the batch, where five OR tests reuse @id.
            // Example: optionId 7 returns products having 7 as crystal, busbar, module spec, cell
            // quantity or process id.
            var strsql = string.Format(@"
DECLARE @id INT
SET @id = {0}
SELECT * FROM mes_main.dbo.config_products WHERE crys_type_id = @id OR busbar_type_id = @id OR mod_spec_id = @id OR cell_qty = @id OR process_type = @id", optionId);
            return Db.Ado.SqlQuery<config_products>(strsql);
        }

        public bool UpdateProductOption(int optionId)
        {
            // Slot by slot, any id equal to optionId becomes 0 and its description and value
            // become empty; other slots of the same product stay unchanged.
            var strsql = string.Format(@"
DECLARE @id INT
SET @id = {0}
UPDATE mes_main.dbo.config_products SET busbar_type_id = 0, busbar_type_desc = '', busbar_type_value = '' WHERE busbar_type_id = @id
UPDATE mes_main.dbo.config_products SET crys_type_id = 0, crys_type_desc = '', crys_type_value = '' WHERE crys_type_id = @id
UPDATE mes_main.dbo.config_products SET mod_spec_id = 0, mod_spec_desc = '', mod_spec_value = '' WHERE mod_spec_id = @id
UPDATE mes_main.dbo.config_products SET cell_qty = 0, cell_qty_desc = '', cell_qty_value = '' WHERE cell_qty = @id
UPDATE mes_main.dbo.config_products SET process_type = 0, process_type_desc = '', process_type_value = '' WHERE process_type = @id", optionId);
            // The affected count spans all five statements, so true means at least one product
            // lost a reference.
            return Db.Ado.ExecuteCommand(strsql) > 0;
        }

        public bool UpdateProductSerialCodeRule(string productCode, string serialCodeRule)
        {
            var strsql = "UPDATE mes_main.dbo.config_products SET SerialCodeRule = @SerialCodeRule WHERE product_code = @ProductCode";
            // A null rule is stored as an empty string rather than NULL; false when the product
            // code matches nothing.
            return Db.Ado.ExecuteCommand(strsql, new { SerialCodeRule = serialCodeRule ?? "", ProductCode = productCode }) > 0;
        }
        public bool UpdateProductPalletCodeRule(string productCode, string palletCodeRule)
        {
            var strsql = "UPDATE mes_main.dbo.config_products SET PalletCodeRule = @PalletCodeRule WHERE product_code = @ProductCode";
            return Db.Ado.ExecuteCommand(strsql, new { PalletCodeRule = palletCodeRule ?? "", ProductCode = productCode }) > 0;
        }


        public List<object> GetProductOption()
        {
            // The non-null product_desc test discards products lacking an authorization row
            // despite the LEFT JOIN, while ISNULL(...,1) lets a NULL state count as authorized.
            // Returns at most 10000 rows, newest create_date first.
            var strsql = @"
SELECT top 10000 a.product_code productCode,
       b.product_desc productName,a.family_code familycode
FROM mes_main.dbo.config_products a
    LEFT JOIN mes_main.dbo.New_ProductAuthorizedState b
        ON a.product_code = b.product_code
WHERE  b.product_desc is  not null and ISNULL(b.Authorized_state, 1) = 1 
order by a.create_date desc";
            // No placeholders exist, so an empty parameter object is passed; rows come back
            // dynamic with productCode, productName and familycode.
            var list = Db.SqlQueryable<dynamic>(strsql).AddParameters(new
            {
            }).ToList();
            return list;
        }

        public List<object> GetProductPageList(GetProductPageModel model, ref int total)
        {
            // ISNULL turns a missing authorization row into state 1, so products without one are
            // listed too; names come from master_part in mes_level4_iface.
            var strsql = @"
SELECT a.product_code productCode,
       c.descriptions productName
FROM mes_main.dbo.config_products a
    LEFT JOIN mes_main.dbo.New_ProductAuthorizedState b
        ON a.product_code = b.product_code
    LEFT JOIN mes_level4_iface.dbo.master_part c
        ON a.product_code = c.bom_part_nbr
WHERE ISNULL(b.Authorized_state, 1) = 1";
            if (!string.IsNullOrEmpty(model.SearchData))
            {
                strsql += " AND (a.product_code LIKE @SearchData OR c.descriptions LIKE @SearchData)";
            }
            // The search value is wrapped as "%value%", e.g. "A1" becomes "%A1%", and is used only
            // when the clause was appended. total receives the match count across all pages.
            var result = Db.SqlQueryable<dynamic>(strsql)
                .AddParameters(new { SearchData = "%" + model.SearchData + "%" })
                .ToPageList(model.Page, model.PageSize, ref total);
            return result;
        }

        public List<config_products> GetProductByFamilyCode(string familyCode)
        {
            return Db.Queryable<config_products>().Where(it => it.family_code == familyCode).ToList();
        }

        public bool UpdateProductFamilyCode(string familyCode)
        {
            var strsql = "UPDATE mes_main.dbo.config_products SET family_code = '' WHERE family_code = @FamilyCode";
            // Blanks family_code on every product linked to the family; false when none were
            // linked.
            return Db.Ado.ExecuteCommand(strsql, new { FamilyCode = familyCode }) > 0;
        }

        public List<config_products> CheckCodeRule(string codeRule)
        {
            // Matches the rule against both SerialCodeRule and PalletCodeRule; an empty list means
            // no product uses it.
            var list = Db.Queryable<config_products>()
                .Where(it => it.SerialCodeRule == codeRule || it.PalletCodeRule == codeRule).ToList();
            return list;
        }

        public List<config_products> CheckOption(DeleteSourceModel model)
        {
            // Only a WhereIF whose GroupName test is true adds a condition, e.g. CELL_QTY compares
            // cell_qty_value. A GroupName outside the seven listed adds none, and the whole table
            // is returned.
            var list = Db.Queryable<config_products>()
                .WhereIF(model.GroupName == "BUSBAR", it => it.busbar_type_value == model.SourceValue)
                .WhereIF(model.GroupName == "CRYS_TYPE", it => it.crys_type_value == model.SourceValue)
                .WhereIF(model.GroupName == "CELL_QTY", it => it.cell_qty_value == model.SourceValue)
                .WhereIF(model.GroupName == "CELL_COLOR", it => it.cell_color_value == model.SourceValue)
                .WhereIF(model.GroupName == "MOD_SIZE", it => it.mod_spec_value == model.SourceValue)
                .WhereIF(model.GroupName == "PROCESS_TYPE", it => it.process_type_value == model.SourceValue)
                .WhereIF(model.GroupName == "FEATURE_CODE", it => it.feature_code_value == model.SourceValue)
                .ToList();
            return list;
        }



        public dynamic QueryByCodeFamilyCode(string productCode)
        {
            var sql = "select product_code, family_code, process_type_value part_type from mes_main.dbo.config_products where product_code = @product_code";
            // A null code is sent as an empty string. The row carries product_code, family_code
            // and process_type_value renamed to part_type, and FirstOrDefault gives null when no
            // product matches.
            return Db.Ado.SqlQuery<object>(sql, new { product_code = productCode ?? string.Empty }).FirstOrDefault();
        }
    }

}
