/*
 * Provides material-configuration and material-return data access over SqlSugar. It covers
 * config_bom_mfg rows per workorder, nameplate power-grade rows, return and stock-check headers
 * and lines, origin-batch quantities, order data, and pallet details for stock entry. Most methods
 * send one parameterised statement. Queries that filter on a list of any length build their OR
 * chain or IN list from numbered placeholders returned by AddListParameters, which also fills the
 * shared SugarParameter list. SetSupplierCode instead builds literal SQL after EscapeSql doubles
 * the quotes. No method starts a transaction, so a request written as header, lines and quantity
 * updates relies on the caller's ordering.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;

using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.unitOfWork;



namespace WebMes_L8.Infrastructure.Repositories.Material
{
    /// <summary>
    /// Methods return entities, or untyped rows when a query joins descriptions from other
    /// databases such as mes_level4_iface and mes_auth.
    /// </summary>
    public class CfgBomMfgRepository : Repository<config_bom_mfg>, ICfgBomMfgRepository
    {
        public CfgBomMfgRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// Lookup that ignores the workorder: every configured row for a product and part,
        /// whichever workorder it belongs to.
        /// </summary>
        public List<config_bom_mfg> GetBomMfgListWithProduct(UniqueEBomLot model)
        {
            var sql = @"SELECT * FROM mes_main.dbo.config_bom_mfg WHERE product_code = @ProductCode AND bom_part_nbr = @BomPartNbr";
            return Db.SqlQueryable<config_bom_mfg>(sql).AddParameters(new
            { ProductCode = model.ProductCode, BomPartNbr = model.BomPartNbr }).ToList();
        }

        public List<config_bom_mfg> GetBomMfgList(UniqueEBomLot model)
        {
            // Adds the workorder to the product-and-part match, so only that workorder's rows are
            // returned.
            var sql = @"SELECT * FROM mes_main.dbo.config_bom_mfg WHERE workorder = @WorkOrder AND product_code = @ProductCode AND bom_part_nbr = @BomPartNbr";
            return Db.SqlQueryable<config_bom_mfg>(sql).AddParameters(new
            { WorkOrder = model.WorkOrder, ProductCode = model.ProductCode, BomPartNbr = model.BomPartNbr }).ToList();
        }

        public int AddBomMfg(config_bom_mfg model)
        {
            // Returns the insert's row count, which is 1 when the entity was written.
            return Db.Insertable<config_bom_mfg>(model).ExecuteCommand();
        }

        public bool AddNamePlate(NameplatePowerGradeConfig model)
        {
            // global:: starts the lookup at the global namespace, so the call binds to the
            // top-level Extensions class whatever namespaces are imported; both timestamps use the
            // same flags.
            string createtime = global::Extensions.Lucid(model.CreatTime, true, true, true, false);
            string lastupdate = global::Extensions.Lucid(model.LastUpdateTime, true, true, true, false);
            // The placeholders @createtime and @lastupdate must match the anonymous property names
            // below, not the column names CreatTime and LastUpdateTime.
            var sql = @"   insert into [mes_level2_iface].[dbo].[NameplatePowerGradeConfig]
                          ([product_code],[workorder],[family_code],[power_grade],[current_grade]
                            ,[vmp],[imp],[voc],[isc]
                            ,[reserved1],[reserved2],[reserved3],[reserved4]
                            ,[CreatTime],[LastUpdateTime])
                            values (@product_code,@workorder,@family_code,@power_grade,@current_grade
                            ,@vmp,@imp,@voc,@isc
                            ,@reserved1,@reserved2,@reserved3,@reserved4,@createtime,@lastupdate)";
            // Interpolating each value into a string gives its text form, and a null becomes an
            // empty string, so none of the fifteen values is sent as NULL. True means at least one
            // row was inserted.
            return Db.Ado.ExecuteCommand(sql, new
            {
                product_code = $"{model.product_code}",
                workorder = $"{model.workorder}",
                family_code = $"{model.family_code}",
                power_grade = $"{model.power_grade}",
                current_grade = $"{model.current_grade}",
                vmp = $"{model.vmp}",
                imp = $"{model.imp}",
                voc = $"{model.voc}",
                isc = $"{model.isc}",
                reserved1 = $"{model.reserved1}",
                reserved2 = $"{model.reserved2}",
                reserved3 = $"{model.reserved3}",
                reserved4 = $"{model.reserved4}",
                createtime = $"{createtime}",
                lastupdate = $"{lastupdate}"
            }) > 0;
        }

        public int AddBackMfg(List<BatchMaterialBack> model)
        {

            // One Insertable call covers the whole list, and the int is the sum of rows written.
            return Db.Insertable<BatchMaterialBack>(model).ExecuteCommand();
        }

        public int AddBackMfg(List<BatchMaterialCheck> model)
        {

            // Stock-check lines; this overload is chosen over the other by the list's element
            // type.
            return Db.Insertable<BatchMaterialCheck>(model).ExecuteCommand();
        }

        public bool UpdateBackBatchQty(string OrigLot, string OrigId, string WorkOrder, double BackQty, double SurplusQty, double UsedQty)
        {
            // Overwrites the three quantity columns with the caller's values. To record a return,
            // the caller reads the row first with GetBackQty and passes the new totals.
            var sql1 = "UPDATE mes_main.dbo.batches_OriginBatches SET back_qty = @BackQty,surplus_qty = @SurplusQty,used_qty=@UsedQty where orig_batch_nbr = @OrigLot and Id = @OrigId and workorder = @WorkOrder";
            // False when no batch matches orig_batch_nbr, Id and workorder together.
            return Db.Ado.ExecuteCommand(sql1, new { BackQty = BackQty, SurplusQty = SurplusQty, UsedQty = UsedQty, OrigLot = OrigLot, OrigId = OrigId, WorkOrder = WorkOrder }) > 0;
        }

        public List<batches_OriginBatches> GetBackQty(string OrigLot, string OrigId, string WorkOrder, double BackQty)
        {
            // Uses the same three keys as UpdateBackBatchQty, so it returns the row that update
            // would change.
            var sql = "SELECT * FROM mes_main.dbo.batches_OriginBatches where orig_batch_nbr = @OrigLot and Id = @OrigId and workorder = @WorkOrder";
            return Db.SqlQueryable<batches_OriginBatches>(sql).AddParameters(new  { WorkOrder = WorkOrder, OrigLot = OrigLot, OrigId = OrigId }).ToList();
        }

        public List<pack_material_lot> GetBackLotQty(string lotNbr, string WorkOrder)
        {
            // Restricted to one workorder, so the same lot number under another workorder is not
            // returned.
            var sql = "SELECT * FROM [mes_main].[dbo].[pack_material_lot] where lot_nbr = @lotNbr and workorder = @WorkOrder";
            return Db.SqlQueryable<pack_material_lot>(sql).AddParameters(new { lotNbr = lotNbr, WorkOrder = WorkOrder }).ToList();
        }

        public List<MaterialBack> GetBackMfg(string backNum)
        {
            return Db.Queryable<MaterialBack>().Where(it => it.backNum == backNum).ToList();
        }


        public int AddBackLotMfg(List<ZPMaterialBack> model)
        {

            // Packaging-lot return lines, listed later by GetLotMaterial through their backNum.
            return Db.Insertable<ZPMaterialBack>(model).ExecuteCommand();
        }

        public int AddBackApplication(MaterialBack model)
        {

            // Header of a return or transfer request; its lines and its GetApply entry are tied to
            // it by backNum.
            return Db.Insertable<MaterialBack>(model).ExecuteCommand();
        }

        public int AddBackApplication(MaterialCheck model)
        {

            // Stock-check header, listed by GetMaterialCheck.
            return Db.Insertable<MaterialCheck>(model).ExecuteCommand();
        }

        public bool DeleteBomMfg(string workOrder, string bomPartNbr)
        {
            // Deletes the part's rows for the workorder across all of its products and process
            // codes.
            var sql = "DELETE mes_main.dbo.config_bom_mfg WHERE workorder = @WorkOrder AND bom_part_nbr = @BomPartNbr";
            return Db.Ado.ExecuteCommand(sql, new { WorkOrder = workOrder, BomPartNbr = bomPartNbr }) > 0;
        }

        public bool DeleteBomMfgByWo(string workOrder)
        {
            // Removes every configuration row of the workorder; true if any existed.
            var sql = "DELETE mes_main.dbo.config_bom_mfg WHERE workorder = @WorkOrder";
            return Db.Ado.ExecuteCommand(sql, new { WorkOrder = workOrder }) > 0;
        }

        //根据工单获取配置
        public List<config_bom_mfg> GetBomMfgByWo(string workOrder)
        {
            // Entity rows for the workorder, using the same filter as DeleteBomMfgByWo.
            return Db.Queryable<config_bom_mfg>().Where(it => it.workorder == workOrder).ToList();
        }

        //根据工单获取铭牌功率档配置
        public List<object> GetNameplateByWo(string workOrder)
        {
            // SELECT * read into object rows, so the columns follow the nameplate table as it
            // stands.
            var sql = @"SELECT * FROM [mes_level2_iface].[dbo].[NameplatePowerGradeConfig] WHERE workorder = @WorkOrder";
            return Db.SqlQueryable<object>(sql).AddParameters(new { WorkOrder = workOrder }).ToList();
        }


        //根据功率电流等匹配工单铭牌功率档配置
        public List<object> GetNameplateByWoGrade(string workOrder,string power, string current,string familycode ,string product)
        {


            // All five values must match; every matching row is returned, so duplicates of the
            // combination come back together.
            var sql = @"SELECT * FROM [mes_level2_iface].[dbo].[NameplatePowerGradeConfig] 
                 WHERE  workorder = @WorkOrder and power_grade = @power and current_grade = @Current and family_code = @FamilyCode and product_code = @Product";
            return Db.SqlQueryable<object>(sql).AddParameters(new { WorkOrder = workOrder,power = power, Current = current, FamilyCode = familycode, Product = product }).ToList();
            
        }

        public List<config_bom_mfg> GetBomMfgByWo(string workOrder, string bomPartNbr, string processCode)
        {
            // Configuration rows of one part at one process code within the workorder.
            return Db.Queryable<config_bom_mfg>().Where(it => (it.workorder == workOrder && it.bom_part_nbr == bomPartNbr && it.process_code == processCode)).ToList();
        }

        //根据工单获取配置
        public List<object> GetMBomByWo(string workOrder)
        {
            // The WHERE on a.workorder keeps only config rows that have a New_WorkOrder_info entry
            // with the same workorder and product_code; the part description and process name stay
            // null when their lookups miss.
            var sql = @"SELECT c.*, b.descriptions,d.descriptions process_name
                FROM mes_main.dbo.config_bom_mfg c
                left join [mes_main].[dbo].[New_WorkOrder_info] a
                on a.workorder = c.workorder and a.product_code = c.product_code
                left join mes_main.dbo.df_processes d on c.process_code = d.process_code
                LEFT JOIN mes_level4_iface.dbo.master_part b ON c.bom_part_nbr = b.bom_part_nbr 
                WHERE a.workorder = @WorkOrder";
            return Db.SqlQueryable<object>(sql).AddParameters(new { WorkOrder = workOrder }).ToList();
        }
        
        public List<object> GetMBomByWoMaterial(string workOrder, List<BackOrigMaterialList> data)
        {
            // @WorkOrder is added first; AddListParameters then appends one @PartN per item to
            // this same list.
            var parameters = new List<SugarParameter> { new SugarParameter("@WorkOrder", workOrder) };
            // Example: items X and Y give "@Part0 or a.bom_part_nbr =@Part1". An empty list still
            // gives "@Part0", bound to an empty string.
            var strlist = string.Join(" or a.bom_part_nbr =", AddListParameters(data.Select(s => s.MaterialLot), "Part", parameters));
            // The parentheses keep the or-chain under the workorder condition, since AND binds
            // tighter than OR in SQL.
            var sql = "SELECT a.*, b.descriptions FROM mes_main.dbo.config_bom_mfg a LEFT JOIN mes_level4_iface.dbo.master_part b ON a.bom_part_nbr = b.bom_part_nbr WHERE a.workorder = @WorkOrder and (a.bom_part_nbr =" + strlist + ")";
            return Db.SqlQueryable<object>(sql).AddParameters(parameters.ToArray()).ToList();
        }
        
        /// <summary>
        /// Same as GetMBomByWoMaterial but for packaging-lot list items; MaterialLot again supplies
        /// the part numbers.
        /// </summary>
        public List<object> GetMBomByWoMaterialLot(string workOrder, List<BackLotMaterialList> data)
        {
            var parameters = new List<SugarParameter> { new SugarParameter("@WorkOrder", workOrder) };
            var strlist = string.Join(" or a.bom_part_nbr =", AddListParameters(data.Select(s => s.MaterialLot), "Part", parameters));
            var sql = "SELECT a.*, b.descriptions FROM mes_main.dbo.config_bom_mfg a LEFT JOIN mes_level4_iface.dbo.master_part b ON a.bom_part_nbr = b.bom_part_nbr WHERE a.workorder = @WorkOrder and (a.bom_part_nbr =" + strlist + ")";
            return Db.SqlQueryable<object>(sql).AddParameters(parameters.ToArray()).ToList();
        }        

        public List<object> GetApply()
        {
            // Status 1 to 3 become review-state labels and other statuses an empty string; type 1
            // and 2 get labels and the rest a catch-all. Area descriptions are looked up twice,
            // for areaCode and for nareaCode, and the department columns come back as empty
            // strings instead of NULL. Rows are sorted newest first, then by backNum descending.
            var sql = "select top 100000000000 a.backNum,a.areaCode,a.workOrder,a.createDate,a.lastUpdateTime,a.status,a.Remark,a.nworkOrder,a.nareaCode,d.descriptions as nareadesc,isnull(a.stockReturnDepartment, '') as stockReturnDepartment,isnull(a.outReturnDepartment, '') as outReturnDepartment,\r\n                   case when a.status = 1 then '待审核' \r\n                   when a.status = 2 then '已同意'\r\n                   when a.status = 3 then '已驳回'\r\n\t               else '' end as state,\r\n\t\t\t\t   case when a.type = 1 then '退料' \r\n                   when a.type = 2 then '移料'\r\n\t               else '其它' end as typestate\r\n                   ,a.type,b.descriptions as areadesc,c.nickname from mes_main.dbo.MaterialBack a\r\n                   left join mes_main.dbo.df_areas b\r\n                  on a.areaCode = b.area_code\r\n                  left join mes_main.dbo.df_areas d\r\n                  on a.nareaCode = d.area_code\r\n                  left join mes_auth.dbo.df_user c\r\n                  on c.username = a.userId order by a.createDate desc,a.backNum desc";


            return Db.SqlQueryable<object>(sql).ToList();
        }

        public List<object> GetMaterialCheck()
        {
            // Stock-check headers all carry a fixed type label; only status 1 is given a state
            // label.
            var sql = "select top 100000000000 a.backNum,a.areaCode,a.workOrder,a.createDate,a.lastUpdateTime,a.status,a.Remark,a.checkTime,\r\n                   case when a.status = 1 then '已提交'  \r\n\t               else '' end as state,\r\n\t\t\t\t   '盘点退料' typestate\r\n                   ,a.type,b.descriptions as areadesc,c.nickname from mes_main.dbo.MaterialCheck a\r\n                   left join mes_main.dbo.df_areas b  on a.areaCode = b.area_code\r\n                  left join mes_auth.dbo.df_user c on c.username = a.userId order by a.createDate desc,a.backNum desc";
            return Db.SqlQueryable<object>(sql).ToList();
        }


        public List<object> GetBatchMaterial(string backNum) {
            // One request's batch lines are joined to origin batches by origId for the unit, and
            // to master_part and df_part_type for descriptions. A header without lines gives one
            // row with nulls on the line side.
            var sql = "select a.backNum, a.workOrder,b.materialLot,e.descriptions as materialdesc,f.descriptions as part_desc,b.remainQty,b.origLot,b.backQty,c.uom,b.origId \r\nfrom [mes_main].[dbo].MaterialBack a\r\nleft join mes_main.dbo.BatchMaterialBack b\r\non a.backNum = b.backNum\r\nleft join mes_main.dbo.batches_OriginBatches c\r\non c.id = b.origId\r\nleft join mes_level4_iface.dbo.master_part e\r\non e.bom_part_nbr = b.materialLot\r\nleft join mes_level4_iface.dbo.df_part_type f\r\non f.part_type = c.part_type where a.backNum = @BackNum";
            return Db.SqlQueryable<object>(sql).AddParameters(new { BackNum = backNum }).ToList();
        }

        public List<object> GetBatchMaterialcheck(string backNum)
        {
            // Stock-check counterpart of GetBatchMaterial, without remainQty.
            var sql = "select a.backNum, a.workOrder,b.materialLot,e.descriptions as materialdesc,f.descriptions as part_desc ,b.origLot,b.backQty,c.uom,b.origId \r\nfrom [mes_main].[dbo].MaterialCheck a\r\nleft join mes_main.dbo.BatchMaterialCheck b\r\non a.backNum = b.backNum\r\nleft join mes_main.dbo.batches_OriginBatches c\r\non c.id = b.origId\r\nleft join mes_level4_iface.dbo.master_part e\r\non e.bom_part_nbr = b.materialLot\r\nleft join mes_level4_iface.dbo.df_part_type f\r\non f.part_type = c.part_type where a.backNum = @BackNum";
            return Db.SqlQueryable<object>(sql).AddParameters(new { BackNum = backNum }).ToList();
        }


        public List<object> GetMaterialInfo(string materialCode)
        {
            // Description and part-type description of one material code. An unknown code returns
            // an empty list, and a part with no df_part_type row gets a null partType.
            var sql = "select e.descriptions as materialDesc,f.descriptions as partType\r\n                from mes_level4_iface.dbo.master_part e\r\n                left join mes_level4_iface.dbo.df_part_type f\r\n                on f.part_type = e.part_type where e.bom_part_nbr = @MaterialCode";
            return Db.SqlQueryable<object>(sql).AddParameters(new { MaterialCode = materialCode }).ToList();
        }

        public List<object> GetLotMaterial(string backNum, string origid)
        {
            // The unit comes from pack_material_lot, matched on both lot and the header's
            // workorder. The lotNbr is not null filter removes the empty row a header without
            // lines would produce.
            var sql = "select a.workOrder,b.lotNbr,b.materialLot,e.descriptions,f.descriptions as party ,b.remainQty,b.backQty,c.uom from [mes_main].[dbo].MaterialBack a\r\nleft join mes_main.dbo.ZPMaterialBack b\r\non a.backNum = b.backNum\r\nleft join mes_main.dbo.pack_material_lot c\r\non c.lot_nbr = b.lotNbr and c.workorder = a.workOrder\r\nleft join mes_level4_iface.dbo.master_part e\r\non e.bom_part_nbr = b.materialLot\r\nleft join mes_level4_iface.dbo.df_part_type f\r\non f.part_type = e.part_type where a.backNum = @BackNum and b.lotNbr is not null";
            return Db.SqlQueryable<object>(sql).AddParameters(new { BackNum = backNum }).ToList();
        }
        public OrderData getOrdDataByWorkorder(string workOrder)
        {
            // wo_mfg has no database prefix and so is read from the connection's current database.
            var sql = "select a.* from mes_main.dbo.OrderData a INNER JOIN wo_mfg b on b.sale_order =a.SaleOrder where b.workorder = @WorkOrder";
            // Null when nothing matches; otherwise the first row returned, with no ORDER BY
            // deciding which.
            return Db.SqlQueryable<OrderData>(sql).AddParameters(new { WorkOrder = workOrder }).ToList().FirstOrDefault();
        }

        /// <summary>
        /// 获取wks_components的配置信息。
        /// </summary>
        /// <param name="workorder">工单。</param>
        /// <param name="part_nbr">部品料号。</param>
        /// <returns>这个工单下的所有这个料号的配置。</returns>
        public List<wks_component> GetWks_Components(string workorder, string part_nbr)
        {
            // Only components with lot_status = 1 are listed.
            string sql = "SELECT * FROM mes_main.dbo.wks_component WHERE workorder = @workorder AND part_nbr = @part_nbr and lot_status = 1";
            return Db.SqlQueryable<wks_component>(sql).AddParameters(new { workorder = workorder, part_nbr = part_nbr }).ToList();
        }

        /// <summary>
        /// 往wks_component表中设置供应商信息。
        /// </summary>
        /// <param name="workorder">工单。</param>
        /// <param name="part_nbr">料号。</param>
        /// <param name="supplier_code">供应商代码。</param>
        /// <returns>受影响的行数。</returns>
        public int SetSupplierCode(string workorder,  string part_nbr, string supplier_code)
        {
            // Both keys must pass Extensions.IsEmpty before any SQL is built; supplier_code may be
            // null.
            if (global::Extensions.IsEmpty(workorder))
                throw new ArgumentNullException("workorder");
            if (global::Extensions.IsEmpty(part_nbr))
                throw new ArgumentNullException("part_nbr");
            // Literal SQL: EscapeSql doubles every single quote, so A'B is written as 'A''B'. A
            // null supplier_code escapes to null and concatenates as nothing, which sets the
            // column to ''. The table name has no database prefix.
            string sql = "update config_bom_mfg set supplier_code = '" + EscapeSql(supplier_code) + "' where workorder = '" + EscapeSql(workorder) + "' and bom_part_nbr = '" + EscapeSql(part_nbr) + "'";
            return ExecuteSql(sql);
        }



        /// <summary>
        /// 获取入ERIP的托数信息
        /// </summary>
        /// <param name="pallets">即将入ERIP的托号。</param>
        public List<ErpStockPalletInfo> getPalletsInfo(List<string> pallets)
        {
            // Starts empty; AddListParameters fills it with one @PalletN per pallet number.
            var parameters = new List<SugarParameter>();
            // The Product_Suttle condition sits in WHERE, so a pallet whose product has no such
            // config_products_data row is left out despite the left joins. Example: pallets P1 and
            // P2 give in (@Pallet0,@Pallet1); an empty list gives in (@Pallet0) bound to an empty
            // string.
            string sql = $@"SELECT a.pallet_nbr,a.pallet_qty,a.power_grade,a.current_grade,a.final_grade,a.workorder,a.product_code,
                b.mod_spec_desc module_size,b.family_code module_type,c.Code suttle
                  FROM [mes_main].[dbo].[pack_pallets] a
                  left join mes_main.dbo.config_products b on a.product_code = b.product_code
                  left join mes_main.dbo.config_products_data c on b.product_code = c.ProductCode
                  where c.AttributeId = 'Product_Suttle'
                  and a.pallet_nbr in ({string.Join(",", AddListParameters(pallets, "Pallet", parameters))})";
            return Db.SqlQueryable<ErpStockPalletInfo>(sql).AddParameters(parameters.ToArray()).ToList();
        }

        /// <summary>
        /// Adds one SugarParameter per value to the caller's list and returns the placeholder names
        /// in the same order, for the caller to join into the SQL text.
        /// </summary>
        private static List<string> AddListParameters(IEnumerable<string> values, string prefix, List<SugarParameter> parameters)
        {
            var names = new List<string>();
            foreach (var value in values)
            {
                // names.Count before the Add is the next index, so names run @{prefix}0,
                // @{prefix}1 and so on without gaps.
                var name = "@" + prefix + names.Count;
                names.Add(name);
                // A null value is bound as an empty string rather than as DBNull.
                parameters.Add(new SugarParameter(name, value ?? ""));
            }
            // An empty input still yields one placeholder bound to an empty string, so the IN list
            // or OR chain is never empty and the SQL stays valid; such a query then matches only
            // empty keys.
            if (names.Count == 0)
            {
                var name = "@" + prefix + "0";
                names.Add(name);
                parameters.Add(new SugarParameter(name, ""));
            }
            return names;
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal; null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
