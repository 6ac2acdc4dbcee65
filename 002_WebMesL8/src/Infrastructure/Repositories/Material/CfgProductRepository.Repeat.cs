/*
 * Reads and updates rows of mes_main.dbo.config_products and lists work orders by product code.
 * SqlSugar query builders handle the simple filters, and raw parameterized SQL handles the joins
 * and the bulk updates. Option upkeep comes as a matching pair: GetOptionProduct finds products
 * whose crystal, busbar, module spec, cell quantity or process id equals an option id, and
 * UpdateProductOption blanks exactly those five slots. Family and code-rule lookups sit beside
 * updates that clear or set the same columns. Writes report either affected-row counts or whether
 * that count was above zero.
 */
using System.Collections.Generic;
using SqlSugar;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    public class CfgProductRepository : Repository<config_products>, ICfgProductRepository
    {
        public CfgProductRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        public List<config_products> GetProductList(string productCode)
        {
            string sql = "SELECT * FROM mes_main.dbo.config_products WHERE product_code = @productCode";
            // The anonymous member productCode binds to @productCode by name; an unknown code
            // gives an empty list.
            return Db.SqlQueryable<config_products>(sql).AddParameters(new { productCode }).ToList();
        }

        public List<New_WorkOrder_info> GetWorkOrderList(string productCode)
        {
            string sql = "SELECT * FROM [mes_main].[dbo].[New_WorkOrder_info] WHERE product_code = @productCode";
            return Db.SqlQueryable<New_WorkOrder_info>(sql).AddParameters(new { productCode }).ToList();
        }

        public int Insert(config_products model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        public int UpdateProduct(ProductModel model)
        {
            // Writes six option triplets (id, description, value) for crystal type, busbar, cell
            // quantity, module spec, process type and feature code, plus family_code, and stamps
            // last_update from the server clock with GETDATE(); every column is overwritten
            // whether or not it changed.
            string sql = @"UPDATE mes_main.dbo.config_products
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
            // Member names must match the placeholders: model.CryType feeds @CryType and
            // model.ProductCode the WHERE key. Returns rows changed, so 0 means no product had
            // that code.
            return Db.Ado.ExecuteCommand(sql, new
            {
                model.CryType,
                model.CryTypeDesc,
                model.CryTypeValue,
                model.BusBarType,
                model.FamilyCode,
                model.BusBarDesc,
                model.BusBarValue,
                model.CellQty,
                model.CellQtyDesc,
                model.CellQtyValue,
                model.ModSpec,
                model.ModSpecDesc,
                model.ModSpecValue,
                model.Operator,
                model.ProcessType,
                model.ProcessDesc,
                model.ProcessValue,
                model.FeatureCode,
                model.FeatureDesc,
                model.FeatureValue,
                model.ProductCode
            });
        }

        public bool DeleteProduct(string productCode)
        {
            // Hard delete; false when the code matched no row.
            string sql = @"delete from mes_main.dbo.config_products WHERE product_code = @productCode";
            return Db.Ado.ExecuteCommand(sql, new { productCode }) > 0;
        }

        public List<config_products> GetOptionProduct(int optionId)
        {
            // The int is formatted into the text and held in the T-SQL variable @id, which all
            // five OR tests share. Example: optionId 12 returns every product whose crystal,
            // busbar, module spec, cell quantity or process id is 12.
            string sql = $@"
DECLARE @id INT
SET @id = {optionId}
SELECT * FROM mes_main.dbo.config_products WHERE crys_type_id = @id OR busbar_type_id = @id OR mod_spec_id = @id OR cell_qty = @id OR process_type = @id";
            return Db.Ado.SqlQuery<config_products>(sql);
        }

        public bool UpdateProductOption(int optionId)
        {
            // Each UPDATE resets only the slot that referenced the id, setting it to 0 with an
            // empty description and value. A product using id 12 in two slots has both cleared and
            // keeps its other slots.
            string sql = $@"
DECLARE @id INT
SET @id = {optionId}
UPDATE mes_main.dbo.config_products SET busbar_type_id = 0, busbar_type_desc = '', busbar_type_value = '' WHERE busbar_type_id = @id
UPDATE mes_main.dbo.config_products SET crys_type_id = 0, crys_type_desc = '', crys_type_value = '' WHERE crys_type_id = @id
UPDATE mes_main.dbo.config_products SET mod_spec_id = 0, mod_spec_desc = '', mod_spec_value = '' WHERE mod_spec_id = @id
UPDATE mes_main.dbo.config_products SET cell_qty = 0, cell_qty_desc = '', cell_qty_value = '' WHERE cell_qty = @id
UPDATE mes_main.dbo.config_products SET process_type = 0, process_type_desc = '', process_type_value = '' WHERE process_type = @id";
            // The affected count covers the whole batch, so the result is true if any of the five
            // updates changed a row.
            return Db.Ado.ExecuteCommand(sql) > 0;
        }

        public bool UpdateProductSerialCodeRule(string productCode, string serialCodeRule)
        {
            // Touches only SerialCodeRule; false when no product has that code.
            string sql = @"UPDATE mes_main.dbo.config_products SET SerialCodeRule = @serialCodeRule WHERE product_code = @productCode";
            return Db.Ado.ExecuteCommand(sql, new { serialCodeRule, productCode }) > 0;
        }

        public bool UpdateProductPalletCodeRule(string productCode, string palletCodeRule)
        {
            string sql = @"UPDATE mes_main.dbo.config_products SET PalletCodeRule = @palletCodeRule WHERE product_code = @productCode";
            return Db.Ado.ExecuteCommand(sql, new { palletCodeRule, productCode }) > 0;
        }

        public List<object> GetProductOption()
        {
            // The WHERE requires b.product_desc, so products without an authorization row drop out
            // despite the LEFT JOIN, while a NULL Authorized_state still passes through
            // ISNULL(...,1). Returns at most the 10000 newest products by create_date.
            string sql = $@"
SELECT top 10000 a.product_code productCode,
       b.product_desc productName,a.family_code familycode
FROM mes_main.dbo.config_products a
    LEFT JOIN mes_main.dbo.New_ProductAuthorizedState b
        ON a.product_code = b.product_code
WHERE  b.product_desc is  not null and ISNULL(b.Authorized_state, 1) = 1 
order by a.create_date desc";
            // No placeholders exist, so an empty parameter object is passed; rows come back
            // untyped with productCode, productName and familycode.
            return Db.SqlQueryable<object>(sql).AddParameters(new { }).ToList();
        }


        public List<object> GetProductPageList(GetProductPageModel model, ref int total)
        {
            // Here a product with no authorization row is kept, because ISNULL turns its missing
            // state into 1; the display name comes from master_part in mes_level4_iface.
            string sql = $@"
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
                sql = sql + " AND (a.product_code LIKE @SearchData OR c.descriptions LIKE @SearchData)";
            }
            // The clause above is appended only for a non-empty search, and the value is wrapped
            // for a contains match, e.g. "A1" becomes "%A1%". ToPageList returns one page and
            // writes the total match count into total.
            return Db.SqlQueryable<object>(sql).AddParameters(new { SearchData = "%"+model.SearchData+"%" }).ToPageList(model.Page, model.PageSize, ref total);
        }

        public List<config_products> GetProductByFamilyCode(string familyCode)
        {
            return Db.Queryable<config_products>().Where(it => it.family_code == familyCode).ToList();
        }

        public bool UpdateProductFamilyCode(string familyCode)
        {
            string sql = @"UPDATE mes_main.dbo.config_products SET family_code = '' WHERE family_code = @familyCode";
            return Db.Ado.ExecuteCommand(sql, new { familyCode }) > 0;
        }

        public List<config_products> CheckCodeRule(string codeRule)
        {
            // A rule counts as in use if it is the serial or the pallet rule of any product; an
            // empty list means no product uses it.
            return Db.Queryable<config_products>().Where(it => it.SerialCodeRule == codeRule || it.PalletCodeRule == codeRule)
                .ToList();
        }

        public List<config_products> CheckOption(DeleteSourceModel model)
        {
            // GroupName chooses which value column is compared with SourceValue, e.g. MOD_SIZE
            // checks mod_spec_value. WhereIF adds a condition only when its flag is true, so an
            // unrecognized GroupName applies no filter and returns every product.
            return Db.Queryable<config_products>()
                .WhereIF(model.GroupName == "BUSBAR", it => it.busbar_type_value == model.SourceValue)
                .WhereIF(model.GroupName == "CRYS_TYPE", it => it.crys_type_value == model.SourceValue)
                .WhereIF(model.GroupName == "CELL_QTY", it => it.cell_qty_value == model.SourceValue)
                .WhereIF(model.GroupName == "CELL_COLOR", it => it.cell_color_value == model.SourceValue)
                .WhereIF(model.GroupName == "MOD_SIZE", it => it.mod_spec_value == model.SourceValue)
                .WhereIF(model.GroupName == "PROCESS_TYPE", it => it.process_type_value == model.SourceValue)
                .WhereIF(model.GroupName == "FEATURE_CODE", it => it.feature_code_value == model.SourceValue)
                .ToList();
        }
    }
}
