/*
 * Repository for work-order records in an MES SQL Server database. It provides paged and capped
 * listings, lookups, inserts, edits and deletes on New_WorkOrder_info, mirrors quantity changes
 * into wo_mfg and logs them to wo_dosage_log. It also handles material lots on workstations:
 * dicing counts, binding, unbinding and lookups of lots, parts and stations. Work-order methods
 * bind model properties as named parameters through Db. The lot methods open a fresh IDbClient
 * from NewSource on each call, build SQL text from Escape-processed values and dispose the client
 * on exit. The only shared state is a static lock that serializes the read-then-write in
 * PlusDicingCount.
 */
using Apewer;
using Apewer.Source;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class WorkOrderInfoRepository : Repository<New_WorkOrder_info>, IWorkOrderInfoRepository
    {
        /// <summary>
        /// Passes the unit of work to the base repository and does no other setup.
        /// </summary>
        public WorkOrderInfoRepository(IUnitOfWork unitOfWork)
        : base(unitOfWork)
        {

        }

        /// <summary>
        /// 工单列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<object> GetWorkOrderList(WorkOrderModel model, ref int total)
        {
            // isSign counts the wo_mfg rows for each work order, so 0 means none exists. The
            // closing WHERE 1 = 1 lets each optional filter be appended as " AND ..." without
            // checking whether it is the first condition.
            string sql = $@"
SELECT woInfo.workorder,
       ISNULL(mp.descriptions, '') productName,
       ISNULL(wt.descriptions, '') woTypeName,
       woInfo.plan_qty,
       woInfo.warnning_qty,
       woInfo.target_qty,
       woInfo.sale_order,
       woInfo.plan_date,
       woInfo.finish_time,
       ISNULL(cus.cust_desc, '') cust_desc,
       ISNULL(ot.descriptions, '') orderTypeName,
       (
           SELECT COUNT(1)
           FROM mes_main.dbo.wo_mfg
           WHERE workorder = woInfo.workorder
       ) isSign,
       woInfo.ProcessGroupId,
       woInfo.CodeRule,
	   woInfo.SerialCodeRule,
	   woInfo.PalletCodeRule
FROM mes_main.dbo.New_WorkOrder_info woInfo
    LEFT JOIN mes_level4_iface.dbo.master_part mp
        ON woInfo.product_code = mp.bom_part_nbr
           AND mp.part_type = 'MODULE'
    LEFT JOIN mes_main.dbo.df_wo_type wt
        ON wt.workorder_type = woInfo.workorder_type
    LEFT JOIN mes_main.dbo.df_order_type ot
        ON ot.order_type = woInfo.Order_Type
    LEFT JOIN mes_level4_iface.dbo.customers cus
        ON cus.cust_id = woInfo.OEMcustomer
WHERE 1 = 1 ";
            // The value is wrapped in % on both sides when it is bound, so "2004" matches any work
            // order that contains it. The parameter is bound even when this clause is left out.
            if (!string.IsNullOrEmpty(model.WorkOrderNbr))
            {
                sql += " AND woInfo.workorder LIKE @WorkOrder";
            }

            // AreaCode and SaleOrder get no added wildcards, so their LIKE acts as an exact match
            // unless the value itself contains % or _.
            if (!string.IsNullOrEmpty(model.AreaCode))
            {
                sql += " AND woInfo.area_code LIKE @AreaCode";
            }

            if (!string.IsNullOrEmpty(model.SaleOrder))
            {
                sql += " AND woInfo.sale_order LIKE @SaleOrder";
            }

            // A negative Sign disables this filter. Otherwise it keeps work orders whose wo_mfg
            // row count equals Sign, the same count shown as isSign: 0 keeps those with no wo_mfg
            // row.
            if (model.Sign >= 0)
            {
                sql += " AND (SELECT COUNT(1) FROM mes_main.dbo.wo_mfg WHERE workorder = woInfo.workorder) = @Sign";
            }

            // ToPageList returns page model.Page with model.PageSize rows and writes the number of
            // all matching rows into total for the caller.
            return Db.SqlQueryable<object>(sql)
                .AddParameters(new { WorkOrder = "%" + model.WorkOrderNbr + "%", Sign = model.Sign, AreaCode = model.AreaCode, SaleOrder = model.SaleOrder }).ToPageList(model.Page, model.PageSize, ref total);
        }

        /// <summary>
        /// 获取工单列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<object> GetWorkOrderList(GetWorkOrderModel model)
        {
            // Returns up to 200000 work orders with product code and family, wo_mfg status, remark
            // and ERPWork. productName falls back from New_ProductAuthorizedState to the MODULE
            // master_part description, then to ''. wo_statusdesc shows the closed label only for
            // status 'C' and the open label otherwise, including when no wo_mfg row joins.
            // cust_desc comes from df_source rows in the OEMCustomer group.
            string sql = $@"
SELECT TOP(200000) woInfo.workorder,
       woInfo.product_code,
       mfg.wo_status,
	   case when mfg.wo_status ='C' then '关闭' else '打开' end wo_statusdesc,
       ISNULL(newpro.product_desc, ISNULL(mp.descriptions,'')) productName,
       mp.bom_part_nbr productCode,
       pro.family_code familyCode,
       ISNULL(wt.descriptions, '') woTypeName,
       woInfo.plan_qty,
       woInfo.warnning_qty,
       woInfo.target_qty,
       woInfo.sale_order,
       woInfo.plan_date,
       woInfo.finish_time,
       ISNULL(cus.source_desc, '') cust_desc,
       ISNULL(ot.descriptions, '') orderTypeName,
       (
           SELECT COUNT(1)
           FROM mes_main.dbo.wo_mfg
           WHERE workorder = woInfo.workorder
       ) isSign,
       woInfo.ProcessGroupId,
       woInfo.CodeRule,
	   woInfo.SerialCodeRule,
	   woInfo.PalletCodeRule,
       woInfo.create_date,
       woInfo.Remark,
       woInfo.ERPWork
FROM mes_main.dbo.New_WorkOrder_info woInfo
    LEFT JOIN mes_level4_iface.dbo.master_part mp
        ON woInfo.product_code = mp.bom_part_nbr
           AND mp.part_type = 'MODULE'
    left join [mes_main].[dbo].[config_products] pro 
        on pro.product_code = woInfo.product_code
    left join mes_main.dbo.New_ProductAuthorizedState newpro
		on newpro.product_code = woInfo.product_code
    LEFT JOIN mes_main.dbo.df_wo_type wt
        ON wt.workorder_type = woInfo.workorder_type
    LEFT JOIN mes_main.dbo.df_order_type ot
        ON ot.order_type = woInfo.Order_Type
    LEFT JOIN [mes_main].[dbo].[df_source] cus
        ON cus.source_value = woInfo.OEMcustomer and cus.source_group_name = 'OEMCustomer'
    left join mes_main.dbo.wo_mfg mfg
		on woInfo.workorder = mfg.workorder  
WHERE 1 = 1 ";
            if (!string.IsNullOrEmpty(model.WorkOrderNbr))
            {
                sql += " AND woInfo.workorder LIKE @WorkOrder";
            }

            if (!string.IsNullOrEmpty(model.AreaCode))
            {
                sql += " AND woInfo.area_code LIKE @AreaCode";
            }

            if (!string.IsNullOrEmpty(model.SaleOrder))
            {
                sql += " AND woInfo.sale_order LIKE @SaleOrder";
            }

            if (model.Sign >= 0)
            {
                sql += " AND (SELECT COUNT(1) FROM mes_main.dbo.wo_mfg WHERE workorder = woInfo.workorder) = @Sign";
            }

            // ORDER BY decides which rows TOP keeps, so when more rows match, the newest 200000 by
            // create_date are returned first.
            sql += " ORDER BY woInfo.create_date DESC";

            return Db.SqlQueryable<object>(sql)
                .AddParameters(new { WorkOrder = "%" + model.WorkOrderNbr + "%", Sign = model.Sign, AreaCode = model.AreaCode, SaleOrder = model.SaleOrder }).ToList();
        }

        /// <summary>
        /// 通过工单号获取数据
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public List<New_WorkOrder_info> GetWorkOrderInfoByWo(string workOrder)
        {
            // Returns all rows with exactly this work-order number; an empty list means the work
            // order does not exist.
            return Db.Queryable<New_WorkOrder_info>().Where(it => it.workorder == workOrder).ToList();
        }

        /// <summary>
        /// 工单是否允许修改
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public string IsModifyPrd(string workOrder)
        {
            string msg = string.Empty;
            // An empty return means editing is allowed. Any wo_mfg row marks the work order as
            // signed and returns the localized refusal text instead.
            if (Db.Queryable<wo_mfg>().Where(x => x.workorder == workOrder).ToList().Count > 0)
            {
                msg = Lang.KH2(21221, "签核工单，订单号无法编辑。");
            }
            return msg;
        }

        /// <summary>
        /// 通过WO01-202004001-0000生成的rule获取数据
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        public List<New_WorkOrder_info> GetWorkOrderInfoByRule(string prefix, int number)
        {
            // Only the length test runs in SQL; the create_date sort and the prefix test run in
            // memory over every row of that length. For prefix "WO01" and number 19, a
            // 19-character work order starting with WO01 is kept. prefix must be no longer than
            // number, because Substring(0, prefix.Length) throws on a shorter string.
            return Db.Queryable<New_WorkOrder_info>().Where(it => it.workorder.Length == number).ToList()
                .OrderByDescending(x => x.create_date).ToList()
                .FindAll(x => x.workorder.Substring(0, prefix.Length) == prefix)?.ToList();
        }

        /// <summary>
        /// 通过YearMonth获取数据
        /// </summary>
        /// <param name="yearMonth"></param>
        /// <returns></returns>
        public List<New_WorkOrder_info> GetWorkOrderListByYearMonth(string yearMonth)
        {
            // Loads all work orders and keeps those whose workSeqNbr text before the first "-"
            // equals yearMonth. Null sequence numbers are replaced first, so Split never runs on
            // null.
            return Db.Queryable<New_WorkOrder_info>().ToList().FindAll(it => (it.workSeqNbr ?? "").Split("-")[0] == yearMonth);
        }

        /// <summary>
        /// 通过YearMonth获取数据
        /// </summary>
        /// <param name="yearMonth"></param>
        /// <returns></returns>
        public string GetWorkOrderListByYearMonth2(string yearMonth)
        {
            // Uses the same month filter as the method above; when the month has no work orders
            // the method returns "0".
            List<New_WorkOrder_info> list = Db.Queryable<New_WorkOrder_info>().ToList().FindAll(it => (it.workSeqNbr ?? "").Split("-")[0] == yearMonth);
            if (list.Count == 0)
            {
                return "0";
            }

            // The text after the first "-" of each sequence number is converted through
            // Extensions.Int32 before Max. Suffixes "9" and "10" therefore yield "10", rather than
            // being compared as text.
            return list.Max(x => global::Extensions.Int32(x.workSeqNbr.Split("-")[1])).ToString();
        }

        /// <summary>
        /// 新增工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int AddWorkOrderInfo(New_WorkOrder_info model)
        {
            // Inserts the model as given; the result is the affected-row count.
            return Db.Insertable(model).ExecuteCommand();
        }

        /// <summary>
        /// 获取订单总数量
        /// </summary>
        /// <param name="saleOrder"></param>
        /// <returns></returns>
        public int GetTotalCountBySaleOrder(string saleOrder)
        {
            // The table is named without the mes_main prefix used elsewhere, so it resolves
            // against the connection's current database. The anonymous member saleOrder binds
            // @saleOrder.
            string sql = "SELECT SUM(plan_qty) FROM dbo.New_WorkOrder_info WHERE sale_order = @saleOrder";
            return Db.Ado.SqlQuery<int>(sql, new { saleOrder }).FirstOrDefault();
        }

        /// <summary>
        /// 通过customer获取数据
        /// </summary>
        /// <param name="customer"></param>
        /// <returns></returns>
        public List<customers> GetCustomers(string customer)
        {
            // Returns customer rows whose cust_id equals the argument exactly; the anonymous
            // member customer binds @customer.
            string sql = "select * from [mes_level4_iface].[dbo].[customers] WHERE 1=1 and cust_id = @customer";

            return Db.SqlQueryable<customers>(sql).AddParameters(new { customer }).ToList();
        }

        /// <summary>
        /// 通过saleOrder获取数据
        /// </summary>
        /// <param name="saleOrder"></param>
        /// <returns></returns>
        public List<New_WorkOrder_info> GetWorkOrderInfoBySaleOrder(string saleOrder)
        {
            // Returns every work order of one sale order.
            return Db.Queryable<New_WorkOrder_info>().Where(it => it.sale_order == saleOrder).ToList();
        }

        /// <summary>
        /// 修改工单信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdateWorkOrderInfo(UpdateWorkOrderModel model)
        {
            // now becomes FinalOperatingTime. The plan and finish dates pass through the same
            // Lucid call before they are bound.
            string now = DateTime.Now.Lucid();
            string planDate = model.PlanDate.Lucid();
            string finishDate = model.FinishDate.Lucid();

            // One UPDATE rewrites every editable column, including ERPWork, keyed on workorder.
            // Each model property binds by name to the @ parameter with the same name, so the two
            // must stay in step. Returns false when no row has that work-order number.
            string sql = "UPDATE [mes_main].[dbo].[New_WorkOrder_info] SET sale_order = @SaleOrder, workorder_type = @WorkOrderType,OEMcustomer = @OEMCustomer, plan_qty = @PlanQty, target_qty = @TargetQty, warnning_qty = @WarningQty,plan_date = @PlanDate,finish_time = @FinishDate,ProcessGroupId = @ProcessGroupId,customer = @Customer,GoodProductGrade=@GoodProductGrade,Remark=@Remark,FinalOperatingTime =@FinalOperatingTime,Order_Type = @OrderType,IsFootGuard = @IsFootGuard,seriallength = @SerialLength, ERPWork = @ERPWork  WHERE workorder = @WorkOrder";

            return Db.Ado.ExecuteCommand(sql, new
            {
                model.SaleOrder,
                model.WorkOrderType,
                model.OEMCustomer,
                model.PlanQty,
                model.TargetQty,
                model.WarningQty,
                PlanDate = planDate,
                FinishDate = finishDate,
                model.ProcessGroupId,
                model.Customer,
                model.GoodProductGrade,
                model.Remark,
                FinalOperatingTime = now,
                model.OrderType,
                model.IsFootGuard,
                model.SerialLength,
                model.ERPWork,
                model.WorkOrder
            }) > 0;
        }

        /// <summary>
        /// Writes plan, warning and target quantities to New_WorkOrder_info. It writes them to
        /// wo_mfg too, with the same parameter object, only when a wo_mfg row exists for the work
        /// order.
        /// </summary>
        public bool UpdateWorkOrderInfoAboutNum(UpdateWorkOrderAboutNumModel model)
        {
            string sql = "UPDATE [mes_main].[dbo].[New_WorkOrder_info] SET plan_qty =  @PlanTotal,warnning_qty = @WarnNum,target_qty = @WorkorderNum WHERE workorder = @Workorder";

            string sql1 = "UPDATE mes_main.dbo.wo_mfg SET plan_qty =  @PlanTotal,warnning_qty = @WarnNum,target_qty = @WorkorderNum WHERE workorder = @Workorder";

            var parameters = new { model.PlanTotal, model.WarnNum, model.WorkorderNum, model.Workorder };
            bool first = Db.Ado.ExecuteCommand(sql, parameters) > 0;

            var mfglist = Db.Queryable<wo_mfg>().Where(x => x.workorder == model.Workorder).ToList();

            // seconed starts true, so a work order without a wo_mfg row is judged by the first
            // update alone. The result is true only when every attempted update touched a row.
            bool seconed = true;
            if (mfglist.Count > 0)
            {
                seconed = Db.Ado.ExecuteCommand(sql1, parameters) > 0;
            }
            return first && seconed;
        }

        /// <summary>
        /// Records a quantity change in wo_dosage_log. The before-values are the new totals minus
        /// the increments: PlanTotal 1000 with AddPlanTotal 200 logs bef_plan_num 800 and
        /// add_plan_num 200. Warning and work-order quantities follow the same pattern.
        /// </summary>
        public bool InsertWorkOrderDosage(UpdateWorkOrderAboutNumModel model)
        {
            string now = DateTime.Now.Lucid();
            string sql = @"INSERT INTO [mes_main].[dbo].[wo_dosage_log] 
            (workorder,bef_plan_num,add_plan_num,bef_warn_num,add_warn_num,bef_wo_num,add_wo_num,creator,time) VALUES 
            (@Workorder,@BefPlanNum,@AddPlanNum,@BefWarnNum,@AddWarnNum,
            @BefWoNum,@AddWoNum,@Creator,@Time)";

            return Db.Ado.ExecuteCommand(sql, new
            {
                model.Workorder,
                BefPlanNum = model.PlanTotal - model.AddPlanTotal,
                AddPlanNum = model.AddPlanTotal,
                BefWarnNum = model.WarnNum - model.AddWarnNum,
                AddWarnNum = model.AddWarnNum,
                BefWoNum = model.WorkorderNum - model.AddWorkorderNum,
                AddWoNum = model.AddWorkorderNum,
                model.Creator,
                Time = now
            }) > 0;
        }

        #region 修改工单维护的工单时执行
        /// <summary>
        /// Copies the plan, target and warning quantities and ERPWork of an edited work order into
        /// wo_mfg; returns false when the work order has no wo_mfg row.
        /// </summary>
        public bool Updatemfg(UpdateWorkOrderModel model)
        {
            string sql = "UPDATE [mes_main].[dbo].[wo_mfg] SET plan_qty = @PlanQty, target_qty = @TargetQty, warnning_qty = @WarningQty, ERPWork = @ERPWork WHERE workorder = @WorkOrder";
            return Db.Ado.ExecuteCommand(sql, new { model.PlanQty, model.TargetQty, model.WarningQty, model.ERPWork, model.WorkOrder }) > 0;
        }

        #endregion

        /// <summary>
        /// 删除工单
        /// </summary>
        public bool DeleteWorkOrderInfo(string workOrder)
        {
            // Removes only the New_WorkOrder_info row; wo_mfg, lot and binding rows for the same
            // work order are not touched.
            string sql = "DELETE mes_main.dbo.New_WorkOrder_info WHERE workorder = @workOrder";
            return Db.Ado.ExecuteCommand(sql, new { workOrder }) > 0;
        }

        /// <summary>
        /// Each of these three methods updates one rule column (CodeRule, SerialCodeRule or
        /// PalletCodeRule) of one work order and returns false when no row matches.
        /// </summary>
        public bool UpdateWoRuleCode(string workOrder, string ruleCode)
        {
            string sql = "UPDATE mes_main.dbo.New_WorkOrder_info SET CodeRule = @ruleCode WHERE workorder = @workOrder";
            return Db.Ado.ExecuteCommand(sql, new { ruleCode, workOrder }) > 0;
        }

        public bool UpdateSerialCodeRule(string workOrder, string codeRule)
        {
            string sql = "UPDATE mes_main.dbo.New_WorkOrder_info SET SerialCodeRule = @codeRule WHERE workorder = @workOrder";
            return Db.Ado.ExecuteCommand(sql, new { codeRule, workOrder }) > 0;
        }

        public bool UpdatePalletCodeRule(string workOrder, string codeRule)
        {
            string sql = "UPDATE mes_main.dbo.New_WorkOrder_info SET PalletCodeRule = @codeRule WHERE workorder = @workOrder";
            return Db.Ado.ExecuteCommand(sql, new { codeRule, workOrder }) > 0;
        }

        /// <summary>
        /// Runs the given SQL text unchanged through a fresh client and reports whether it affected
        /// at least one row.
        /// </summary>
        public bool UpdateExecuteSql(string sql)
        {
            using (IDbClient client = NewSource())
            {
                IExecute execute = client.Execute(sql);
                return execute.Rows > 0;
            }
        }

        /// <summary>
        /// 核对管控规则接口
        /// </summary>
        /// <param name="codeRule"></param>
        /// <returns></returns>
        public List<New_WorkOrder_info> CheckCodeRule(string codeRule)
        {
            // Matches work orders on CodeRule or PalletCodeRule; SerialCodeRule is not compared.
            return Db.Queryable<New_WorkOrder_info>().Where(it => it.CodeRule == codeRule || it.PalletCodeRule == codeRule).ToList();
        }

        public List<New_WorkOrder_info> GetOptionCheck(string sourceValue)
        {
            // Returns every work order whose OEMcustomer equals the given source value.
            return Db.Queryable<New_WorkOrder_info>().Where(it => it.OEMcustomer == sourceValue).ToList();
        }

        /// <summary>
        /// 根据线别获取已经签核的工单列表,只取RUN-PASS的工单。
        /// 返回的WO必须在工单维护里进行了签核操作才允许进行后续的成品批次建立动作。
        /// 产线切线前使用
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        public List<object> GetSelectedWo(string areaCode)
        {
            // Filtering on b.wo_status = 'O' in WHERE excludes work orders that have no wo_mfg
            // row, despite the LEFT JOIN. create_date is rendered with style 120, as yyyy-mm-dd
            // hh:mi:ss.
            string sql = @"
select a.[workorder],
       a.[area_code],
	   d.descriptions as area_code_desc,
	   a.[product_code],
	   a.[workorder_type],
	   isnull(e.descriptions,'') as workorder_type_desc,
	   a.[sale_order],isnull(b.customer,'') customer, 
	   a.[OEMcustomer], 
	   a.[plan_qty],  
	   a.[target_qty],
	   a.[warnning_qty],
	   CONVERT(nvarchar(30),CONVERT(datetime,a.[create_date]),120) as create_date, 
	   a.[create_user],  
	   a.[FinalOperatingTime],  
	   a.[Authorized_state],
	   isnull(b.sn_qty ,0) sn_qty,
	   isnull(b.wo_status,'未签核') wo_status,
	   isnull(c.descriptions,'未签核') wo_status_desc,
	   isnull(a.finish_time,'') finish_time,
	   isnull(a.Order_Type,'') Order_Type,
	   isnull(a.plan_date,'') plan_date,
	   isnull(b.power_grade_group_id,'0') power_rule_id,
	   isnull(f.descriptions,'') power_rule_desc,
	   isnull(g.CodingRule_SM,'') CodingRule_SM,
	   isnull(g.CodingRule_Pack,'') CodingRule_Pack
from mes_main.dbo.New_WorkOrder_info a
     left join mes_main.dbo.wo_mfg b on a.workorder = b.workorder
     left join mes_main.dbo.df_wo_status c on b.wo_status=c.wo_status
	 left join mes_main.dbo.df_areas d on a.area_code = d.area_code
	 left join mes_main.dbo.df_wo_type e on a.workorder_type = e.workorder_type
	 left join mes_main.dbo.config_power_group f on b.power_grade_group_id = f.power_grade_group_id
	 left join mes_main.dbo.rule_WoRuleBand g on g.workorder = b.workorder
where b.wo_status = 'O'
      and a.area_code = @area_code";
            return Db.SqlQueryable<object>(sql).AddParameters(new { area_code = areaCode }).ToList();
        }

        /// <summary>
        /// 获取切类记录信息
        /// </summary>
        public List<LotModel> GetDicingList(string wo)
        {
            // wo goes through Escape and is concatenated into a quoted literal. Because
            // b.part_type = 'CELL' sits in WHERE, only lots whose part is a CELL master_part are
            // returned, ordered by original batch, then lot number.
            wo = wo.Escape();
            string sql = @"
select a.orig_batch_nbr as OriginalNbr, a.lot_qty_remaining as LotRemain, a.lot_nbr as LotNbr, a.mcn as mcCount, a.ngn as ngCount, b.descriptions as ProductSize
from pack_material_lot a
left join mes_level4_iface.dbo.master_part b on a.part_nbr = b.bom_part_nbr
where a.workorder = '" + wo + @"' and b.part_type = 'CELL'
order by a.orig_batch_nbr, a.lot_nbr
";
            // The client is opened for this call only and disposed once the query has been
            // materialized into a list.
            using (IDbClient client = NewSource())
            {
                return client.Query<LotModel>(sql).ToList();
            }
        }

        /// <summary>
        /// 获取机台绑定列表
        /// </summary>
        /// <returns></returns>
        public List<LotListModel> GetLotList(string wo, string wks)
        {
            wo = wo.Escape();
            // Every join is LEFT, so a binding is listed even when its lot, part, part type,
            // supplier or operator row is missing, with those columns null. An empty wks lists the
            // bindings of all workstations for the work order.
            string sql = @"
select o.wks_id, a.lot_nbr as LotNbr, a.part_nbr as PartNbr, a.lot_qty_remaining as LotRemain, a.uom as Unit, a.serial_requirement as SnRequire,
b.descriptions as PartDesc,
c.descriptions as PartType,
a.supplier_code as SupplierCode,
d.descriptions as Supplier,
a.orig_batch_nbr as OrigBatchNbr,
CONVERT(nvarchar(30),CONVERT(datetime,a.create_date),120) as CreateDate,
e.nickname as Nickname
from mes_main.dbo.wks_component_auto o
left join mes_main.dbo.pack_material_lot a on o.lot_nbr = a.lot_nbr AND o.workorder = a.workorder
left join mes_level4_iface.dbo.master_part b on a.part_nbr = b.bom_part_nbr
left join mes_level4_iface.dbo.df_part_type c on b.part_type = c.part_type
left join mes_level4_iface.dbo.master_supplier d on a.supplier_code = d.supplier_code
left join mes_auth.dbo.df_user e on a.operator = e.username
where o.workorder = '" + wo + "'\r\n";
            if (!string.IsNullOrEmpty(wks))
            {
                sql += " and o.wks_id = '" + wks.Escape() + "'  ";
            }

            using (IDbClient client = NewSource())
            {
                return client.Query<LotListModel>(sql).ToList();
            }
        }

        /// <summary>
        /// 执行切类
        /// </summary>
        /// <param name="lotNbr">来料子批编号</param>
        /// <param name="count">切类片数</param>
        public void DoDicing(string lotNbr, long count)
        {
            // Only zero is refused; a negative count moves pieces from damage_qty back into
            // lot_qty_remaining. For example, count 5 turns damage_qty 10 and remaining 100 into
            // 15 and 95 in one UPDATE.
            if (lotNbr.IsEmpty()) throw new ArgumentNullException(nameof(lotNbr), Lang.KH2(130297, "字段【{0}】无效。"));
            if (count == 0L) throw new ArgumentOutOfRangeException(nameof(count), Lang.KH2(20712, "参数 offset 值无效"));
            string sql = $@"
update mes_main.dbo.pack_material_lot
set damage_qty = damage_qty + {count}, lot_qty_remaining = lot_qty_remaining - {count}
where lot_nbr = '{lotNbr.Escape()}'
";
            using (IDbClient client = NewSource())
            {
                IExecute execute = client.Execute(sql);
                if (!execute.Success)
                {
                    throw new Exception(execute.Message);
                }
                // A statement that succeeds but touches no row means the lot number does not
                // exist.
                if (execute.Rows < 1)
                {
                    throw new Exception(Lang.KH2(130296, "未找到子批号。【{0}】", lotNbr));
                }
            }
        }

        /// <summary>
        /// 解绑子批物料
        /// </summary>
        public void UnBindLot(string wks, string lot)
        {
            if (wks.IsEmpty()) throw new ArgumentNullException(nameof(wks), Lang.KH2(30104, "未指定机台号"));
            if (lot.IsEmpty()) throw new ArgumentNullException(nameof(lot), Lang.KH2(30105, "未指定子批号"));
            // The DELETE has no work-order condition, so the lot is unbound from this workstation
            // in every work order; if no row is deleted, an error is raised.
            string sql = @"
delete from mes_main.dbo.wks_component_auto
where lot_nbr = '" + lot.Escape() + "' and wks_id = '" + wks.Escape() + @"'
";
            using (IDbClient client = NewSource())
            {
                IExecute execute = client.Execute(sql);
                if (!execute.Success)
                {
                    throw new Exception(execute.Message);
                }

                if (execute.Rows < 1)
                {
                    throw new Exception(Lang.KH2(130295, "子批号【{0}】。解绑失败", lot));
                }
            }
        }

        /// <summary>
        /// 绑定子批物料
        /// </summary>
        public void BindLot(wks_component_auto info)
        {
            using (IDbClient client = NewSource())
            {
                // Insert returns text; a non-empty value is treated as failure and raised with the
                // lot number.
                if (client.Insert(info).NotEmpty())
                {
                    throw new Exception(Lang.KH2(130294, "子批号【{0}】。绑定失败", info.lot_nbr));
                }
            }
        }

        /// <summary>
        /// 校验子批是否已经绑定
        /// </summary>
        public bool CheckLotBinded(string wks, string wo, string lot)
        {
            // Returns true when no binding row exists for this workstation, lot and work order,
            // meaning the lot is not yet bound there. wo itself is not checked for emptiness.
            if (wks.IsEmpty()) throw new ArgumentNullException(nameof(wks), Lang.KH2(30104, "未指定机台号"));
            if (lot.IsEmpty()) throw new ArgumentNullException(nameof(lot), Lang.KH2(30105, "未指定子批号"));
            wks = wks.Escape();
            lot = lot.Escape();
            wo = wo.Escape();
            string sql = @"
select * from mes_main.dbo.wks_component_auto
where wks_id = '" + wks + "' and lot_nbr = '" + lot + "' and workorder = '" + wo + @"'
";
            using (IDbClient client = NewSource())
            {
                return client.Query<wks_component_auto>(sql).IsEmpty();
            }
        }

        /// <summary>
        /// 插入机台组件
        /// </summary>
        public string InsertWksComponent(wks_component_auto wks_Component)
        {
            // Returns the Insert text unchanged, so callers must test it; BindLot treats a
            // non-empty value as failure. The next three inserts follow the same convention for
            // original batches, lots and cell attributes.
            using (IDbClient client = NewSource())
            {
                return client.Insert(wks_Component);
            }
        }

        /// <summary>
        /// 插入原始批次
        /// </summary>
        public string InsertBatchList(batches_OriginBatches batch)
        {
            using (IDbClient client = NewSource())
            {
                return client.Insert(batch);
            }
        }

        /// <summary>
        /// 插入子批次
        /// </summary>
        public string InsertLotList(pack_material_lot lot)
        {
            // The lot row inserted here is the one that GetLotInfo, DoDicing and PlusDicingCount
            // later read and adjust by lot_nbr.
            using (IDbClient client = NewSource())
            {
                return client.Insert(lot);
            }
        }

        /// <summary>
        /// 插入电池片属性
        /// </summary>
        public string InsertCellAttr(config_mat_cell_attr cell_attr)
        {
            using (IDbClient client = NewSource())
            {
                return client.Insert(cell_attr);
            }
        }

        /// <summary>
        /// 获取子批次信息
        /// </summary>
        public pack_material_lot GetLotInfo(string lot, string wo)
        {
            // Only lot is required; wo is escaped and matched as given. Returns the first match,
            // or null when there is none.
            if (lot.IsEmpty()) throw new ArgumentNullException(nameof(lot), "未指定子批号。");
            lot = lot.Escape();
            wo = wo.Escape();
            string sql = "select * from mes_main.dbo.pack_material_lot where lot_nbr = '" + lot + "' and workorder='" + wo + "'";
            using (IDbClient client = NewSource())
            {
                return client.Query<pack_material_lot>(sql).FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取机台信息
        /// </summary>
        public config_workstation GetWksInfo(string wks)
        {
            // Returns the workstation's config row, or null when no workstation has that id.
            if (wks.IsEmpty()) throw new ArgumentNullException(nameof(wks), "未指定机台号。");
            wks = wks.Escape();
            string sql = "select * from mes_main.dbo.config_workstation where wks_id = '" + wks + "'";
            using (IDbClient client = NewSource())
            {
                return client.Query<config_workstation>(sql).FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取物料绑定信息
        /// </summary>
        public MaterialBindStation GetMaterialBindInfo(string partType)
        {
            // Returns the first MaterialBindStation row for the part type, or null when there is
            // none.
            if (partType.IsEmpty()) throw new ArgumentNullException(nameof(partType), "物料类别无效");
            partType = partType.Escape();
            string sql = "select * from mes_level4_iface.dbo.MaterialBindStation where PartTypeCode = '" + partType + "'";
            using (IDbClient client = NewSource())
            {
                return client.Query<MaterialBindStation>(sql).FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取物料类别集合
        /// </summary>
        public List<string> GetMaterialTyoeList(string processCode)
        {
            if (processCode.IsEmpty()) throw new ArgumentNullException(nameof(processCode), "流程代码");
            processCode = processCode.Escape();
            string sql = "select * from mes_level4_iface.dbo.MaterialBindStation where ProcessCode = '" + processCode + "'";
            using (IDbClient client = NewSource())
            {
                // Returns one PartTypeCode per matching row, so duplicate part types are kept.
                return client.Query<MaterialBindStation>(sql).Map(item => item.PartTypeCode).ToList();
            }
        }

        /// <summary>
        /// 获取物料信息
        /// </summary>
        public master_part GetMaterialInfo(string partNbr)
        {
            if (partNbr.IsEmpty()) throw new ArgumentNullException(nameof(partNbr), "料号无效");
            partNbr = partNbr.Escape();
            // Returns the master_part row with this BOM part number, or null when none exists.
            string sql = "select * from mes_level4_iface.dbo.master_part where bom_part_nbr = '" + partNbr + "'";
            using (IDbClient client = NewSource())
            {
                return client.Query<master_part>(sql).FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取最后一次绑定物料记录。
        /// </summary>
        public wks_component_auto GetLastBindLot(string partType, string wo, string wks)
        {
            // All three keys are required. TOP 1 with ORDER BY created DESC picks the newest
            // binding for this part type on this workstation in this work order.
            if (partType.IsEmpty()) throw new ArgumentNullException(nameof(partType), "物料类别无效");
            if (wo.IsEmpty()) throw new ArgumentNullException(nameof(wo), "工单号无效");
            if (wks.IsEmpty()) throw new ArgumentNullException(nameof(wks), "机台号无效");
            partType = partType.Escape();
            wo = wo.Escape();
            wks = wks.Escape();
            string sql = @"
select top 1 *
from mes_main.dbo.wks_component_auto
where part_type = '" + partType + "' and workorder = '" + wo + "' and wks_id = '" + wks + @"'
order by created desc
";
            using (IDbClient client = NewSource())
            {
                return client.Query<wks_component_auto>(sql).First(null);
            }
        }

        /// <summary>
        /// 获取机台已绑定物料
        /// </summary>
        public List<ComponentWksInfo> GetBindList(string wo, string wks)
        {
            // Neither wo nor wks is checked for emptiness here. The LEFT JOIN keeps a binding
            // whose lot row is missing, leaving lot_qty_remaining, serial_requirement and
            // supplier_code null.
            wo = wo.Escape();
            wks = wks.Escape();
            string sql = "select a.*,b.lot_qty_remaining,b.serial_requirement,b.supplier_code from mes_main.dbo.wks_component_auto a\r\n" +
                         "left join pack_material_lot b on a.lot_nbr = b.lot_nbr AND b.workorder = a.workorder\r\n" +
                         "where a.wks_id = '" + wks + "' and a.workorder = '" + wo + "'";
            using (IDbClient client = NewSource())
            {
                return client.Query<ComponentWksInfo>(sql).ToList();
            }
        }

        /// <summary>
        /// Returns bindings of the given lots in one work order, on workstations of one production
        /// line. Each lot is escaped and joined into an IN list, so lots "A" and "B" produce in
        /// ('A','B'). The condition on b.line_id drops bindings whose workstation has no config
        /// row.
        /// </summary>
        public List<wks_component_auto> GetBindListByLots(string wo, string[] lots, string lineid)
        {
            wo = wo.Escape();
            lineid = lineid.Escape();
            lots = lots?.Select(x => x.Escape()).ToArray();
            string sql = $@"select a.* from mes_main.dbo.wks_component_auto a left join mes_main.dbo.config_workstation b on a.wks_id = b.wks_id 
                where workorder = '{wo}' and b.line_id = '{lineid}' and lot_nbr in ('{lots.Join("','")}')";
            using (IDbClient client = NewSource())
            {
                return client.Query<wks_component_auto>(sql.ToString()).ToList();
            }
        }

        /// <summary>
        /// 增加切类数量
        /// </summary>
        public void PlusDicingCount(string lotNbr, string field, long value)
        {
            if (lotNbr.IsEmpty()) throw new ArgumentNullException(nameof(lotNbr), "未指定子批号。");
            if (field.IsEmpty()) throw new ArgumentNullException(nameof(field), "未指定字段参数。");
            if (value == 0) throw new ArgumentOutOfRangeException(nameof(value), "参数 offset 值无效。");
            // The switch maps the display aliases to the ngn and mcn columns and throws for
            // anything else, so only those two names are ever spliced into the SQL.
            switch (field)
            {
                // 不良片
                case "ngCount":
                case "ngn":
                    field = "ngn";
                    break;
                // 失效片
                case "mcCount":
                case "mcn":
                    field = "mcn";
                    break;
                default:
                    throw new ArgumentException(Lang.KH2(130297, "字段【{0}】无效。", field));
            }

            // Reading the counter and updating it are separate statements. The lock stops
            // concurrent calls in this process from reading the same old values, but it does not
            // span other processes.
            lock (PlusDicingCountLocker)
            {
                using (IDbClient client = NewSource())
                {
                    using (IQuery qr = client.Query("select " + field + ", lot_qty_remaining from pack_material_lot where lot_nbr = '" + lotNbr.Escape() + "'"))
                    {
                        if (!qr.Success)
                        {
                            throw new Exception(qr.Message);
                        }

                        // The counter column selected above is read first, then lot_qty_remaining.
                        // value is added to the counter and subtracted from the remainder, so ngn
                        // 3 and remaining 100 with value 2 become ngn 5 and remaining 98; a
                        // negative value reverses the move.
                        long count = qr.Int64();
                        count += value;
                        decimal lot_qty_remaining = qr.Decimal(0, 1);
                        lot_qty_remaining -= value;
                        IExecute execute = client.Execute($"update pack_material_lot set {field} = {count}, lot_qty_remaining = {lot_qty_remaining} where lot_nbr = '{lotNbr.Escape()}'");
                        if (!execute.Success)
                        {
                            throw new Exception(execute.Message);
                        }
                        // An update that touches no row means no lot has this number.
                        if (execute.Rows < 1)
                        {
                            throw new Exception(Lang.KH2(130296, "未找到子批号。【{0}】", lotNbr));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Static, so a single lock is shared by all repository instances in the process.
        /// </summary>
        private static readonly object PlusDicingCountLocker = new object();
    }
}
