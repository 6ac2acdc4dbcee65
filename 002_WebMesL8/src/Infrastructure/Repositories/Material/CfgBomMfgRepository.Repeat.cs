/*
 * Reads and writes the per-workorder material configuration in config_bom_mfg, nameplate
 * power-grade rows, and the rows behind material return and stock-check requests, all through
 * SqlSugar. Each method sends a single statement. That is either raw SQL bound to named parameters
 * from an anonymous object or a SugarParameter list, an Insertable for entities, or a Queryable
 * with a lambda filter. A return request is written in separate calls: a header through
 * AddBackApplication, its lines through AddBackMfg or AddBackLotMfg, and batch quantities through
 * UpdateBackBatchQty. The list queries join those rows back together by backNum. No method here
 * opens a transaction, so a request spread over several calls is only as atomic as the caller
 * makes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using WebMes_L8.Infrastructure.Enum;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    /// <summary>
    /// 结构用料配置仓储
    /// </summary>
    public class CfgBomMfgRepository : Repository<config_bom_mfg>, ICfgBomMfgRepository
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="unitOfWork">工作单元</param>
        public CfgBomMfgRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        /// <summary>
        /// 根据产品获取结构用料清单
        /// </summary>
        /// <param name="model">工单、产品编码、结构物料</param>
        /// <returns></returns>        
        public List<config_bom_mfg> GetBomMfgListWithProduct(UniqueEBomLot model)
        {
            // Matches on product and structure part only, so rows for every workorder of that
            // product come back; GetBomMfgList adds the workorder condition.
            var strSql = "SELECT * FROM mes_main.dbo.config_bom_mfg WHERE product_code = @ProductCode AND bom_part_nbr = @BomPartNbr";

            // AddParameters takes the anonymous object's property names, ProductCode and
            // BomPartNbr, to fill @ProductCode and @BomPartNbr, so renaming a property without its
            // placeholder breaks the binding.
            return Db.SqlQueryable<config_bom_mfg>(strSql).AddParameters(new { model.ProductCode, model.BomPartNbr }).ToList();
        }

        /// <summary>
        /// 根据工单获取结构用料清单
        /// </summary>
        /// <param name="model">工单、产品编码、结构物料</param>
        /// <returns></returns>        
        public List<config_bom_mfg> GetBomMfgList(UniqueEBomLot model)
        {
            // All three of WorkOrder, ProductCode and BomPartNbr must match, so an empty list
            // means that part is not configured for that workorder and product.
            var strSql = "SELECT * FROM mes_main.dbo.config_bom_mfg WHERE workorder = @WorkOrder AND product_code = @ProductCode AND bom_part_nbr = @BomPartNbr";

            return Db.SqlQueryable<config_bom_mfg>(strSql).AddParameters(new { model.WorkOrder, model.ProductCode, model.BomPartNbr }).ToList();
        }

        /// <summary>
        /// 增加结构用料
        /// </summary>
        /// <param name="model">结构用料配置实体模型</param>
        /// <returns></returns>
        public int AddBomMfg(config_bom_mfg model)
        {
            // The row count from ExecuteCommand is returned as is, so 1 means the entity was
            // written.
            int rtn = Db.Insertable(model).ExecuteCommand();

            return rtn;
        }

        /// <summary>
        /// 插入铭牌数据
        /// </summary>
        /// <param name="model">铭牌功率档配置实体模型</param>
        /// <returns></returns>
        public bool AddNamePlate(NameplatePowerGradeConfig model)  
        {
            // Both timestamps go through Extensions.Lucid with the same flag set and are bound as
            // the resulting strings, not as the raw values.
            string creattime = Extensions.Lucid(model.CreatTime, true, true, true, false);
            string lastupdatetime = Extensions.Lucid(model.LastUpdateTime, true, true, true, false);
            // Writes to mes_level2_iface rather than mes_main; the column list and the values list
            // hold fifteen entries each and must stay in the same order.
            var strSql = @"   insert into [mes_level2_iface].[dbo].[NameplatePowerGradeConfig]
                          ([product_code],[workorder],[family_code],[power_grade],[current_grade]
                            ,[vmp],[imp],[voc],[isc]
                            ,[reserved1],[reserved2],[reserved3],[reserved4]
                            ,[CreatTime],[LastUpdateTime])
                            values (@product_code,@workorder,@family_code,@power_grade,@current_grade
                            ,@vmp,@imp,@voc,@isc
                            ,@reserved1,@reserved2,@reserved3,@reserved4,@CreatTime,@LastUpdateTime)";
            // Appending an empty string turns each property into its string form and a null into
            // an empty string, so no column here receives NULL. The result is true when at least
            // one row was inserted.
            return Db.Ado.ExecuteCommand(strSql, new
            {
                product_code = model.product_code + "",
                workorder = model.workorder + "",
                family_code = model.family_code + "",
                power_grade = model.power_grade + "",
                current_grade = model.current_grade + "",
                vmp = model.vmp + "",
                imp = model.imp + "",
                voc = model.voc + "",
                isc = model.isc + "",
                reserved1 = model.reserved1 + "",
                reserved2 = model.reserved2 + "",
                reserved3 = model.reserved3 + "",
                reserved4 = model.reserved4 + "",
                CreatTime = creattime,
                LastUpdateTime = lastupdatetime
            }) > 0;
        }
        /// <summary>
        /// 增加批次退料配置
        /// </summary>
        /// <param name="model">批次退料实体模型</param>
        /// <returns></returns>
        public int AddBackMfg(List<BatchMaterialBack> model)
        {
            // One Insertable call writes the whole list, and the int is the total number of rows
            // written across it.
            int rtn = Db.Insertable(model).ExecuteCommand();

            return rtn;
        }
        /// <summary>
        /// 增加物料盘点退料配置
        /// </summary>
        /// <param name="model">批次退料实体模型</param>
        /// <returns></returns>
        public int AddBackMfg(List<BatchMaterialCheck> model)
        {
            // Stock-check lines; C# picks this overload over the BatchMaterialBack one by the
            // element type of the list.
            int rtn = Db.Insertable(model).ExecuteCommand();

            return rtn;
        }
        /// <summary>
        /// 增加批次扣减数量
        /// </summary>
        /// <param name="OrigLot">批次号</param>
        /// <param name="OrigId">批次Id</param>
        /// <param name="WorkOrder">工单</param>
        /// <param name="BackQty">退料数量</param>
        /// <returns></returns>
        public bool UpdateBackBatchQty(string OrigLot, string OrigId, string WorkOrder, double BackQty,double SurplusQty,double UsedQty)
        {
            // Sets back_qty, surplus_qty and used_qty to the values given instead of adding to
            // them, so the caller passes the new totals, computed from the row GetBackQty reads.
            var strSql = @"UPDATE mes_main.dbo.batches_OriginBatches SET back_qty = @BackQty,surplus_qty = @SurplusQty,used_qty=@UsedQty where orig_batch_nbr = @OrigLot and Id = @OrigId and workorder = @WorkOrder";

            // True when at least one row matched batch number, Id and workorder together; false
            // means nothing was changed.
            return Db.Ado.ExecuteCommand(strSql, new { BackQty, SurplusQty, UsedQty, OrigLot, OrigId, WorkOrder }) > 0;
        }

        /// <summary>
        /// 增加批次退料数量修改
        /// </summary>
        /// <param name="OrigLot">批次号</param>
        /// <param name="OrigId">批次Id</param>
        /// <param name="WorkOrder">工单</param>
        /// <param name="BackQty">已退数量，该物料退料的总数</param>
        /// <returns></returns>
        public List<batches_OriginBatches> GetBackQty(string OrigLot, string OrigId, string WorkOrder, double BackQty)
        {
            // Keyed exactly like UpdateBackBatchQty, so this returns the row that update would
            // overwrite.
            var strSql = @"SELECT * FROM mes_main.dbo.batches_OriginBatches where orig_batch_nbr = @OrigLot and Id = @OrigId and workorder = @WorkOrder";

            return Db.SqlQueryable<batches_OriginBatches>(strSql).AddParameters(new { WorkOrder, OrigLot, OrigId }).ToList();
        }
        /// <summary>
        /// 增加增加批次包装退料
        /// </summary>
        /// <param name="lotNbr">包装批次号</param>        
        /// <param name="WorkOrder">工单</param>
        /// <returns></returns>
        public List<pack_material_lot> GetBackLotQty(string lotNbr, string WorkOrder)
        {
            // Packaging-lot rows for one lot number, limited to one workorder, so the same lot
            // number under another workorder is not returned.
            var strSql = @"SELECT * FROM [mes_main].[dbo].[pack_material_lot] where lot_nbr = @lotNbr and workorder = @WorkOrder";

            return Db.SqlQueryable<pack_material_lot>(strSql).AddParameters(new { lotNbr, WorkOrder }).ToList();
        }

        /// <summary>
        /// 获取退料工单
        /// </summary>
        /// <param name="backNum">退单号</param>
        /// <returns></returns>
        public List<MaterialBack> GetBackMfg(string backNum)
        {
            // Exact match on backNum through a lambda filter; every header carrying that number is
            // returned.
            var result = Db.Queryable<MaterialBack>().Where(it => it.backNum == backNum).ToList();

            return result;
        }
        /// <summary>
        /// 增加批次包装退料
        /// </summary>
        /// <param name="model">批次退料实体模型</param>
        /// <returns></returns>
        public int AddBackLotMfg(List<ZPMaterialBack> model)
        {
            // Packaging-lot return lines, which GetLotMaterial later joins to their MaterialBack
            // header by backNum.
            int rtn = Db.Insertable(model).ExecuteCommand();

            return rtn;
        }
        /// <summary>
        /// 增加批次退料申请单
        /// </summary>
        /// <param name="model">批次申请实体模型</param>
        /// <returns></returns>
        public int AddBackApplication(MaterialBack model)
        {
            // Writes the request header that GetApply lists; the lines from AddBackMfg or
            // AddBackLotMfg join to it only when they carry the same backNum.
            int rtn = Db.Insertable(model).ExecuteCommand();

            return rtn;
        }

        /// <summary>
        /// Overload for stock-check headers in MaterialCheck, which GetMaterialCheck and
        /// GetBatchMaterialcheck read back.
        /// </summary>
        public int AddBackApplication(MaterialCheck model)
        {
            int rtn = Db.Insertable(model).ExecuteCommand();

            return rtn;
        }

        /// <summary>
        /// 删除结构用料
        /// </summary>
        /// <param name="workOrder">工单</param>
        /// <param name="bomPartNbr">结构物料</param>
        /// <returns></returns>
        public bool DeleteBomMfg(string workOrder, string bomPartNbr)
        {
            // Only workorder and bom_part_nbr are matched, so the part's rows go for every product
            // and process code of that workorder.
            var strSql = "DELETE mes_main.dbo.config_bom_mfg WHERE workorder = @workOrder AND bom_part_nbr = @bomPartNbr";

            // Returns false when no row matched.
            return Db.Ado.ExecuteCommand(strSql, new { workOrder, bomPartNbr }) > 0;
        }

        /// <summary>
        /// 根据工单删除
        /// </summary>
        /// <param name="workOrder">工单</param>
        /// <returns></returns>
        public bool DeleteBomMfgByWo(string workOrder)
        {
            // Clears every config_bom_mfg row of the workorder, whatever its product or part.
            var strSql = "DELETE mes_main.dbo.config_bom_mfg WHERE workorder = @workOrder";

            return Db.Ado.ExecuteCommand(strSql, new { workOrder }) > 0;
        }



        /// <summary>
        /// 根据工单获取结构用料清单
        /// </summary>
        /// <param name="workOrder">工单</param>        
        /// <returns></returns>
        public List<config_bom_mfg> GetBomMfgByWo(string workOrder)
        {
            // Uses the same workorder filter as DeleteBomMfgByWo, so it lists exactly the rows
            // that delete would remove.
            var result = Db.Queryable<config_bom_mfg>().Where(it => it.workorder == workOrder).ToList();

            return result;
        }

        /// <summary>
        /// 根据工单获取铭牌清单
        /// </summary>
        /// <param name="workOrder">工单</param>        
        /// <returns></returns>
        public List<object> GetNameplateByWo(string workOrder)
        {
            // SELECT * read into untyped objects, so the returned columns follow the nameplate
            // table as it stands rather than an entity.
            var strSql = @"SELECT * FROM [mes_level2_iface].[dbo].[NameplatePowerGradeConfig] WHERE workorder = @WorkOrder";

            // The @ in @WorkOrder is the C# verbatim-identifier prefix, so the property is named
            // WorkOrder and binds to the @WorkOrder placeholder.
            return Db.SqlQueryable<object>(strSql).AddParameters(new { @WorkOrder = workOrder }).ToList();
        }
        /// <summary>
        /// 根据工单获取铭牌清单
        /// </summary>
        /// <param name="workOrder">工单</param>        
        /// <returns></returns>
        public List<object> GetNameplateByWoGrade(string workOrder,string power,string current,string familycode,string product)
        {
            // All five values must match, so this picks the nameplate rows for one power grade and
            // current grade of a product and family within the workorder.
            var strSql = @"SELECT * FROM [mes_level2_iface].[dbo].[NameplatePowerGradeConfig] 
                 WHERE  workorder = @WorkOrder and power_grade = @power and current_grade = @Current and family_code = @FamilyCode and product_code = @Product";
           
            return Db.SqlQueryable<object>(strSql).AddParameters(new { WorkOrder = workOrder, Power = power, Current = current, FamilyCode = familycode, Product = product }).ToList();
        }
        /// <summary>
        /// 根据工单获取结构用料工序清单
        /// </summary>
        /// <param name="workOrder">工单</param>        
        /// <returns></returns>
        public List<config_bom_mfg> GetBomMfgByWo(string workOrder, string bomPartNbr, string processCode)
        {
            // Narrows the workorder list to one part at one process code; an empty result means
            // that part is not bound to that process for the workorder.
            var result = Db.Queryable<config_bom_mfg>().Where(it => it.workorder == workOrder && it.bom_part_nbr == bomPartNbr && it.process_code == processCode).ToList();

            return result;
        }

        /// <summary>
        /// 根据工单获取结构用料清单(带物料描述及工序名称)
        /// </summary>
        /// <param name="workOrder">工单</param>       
        /// <returns></returns>
        public List<object> GetMBomByWo(string workOrder)
        {
            // Adds the part description from master_part and the process name from df_processes to
            // each row. The WHERE on a.workorder keeps only config rows that have a
            // New_WorkOrder_info entry with the same workorder and product_code.
            string strSql = @"SELECT c.*, b.descriptions,d.descriptions process_name
                FROM mes_main.dbo.config_bom_mfg c
                left join [mes_main].[dbo].[New_WorkOrder_info] a
                on a.workorder = c.workorder and a.product_code = c.product_code
                left join mes_main.dbo.df_processes d on c.process_code = d.process_code
                LEFT JOIN mes_level4_iface.dbo.master_part b ON c.bom_part_nbr = b.bom_part_nbr 
                WHERE a.workorder = @WorkOrder";
            return Db.SqlQueryable<object>(strSql).AddParameters(new { WorkOrder = workOrder }).ToList();
        }

        /// <summary>
        /// 获取BOM
        /// </summary>
        /// <param name="workOrder">工单</param>       
        /// <returns></returns>
        public List<object> GetMBomByWoMaterial(string workOrder, List<BackOrigMaterialList> data)
        {
            // @WorkOrder goes in first; each list item then appends one numbered parameter to this
            // same list, which is passed whole to AddParameters.
            var parameters = new List<SugarParameter> { new SugarParameter("@WorkOrder", workOrder) };
            var names = new List<string>();
            foreach (var item in data)
            {
                // names.Count before the Add is the 0-based index, so items become @Part0, @Part1
                // and so on, and the next line reads back the name just added.
                names.Add("@Part" + names.Count);
                // The item's MaterialLot value is what is compared with bom_part_nbr.
                parameters.Add(new SugarParameter(names[names.Count - 1], item.MaterialLot));
            }
            // Example: two items give "@Part0 or a.bom_part_nbr = @Part1". An empty list gives '',
            // so the condition becomes a.bom_part_nbr = '' and the SQL still parses.
            string wheresql = names.Count > 0 ? string.Join(" or a.bom_part_nbr = ", names) : "''";
            // The parentheses keep the or-chain under the workorder condition; because AND binds
            // tighter than OR in SQL, without them a second part would match rows of any
            // workorder.
            string strSql = "SELECT a.*, b.descriptions FROM mes_main.dbo.config_bom_mfg a LEFT JOIN mes_level4_iface.dbo.master_part b ON a.bom_part_nbr = b.bom_part_nbr WHERE a.workorder = @WorkOrder and (a.bom_part_nbr = " + wheresql + ")";

            return Db.SqlQueryable<object>(strSql).AddParameters(parameters.ToArray()).ToList();
        }

        /// <summary>
        /// 获取BOM
        /// </summary>
        /// <param name="workOrder">工单</param>       
        /// <returns></returns>
        public List<object> GetMBomByWoMaterialLot(string workOrder, List<BackLotMaterialList> data)
        {
            // Same parameter and query build as GetMBomByWoMaterial, with MaterialLot taken from
            // packaging-lot list items.
            var parameters = new List<SugarParameter> { new SugarParameter("@WorkOrder", workOrder) };
            var names = new List<string>();
            foreach (var item in data)
            {
                names.Add("@Part" + names.Count);
                parameters.Add(new SugarParameter(names[names.Count - 1], item.MaterialLot));
            }
            string wheresql = names.Count > 0 ? string.Join(" or a.bom_part_nbr = ", names) : "''";
            string strSql = "SELECT a.*, b.descriptions FROM mes_main.dbo.config_bom_mfg a LEFT JOIN mes_level4_iface.dbo.master_part b ON a.bom_part_nbr = b.bom_part_nbr WHERE a.workorder = @WorkOrder and (a.bom_part_nbr = " + wheresql + ")";

            return Db.SqlQueryable<object>(strSql).AddParameters(parameters.ToArray()).ToList();
        }

        /// <summary>
        /// 获取退料申请单
        /// </summary>
        /// <returns></returns>
        public List<object> GetApply()
        {
            // Status 1, 2 and 3 become review-state labels and any other status an empty string;
            // type 1 and 2 get labels and every other type the catch-all label. df_areas is joined
            // twice, for areaCode and for nareaCode. df_user supplies the nickname through userId.
            // The department columns come back as empty strings instead of NULL. Newest requests
            // come first, with ties ordered by backNum descending.
            string strSql = @"select top 100000000000 a.backNum,a.areaCode,a.workOrder,a.createDate,a.lastUpdateTime,a.status,a.Remark,a.nworkOrder,a.nareaCode,d.descriptions as nareadesc,isnull(a.stockReturnDepartment, '') as stockReturnDepartment,isnull(a.outReturnDepartment, '') as outReturnDepartment,
                   case when a.status = 1 then '待审核' 
                   when a.status = 2 then '已同意'
                   when a.status = 3 then '已驳回'
	               else '' end as state,
				   case when a.type = 1 then '退料' 
                   when a.type = 2 then '移料'
	               else '其它' end as typestate
                   ,a.type,b.descriptions as areadesc,c.nickname from mes_main.dbo.MaterialBack a
                   left join mes_main.dbo.df_areas b
                  on a.areaCode = b.area_code
                  left join mes_main.dbo.df_areas d
                  on a.nareaCode = d.area_code
                  left join mes_auth.dbo.df_user c
                  on c.username = a.userId order by a.createDate desc,a.backNum desc";
        

            return Db.SqlQueryable<object>(strSql).ToList();
        }
        /// <summary>
        /// 获取退料申请单
        /// </summary>
        /// <returns></returns>
        public List<object> GetMaterialCheck()
        {
            // Every stock-check row gets the same fixed type label, and only status 1 gets a state
            // label; other statuses show an empty string.
            string strSql = @"select top 100000000000 a.backNum,a.areaCode,a.workOrder,a.createDate,a.lastUpdateTime,a.status,a.Remark,a.checkTime,
                   case when a.status = 1 then '已提交'  
	               else '' end as state,
				   '盘点退料' typestate
                   ,a.type,b.descriptions as areadesc,c.nickname from mes_main.dbo.MaterialCheck a
                   left join mes_main.dbo.df_areas b  on a.areaCode = b.area_code
                  left join mes_auth.dbo.df_user c on c.username = a.userId order by a.createDate desc,a.backNum desc";


            return Db.SqlQueryable<object>(strSql).ToList();
        }
        /// <summary>
        /// 批次
        /// </summary>
        /// <param name="backNum"></param>
        /// <returns></returns>
        public List<object> GetBatchMaterial(string backNum)
        {
            // Lines come from BatchMaterialBack by backNum, the unit from the origin batch by
            // origId, and descriptions from master_part and df_part_type. Because these are left
            // joins, a header without lines still yields one row with null line columns.
            string strSql = @"select a.backNum, a.workOrder,b.materialLot,e.descriptions as materialdesc,f.descriptions as part_desc,b.remainQty,b.origLot,b.backQty,c.uom,b.origId 
from [mes_main].[dbo].MaterialBack a
left join mes_main.dbo.BatchMaterialBack b
on a.backNum = b.backNum
left join mes_main.dbo.batches_OriginBatches c
on c.id = b.origId
left join mes_level4_iface.dbo.master_part e
on e.bom_part_nbr = b.materialLot
left join mes_level4_iface.dbo.df_part_type f
on f.part_type = c.part_type where a.backNum = @backNum";
            return Db.SqlQueryable<object>(strSql).AddParameters(new { backNum }).ToList();
        }
        /// <summary>
        /// 批次
        /// </summary>
        /// <param name="backNum"></param>
        /// <returns></returns>
        public List<object> GetBatchMaterialcheck(string backNum)
        {
            // Stock-check version of the batch-line listing, reading MaterialCheck and
            // BatchMaterialCheck; it has no remainQty column.
            string strSql = @"select a.backNum, a.workOrder,b.materialLot,e.descriptions as materialdesc,f.descriptions as part_desc ,b.origLot,b.backQty,c.uom,b.origId 
from [mes_main].[dbo].MaterialCheck a
left join mes_main.dbo.BatchMaterialCheck b
on a.backNum = b.backNum
left join mes_main.dbo.batches_OriginBatches c
on c.id = b.origId
left join mes_level4_iface.dbo.master_part e
on e.bom_part_nbr = b.materialLot
left join mes_level4_iface.dbo.df_part_type f
on f.part_type = c.part_type where a.backNum = @backNum";
            return Db.SqlQueryable<object>(strSql).AddParameters(new { backNum }).ToList();
        }
        /// <summary>
        /// 批次
        /// </summary>
        /// <param name="backNum"></param>
        /// <returns></returns>
        public List<object> GetLotMaterial(string backNum, string origid)
        {
            // The pack_material_lot join also matches the header's workOrder. The lotNbr is not
            // null filter drops the single all-null row that a header without packaging lines
            // would otherwise produce.
            string strSql = @"select a.workOrder,b.lotNbr,b.materialLot,e.descriptions,f.descriptions as party ,b.remainQty,b.backQty,c.uom from [mes_main].[dbo].MaterialBack a
left join mes_main.dbo.ZPMaterialBack b
on a.backNum = b.backNum
left join mes_main.dbo.pack_material_lot c
on c.lot_nbr = b.lotNbr and c.workorder = a.workOrder
left join mes_level4_iface.dbo.master_part e
on e.bom_part_nbr = b.materialLot
left join mes_level4_iface.dbo.df_part_type f
on f.part_type = e.part_type where a.backNum = @backNum and b.lotNbr is not null";
            return Db.SqlQueryable<object>(strSql).AddParameters(new { backNum }).ToList();
        }
        /// <summary>
        /// 根据工单产品订单id
        /// </summary>
        /// <param name="workOrder">工单</param>            
        /// <returns></returns>
        public OrderData getOrdDataByWorkorder(string workOrder)
        {
            // wo_mfg has no database prefix, so it resolves in the connection's current database,
            // while OrderData is named in mes_main.
            string strSql = @"select a.* from mes_main.dbo.OrderData a INNER JOIN wo_mfg b on b.sale_order =a.SaleOrder where b.workorder = @WorkOrder";            

            // Returns null when no order matches; with several matches the first row returned is
            // used, and no ORDER BY fixes which one that is.
            return Db.SqlQueryable<OrderData>(strSql).AddParameters(new { WorkOrder = workOrder }).ToList().FirstOrDefault();
        }
        /// <summary>
        /// 获取组件库存信息
        /// </summary>
        /// <param name="workorder"></param>
        /// <param name="part_nbr"></param>
        /// <returns></returns>
        public List<wks_component> GetWks_Components(string workorder, string part_nbr)
        {
            // Only components with lot_status = 1 are returned.
            string strSql = @"SELECT * FROM mes_main.dbo.wks_component WHERE workorder = @workorder AND part_nbr = @part_nbr and lot_status = 1";
            return Db.SqlQueryable<wks_component>(strSql).AddParameters(new { @workorder = workorder, @part_nbr = part_nbr }).ToList();
        }

        public int SetSupplierCode(string workorder, string part_nbr, string supplier_code)
        {
            // Both keys are checked with Extensions.IsEmpty before any SQL is built; supplier_code
            // is not checked and may be null.
            if (Extensions.IsEmpty(workorder))
                throw new ArgumentNullException(nameof(workorder));
            if (Extensions.IsEmpty(part_nbr))
                throw new ArgumentNullException(nameof(part_nbr));

            // Each value has its single quotes doubled and is then placed inside quotes, so part
            // A'B is written as 'A''B'. A null supplier_code yields null from ?., which
            // concatenates as nothing, so the column is set to ''.
            var strSql = "update config_bom_mfg set supplier_code = '" + supplier_code?.Replace("'", "''") + "' where workorder = '" + workorder.Replace("'", "''") + "' and bom_part_nbr = '" + part_nbr.Replace("'", "''") + "'";

            return ExecuteSql(strSql);
        }
    }
}
