/*
 * Repository for work-order records in an MES SQL Server database. It lists, reads, creates, edits
 * and deletes New_WorkOrder_info rows, and it copies quantity changes into wo_mfg and logs them to
 * wo_dosage_log. It also handles material lots bound to workstations: dicing counts, binding,
 * unbinding and lookups of lots, parts and stations. Work-order methods go through Db with named
 * parameters, and most values are first turned into text by SqlText. The lot methods open a fresh
 * client from NewSource on each call, splice Escape-processed values into SQL text and turn a
 * failed result into an Exception. The only state shared between calls is the static lock that
 * serializes PlusDicingCount.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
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
        /// The unit of work is handed straight to the base repository; apart from the static lock
        /// at the bottom, this class keeps no state of its own.
        /// </summary>
        public WorkOrderInfoRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Returns one page of work orders, with display names joined in from the part, work-order
        /// type, order type and customer tables. isSign is the number of wo_mfg rows for the work
        /// order, so 0 means no wo_mfg record exists. Each filter is appended only when its input
        /// is set, and the count of all matching rows is written back through total.
        /// </summary>
        public List<dynamic> GetWorkOrderList(WorkOrderModel model, ref int total)
        {
            // The base query ends in WHERE 1 = 1 so that each optional filter can be appended as "
            // AND ..." without tracking whether it is the first condition.
            var sql = @"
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

            // The work-order number is wrapped in % on both sides when it is bound below, so
            // "2004" matches any work order that contains 2004. The parameter is bound even when
            // this clause is skipped.
            if (!string.IsNullOrEmpty(model.WorkOrderNbr))
            {
                sql += " AND woInfo.workorder LIKE @WorkOrder";
            }

            // AreaCode and SaleOrder are bound as given, with no added wildcards, so their LIKE
            // works as an exact match unless the caller's value itself contains % or _.
            if (!string.IsNullOrEmpty(model.AreaCode))
            {
                sql += " AND woInfo.area_code LIKE @AreaCode";
            }

            if (!string.IsNullOrEmpty(model.SaleOrder))
            {
                sql += " AND woInfo.sale_order LIKE @SaleOrder";
            }

            // A negative Sign turns this filter off. Otherwise only work orders whose wo_mfg row
            // count equals Sign are kept: 0 keeps those with no wo_mfg row, 1 keeps those with
            // exactly one, the same count shown as isSign.
            if (model.Sign >= 0)
            {
                sql += " AND (SELECT COUNT(1) FROM mes_main.dbo.wo_mfg WHERE workorder = woInfo.workorder) = @Sign";
            }

            // ToPageList applies model.Page and model.PageSize to the assembled query and sets
            // total to the number of all matching rows, not just the rows on the returned page.
            var list = Db.SqlQueryable<dynamic>(sql)
                .AddParameters(new
                    {WorkOrder = "%" + model.WorkOrderNbr + "%", Sign = model.Sign, model.AreaCode, model.SaleOrder})
                .ToPageList(model.Page, model.PageSize, ref total);

            return list;
        }

        /// <summary>
        /// Unpaged variant with the same optional filters. It returns up to 200000 work orders,
        /// newest create_date first, with extra columns: product code and family, wo_mfg status,
        /// remark and ERPWork.
        /// </summary>
        public List<dynamic> GetWorkOrderList(GetWorkOrderModel model)
        {
            // productName prefers the New_ProductAuthorizedState description, then the MODULE
            // master_part description, then ''. wo_statusdesc shows the closed label only for
            // status 'C'; any other status, including no status when no wo_mfg row joins, shows
            // the open label. cust_desc comes from df_source entries in the OEMCustomer group.
            var sql = @"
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

            // ORDER BY decides which rows TOP(200000) keeps, so when more rows match, the newest
            // 200000 by create_date are returned.
            sql += " ORDER BY woInfo.create_date DESC";

            // Uses the same parameter object as the paged overload; ToList materializes every row,
            // so the TOP cap is what bounds the size of the result.
            var list = Db.SqlQueryable<dynamic>(sql)
                .AddParameters(new
                    {WorkOrder = "%" + model.WorkOrderNbr + "%", Sign = model.Sign, model.AreaCode, model.SaleOrder})
                .ToList();

            return list;
        }



        /// <summary>
        /// Returns all rows whose work-order number matches exactly; an empty list means the work
        /// order does not exist.
        /// </summary>
        public List<New_WorkOrder_info> GetWorkOrderInfoByWo(string workOrder)
        {
            return Db.Queryable<New_WorkOrder_info>().Where(it => it.workorder == workOrder).ToList();
        }

        /// <summary>
        /// 判断是否修改订单，签核工单客户订单不能被修改,作废
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public string IsModifyPrd(string workOrder)
        {
            // An empty message means editing is allowed. Any wo_mfg row for the work order marks
            // it as signed and produces the localized refusal text instead.
            var msg = string.Empty;

            if (Db.Queryable<wo_mfg>().Where(x => x.workorder == workOrder).ToList().Count > 0)
            {
                msg = Lang._("签核工单，订单号无法编辑。");
            }

            return msg;
        }

        /// <summary>
        /// Only the length test runs in SQL; the create_date sort and the prefix test run in memory
        /// over every row of that length. For prefix "WO01" and number 19, a 19-character work
        /// order that starts with WO01 is kept and one that starts with WO02 is dropped. prefix
        /// must be no longer than number, because Substring(0, prefix.Length) throws on a shorter
        /// string.
        /// </summary>
        public List<New_WorkOrder_info> GetWorkOrderInfoByRule(string prefix, int number)
        {
            var list = Db.Queryable<New_WorkOrder_info>().Where(it => it.workorder.Length == number)
                .ToList().OrderByDescending(x => x.create_date).ToList().FindAll(x =>
                    x.workorder.Substring(0, prefix.Length) == prefix);

            return list;
        }

        /// <summary>
        /// Loads every work order into memory and keeps those whose workSeqNbr text before the
        /// first "-" equals yearMonth. A null workSeqNbr is replaced first, so Split is never
        /// called on null.
        /// </summary>
        public List<New_WorkOrder_info> GetWorkOrderListByYearMonth(string yearMonth)
        {
            var list = Db.Queryable<New_WorkOrder_info>().ToList().FindAll(it =>
                (it.workSeqNbr.IsNull() ? "" : it.workSeqNbr).Split(@"-")[0] == yearMonth);
            return list;
        }

        /// <summary>
        /// Uses the same month filter as the method above and returns "0" when that month has no
        /// work orders.
        /// </summary>
        public string GetWorkOrderListByYearMonth2(string yearMonth)
        {
            var list = Db.Queryable<New_WorkOrder_info>().ToList().FindAll(it =>
                (it.workSeqNbr.IsNull() ? "" : it.workSeqNbr).Split(@"-")[0] == yearMonth);
            if (list.Count == 0)
            {
                return "0";
            }

            // Takes the text between the first and second "-" and compares it as a string. The
            // result therefore follows numeric order only when all suffixes have the same width:
            // "010" beats "009", but "9" beats "10".
            return list.Max(x => x.workSeqNbr.Split(@"-")[1]);
        }

        /// <summary>
        /// Inserts the model as given and returns the affected-row count reported by
        /// ExecuteCommand.
        /// </summary>
        public int AddWorkOrderInfo(New_WorkOrder_info model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        public int GetTotalCountBySaleOrder(string saleOrder)
        {
            var sql = "SELECT SUM(plan_qty) FROM dbo.New_WorkOrder_info WHERE sale_order = @SaleOrder";
            // The table is named without the mes_main prefix used elsewhere in this class, so it
            // resolves against the connection's current database; the sum is read from the first
            // returned value.
            return Db.Ado.SqlQuery<int>(sql, new {SaleOrder = SqlText(saleOrder)}).FirstOrDefault();
        }

        /// <summary>
        /// Returns customer rows whose cust_id equals the argument exactly, read from the
        /// mes_level4_iface customers table.
        /// </summary>
        public List<customers> GetCustomers(string customer)
        {
            string sql = "select * from [mes_level4_iface].[dbo].[customers] WHERE 1=1 and cust_id = @Customer";
            return Db.SqlQueryable<customers>(sql).AddParameters(new {Customer = SqlText(customer)}).ToList();
        }

        public List<New_WorkOrder_info> GetWorkOrderInfoBySaleOrder(string saleOrder)
        {
            return Db.Queryable<New_WorkOrder_info>().Where(it => it.sale_order == saleOrder).ToList();
        }

        /// <summary>
        /// Overwrites the editable columns of one work order, keyed on workorder, and stamps
        /// FinalOperatingTime with the current time. Returns true when at least one row was updated
        /// and false when no row has that work-order number.
        /// </summary>
        public bool UpdateWorkOrderInfo(UpdateWorkOrderModel model)
        {
            var finish_time = DateTime.Now.Lucid(); //最后修改时间
            var planDate = model.PlanDate.Lucid(); // 完成时间--背光的时间
            var finishDate = model.FinishDate.Lucid(); //入仓时间
            var sql =
                "UPDATE [mes_main].[dbo].[New_WorkOrder_info] SET sale_order = @SaleOrder, workorder_type = @WorkOrderType,OEMcustomer = @OEMCustomer, plan_qty = @PlanQty, target_qty = @TargetQty, warnning_qty = @WarningQty,plan_date = @PlanDate,finish_time = @FinishDate,ProcessGroupId = @ProcessGroupId,customer = @Customer,GoodProductGrade=@GoodProductGrade,Remark=@Remark,FinalOperatingTime =@FinalOperatingTime,Order_Type = @OrderType,IsFootGuard = @IsFootGuard,seriallength = @SerialLength  WHERE workorder = @WorkOrder";

            // Every value passes through SqlText, so all parameters reach SQL Server as text and
            // the server converts them to the column types. A null model value is sent as an empty
            // string, not as NULL.
            return Db.Ado.ExecuteCommand(sql, new
            {
                SaleOrder = SqlText(model.SaleOrder), WorkOrderType = SqlText(model.WorkOrderType),
                OEMCustomer = SqlText(model.OEMCustomer), PlanQty = SqlText(model.PlanQty),
                TargetQty = SqlText(model.TargetQty), WarningQty = SqlText(model.WarningQty),
                PlanDate = SqlText(planDate), FinishDate = SqlText(finishDate),
                ProcessGroupId = SqlText(model.ProcessGroupId), Customer = SqlText(model.Customer),
                GoodProductGrade = SqlText(model.GoodProductGrade), Remark = SqlText(model.Remark),
                FinalOperatingTime = SqlText(finish_time), OrderType = SqlText(model.OrderType),
                IsFootGuard = SqlText(model.IsFootGuard), SerialLength = SqlText(model.SerialLength),
                WorkOrder = SqlText(model.WorkOrder)
            }) > 0;
        }

        /// <summary>
        /// Writes new plan, warning and target quantities into New_WorkOrder_info. It writes them
        /// into wo_mfg as well only when the work order already has a wo_mfg row; both statements
        /// share one parameter object.
        /// </summary>
        public bool UpdateWorkOrderInfoAboutNum(UpdateWorkOrderAboutNumModel model)
        {
            var updateInfo =
                "UPDATE [mes_main].[dbo].[New_WorkOrder_info] SET plan_qty =  @PlanTotal,warnning_qty = @WarnNum,target_qty = @WorkorderNum WHERE workorder = @Workorder";

            var updatemfg =
                "UPDATE mes_main.dbo.wo_mfg SET plan_qty =  @PlanTotal,warnning_qty = @WarnNum,target_qty = @WorkorderNum WHERE workorder = @Workorder";
            var parameters = new
            {
                PlanTotal = SqlText(model.PlanTotal), WarnNum = SqlText(model.WarnNum),
                WorkorderNum = SqlText(model.WorkorderNum), Workorder = SqlText(model.Workorder)
            };
            bool b1 = Db.Ado.ExecuteCommand(updateInfo, parameters) > 0;
            var mfg = Db.Queryable<wo_mfg>().Where(x => x.workorder == model.Workorder).ToList();
            // b2 starts true, so a work order without a wo_mfg row is judged by the first update
            // alone.
            bool b2 = true;
            if (mfg.Count > 0)
            {
                b2 = Db.Ado.ExecuteCommand(updatemfg, parameters) > 0;
            }

            // Both results are already computed, so the non-short-circuit & only combines them.
            // The method is true only when every attempted update touched a row.
            return b1 & b2;
        }

        /// <summary>
        /// Logs a quantity change to wo_dosage_log. The model carries the new totals and the
        /// increments, and the before-values are found by subtraction: PlanTotal 1000 with
        /// AddPlanTotal 200 logs bef_plan_num 800 and add_plan_num 200. Warning and work-order
        /// quantities work the same way.
        /// </summary>
        public bool InsertWorkOrderDosage(UpdateWorkOrderAboutNumModel model)
        {
            var time = DateTime.Now.Lucid();
            var sql =
                "INSERT INTO [mes_main].[dbo].[wo_dosage_log] \r\n            (workorder,bef_plan_num,add_plan_num,bef_warn_num,add_warn_num,bef_wo_num,add_wo_num,creator,time) VALUES \r\n            (@Workorder,@BefPlanNum,@AddPlanNum,@BefWarnNum,@AddWarnNum,\r\n            @BefWoNum,@AddWoNum,@Creator,@Time)";
            return Db.Ado.ExecuteCommand(sql, new
            {
                Workorder = SqlText(model.Workorder), BefPlanNum = SqlText(model.PlanTotal - model.AddPlanTotal),
                AddPlanNum = SqlText(model.AddPlanTotal), BefWarnNum = SqlText(model.WarnNum - model.AddWarnNum),
                AddWarnNum = SqlText(model.AddWarnNum), BefWoNum = SqlText(model.WorkorderNum - model.AddWorkorderNum),
                AddWoNum = SqlText(model.AddWorkorderNum), Creator = SqlText(model.Creator), Time = SqlText(time)
            }) > 0;
        }


        /// <summary>
        /// Copies the plan, target and warning quantities of an edited work order into wo_mfg;
        /// returns false when the work order has no wo_mfg row.
        /// </summary>
        public bool Updatemfg(UpdateWorkOrderModel model)
        {
            var sql =
                "UPDATE [mes_main].[dbo].[wo_mfg] SET plan_qty = @PlanQty, target_qty = @TargetQty, warnning_qty = @WarningQty WHERE workorder = @WorkOrder";
            return Db.Ado.ExecuteCommand(sql, new
            {
                PlanQty = SqlText(model.PlanQty), TargetQty = SqlText(model.TargetQty),
                WarningQty = SqlText(model.WarningQty), WorkOrder = SqlText(model.WorkOrder)
            }) > 0;
        }

        /// <summary>
        /// Deletes only the New_WorkOrder_info row; wo_mfg, lot and binding rows for the same work
        /// order are left in place.
        /// </summary>
        public bool DeleteWorkOrderInfo(string workOrder)
        {
            var sql = "DELETE mes_main.dbo.New_WorkOrder_info WHERE workorder = @WorkOrder";

            return Db.Ado.ExecuteCommand(sql, new {WorkOrder = SqlText(workOrder)}) > 0;
        }

        /// <summary>
        /// Sets CodeRule for one work order and returns false when no row matches. The two methods
        /// below do the same for SerialCodeRule and PalletCodeRule.
        /// </summary>
        public bool UpdateWoRuleCode(string workOrder, string ruleCode)
        {
            var sql = "UPDATE mes_main.dbo.New_WorkOrder_info SET CodeRule = @CodeRule WHERE workorder = @WorkOrder";

            return Db.Ado.ExecuteCommand(sql, new {CodeRule = SqlText(ruleCode), WorkOrder = SqlText(workOrder)}) > 0;
        }

        public bool UpdateSerialCodeRule(string workOrder, string codeRule)
        {
            var sql = "UPDATE mes_main.dbo.New_WorkOrder_info SET SerialCodeRule = @CodeRule WHERE workorder = @WorkOrder";

            return Db.Ado.ExecuteCommand(sql, new {CodeRule = SqlText(codeRule), WorkOrder = SqlText(workOrder)}) > 0;
        }

        public bool UpdatePalletCodeRule(string workOrder, string codeRule)
        {
            var sql = "UPDATE mes_main.dbo.New_WorkOrder_info SET PalletCodeRule = @CodeRule WHERE workorder = @WorkOrder";

            return Db.Ado.ExecuteCommand(sql, new {CodeRule = SqlText(codeRule), WorkOrder = SqlText(workOrder)}) > 0;
        }

        /// <summary>
        /// Finds work orders that already use codeRule as their CodeRule or PalletCodeRule;
        /// SerialCodeRule is not compared.
        /// </summary>
        public List<New_WorkOrder_info> CheckCodeRule(string codeRule)
        {
            var wos = Db.Queryable<New_WorkOrder_info>()
                .Where(it => it.CodeRule == codeRule || it.PalletCodeRule == codeRule).ToList();

            return wos;
        }

        /// <summary>
        /// Returns every work order whose OEMcustomer equals the given source value.
        /// </summary>
        public List<New_WorkOrder_info> GetOptionCheck(string sourceValue)
        {
            return Db.Queryable<New_WorkOrder_info>().Where(it => it.OEMcustomer == sourceValue).ToList();
        }

        /// <summary>
        /// Lists work orders in one area whose wo_mfg status is 'O', with descriptions for area,
        /// type, status, power grade group and coding rules. Because WHERE tests b.wo_status, work
        /// orders without a wo_mfg row are excluded despite the LEFT JOIN. create_date is rendered
        /// with style 120, as yyyy-mm-dd hh:mi:ss.
        /// </summary>
        public List<dynamic> GetSelectedWo(string areaCode)
        {
            var sql = @"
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
            return Db.SqlQueryable<dynamic>(sql).AddParameters(new {area_code = areaCode}).ToList();
        }

        /// <summary>
        /// 厂内流程 - 划片单。
        /// </summary>
        /// <param name="wo"></param>
        /// <returns></returns>
        public List<LotModel> GetDicingList(string wo)
        {
            // wo goes through Escape and is then placed inside a quoted literal in the SQL text.
            // Because b.part_type = 'CELL' sits in WHERE, lots whose part has no master_part row
            // are dropped along with non-CELL parts. Rows come ordered by original batch, then lot
            // number.
            wo = wo.Escape();
            var sql = $@"
select a.orig_batch_nbr as OriginalNbr, a.lot_qty_remaining as LotRemain, a.lot_nbr as LotNbr, a.mcn as mcCount, a.ngn as ngCount, b.descriptions as ProductSize
from pack_material_lot a
left join mes_level4_iface.dbo.master_part b on a.part_nbr = b.bom_part_nbr
where a.workorder = '{wo}' and b.part_type = 'CELL'
order by a.orig_batch_nbr, a.lot_nbr
";
            // Each call opens its own client from NewSource and disposes it on exit; a failed
            // query is rethrown as an Exception carrying the query's message.
            using (var db = NewSource())
            {
                var query = db.Query<LotModel>(sql);
                if (!query) { throw new Exception(query.Message); }
                return query.Value.ToList();
            }
        }

        /// <summary>
        /// 厂内流程。 - 物料子批号列表。
        /// </summary>
        /// <param name="wo"></param>
        /// <returns></returns>
        public List<LotListModel> GetLotList(string wo, string wks)
        {
            // Lists lots bound to workstations for the work order, with part, type, supplier and
            // operator details. The inner joins drop a binding whose lot, part, part type or
            // supplier row is missing, while the operator nickname may be null. An empty wks lists
            // the bindings of every workstation.
            wo = wo.Escape();
            var sql = $@"
select o.wks_id, a.lot_nbr as LotNbr, a.part_nbr as PartNbr, a.lot_qty_remaining as LotRemain, a.uom as Unit, a.serial_requirement as SnRequire,
b.descriptions as PartDesc,
c.descriptions as PartType,
a.supplier_code as SupplierCode,
d.descriptions as Supplier,
a.orig_batch_nbr as OrigBatchNbr,
CONVERT(nvarchar(30),CONVERT(datetime,a.create_date),120) as CreateDate,
e.nickname as Nickname
from mes_main.dbo.wks_component_auto o
inner join mes_main.dbo.pack_material_lot a on o.lot_nbr = a.lot_nbr AND o.workorder = a.workorder
inner join mes_level4_iface.dbo.master_part b on a.part_nbr = b.bom_part_nbr
inner join mes_level4_iface.dbo.df_part_type c on b.part_type = c.part_type
inner join mes_level4_iface.dbo.master_supplier d on a.supplier_code = d.supplier_code
left join mes_auth.dbo.df_user e on a.operator = e.username
where o.workorder = '{wo}'
";
            if (!string.IsNullOrEmpty(wks)) {
                wks = wks.Escape();
                sql += $" and o.wks_id = '{wks}'  ";
            }
            using (var db = NewSource())
            {
                var query = db.Query<LotListModel>(sql);
                if (!query) { throw new Exception(query.Message); }
                return query.Value.ToList();
            }
        }

        /// <summary>
        /// 厂内流程 - 划片。
        /// </summary>
        /// <param name="lotNbr"></param>
        /// <param name="count"></param>
        public void DoDicing(string lotNbr, long count)
        {
            // Only zero is refused; a negative count moves pieces from damage_qty back into
            // lot_qty_remaining. For example, count 5 turns damage_qty 10 and remaining 100 into
            // 15 and 95 in a single UPDATE.
            if (lotNbr.IsEmpty()) { throw new ArgumentNullException(nameof(lotNbr), Lang._("字段【{0}】无效。")); }
            if (count == 0) { throw new ArgumentOutOfRangeException(nameof(count), Lang._("参数 offset 值无效")); }
            lotNbr = lotNbr.Escape();
            var str = $@"
update mes_main.dbo.pack_material_lot
set damage_qty = damage_qty + {count}, lot_qty_remaining = lot_qty_remaining - {count}
where lot_nbr = '{lotNbr}'
";
            using (var db = NewSource())
            {
                var exe = db.Execute(str);
                if (!exe.Success) { throw new Exception(exe.Message); }
                // A statement that succeeds but updates no row means no lot has this number, and
                // that is reported as its own error.
                if (exe.Rows < 1) { throw new Exception(Lang._("未找到子批号。【{0}】", lotNbr)); }
            }
        }

        /// <summary>
        /// 厂内流程 - 解绑。
        /// </summary>
        /// <param name="wks"></param>
        /// <param name="lot"></param>
        public void UnBindLot(string wks, string lot)
        {
            // The DELETE has no work-order condition, so the lot is unbound from this workstation
            // in every work order. If no row is deleted, an error is raised.
            if (wks.IsEmpty()) { throw new ArgumentNullException(nameof(wks), Lang._("未指定机台号")); }
            if (lot.IsEmpty()) { throw new ArgumentNullException(nameof(lot), Lang._("未指定子批号")); }
            wks = wks.Escape();
            lot = lot.Escape();
            var str = $@"
delete from mes_main.dbo.wks_component_auto
where lot_nbr = '{lot}' and wks_id = '{wks}'
";
            using (var db = NewSource())
            {
                var exe = db.Execute(str);
                if (!exe.Success) { throw new Exception(exe.Message); }
                if (exe.Rows < 1) { throw new Exception(Lang._("子批号【{0}】。解绑失败", lot)); }
            }
        }

        /// <summary>
        /// 厂内流程 - 绑定。
        /// </summary>
        /// <param name="info"></param>
        public void BindLot(wks_component_auto info)
        {
            using (var db = NewSource())
            {
                // Insert returns text; a non-empty value is treated as failure and raised with the
                // lot number.
                var exe = db.Insert(info);
                if (exe.NotEmpty()) { throw new Exception(Lang._("子批号【{0}】。绑定失败", info.lot_nbr)); }
            }
        }

        /// <summary>
        /// 厂内流程 - 子批号在此机台是否已经绑定过。
        /// </summary>
        /// <param name="wks"></param>
        /// <param name="lot"></param>
        public bool CheckLotBinded(string wks, string wo, string lot)
        {
            // Returns true when no wks_component_auto row exists for this workstation, lot and
            // work order, that is, when the lot is not yet bound there. wo is not checked for
            // emptiness.
            if (wks.IsEmpty()) { throw new ArgumentNullException(nameof(wks), Lang._("未指定机台号")); }
            if (lot.IsEmpty()) { throw new ArgumentNullException(nameof(lot), Lang._("未指定子批号")); }
            wks = wks.Escape();
            lot = lot.Escape();
            wo = wo.Escape();
            var str = $@"
select * from mes_main.dbo.wks_component_auto
where wks_id = '{wks}' and lot_nbr = '{lot}' and workorder = '{wo}'
";
            using (var db = NewSource())
            {
                var query = db.Query<wks_component_auto>(str);
                if (!query) { throw new Exception(query.Message); }
                return query.Value.IsEmpty();
            }
        }

        /// <summary>
        /// Returns the Insert text unchanged, so the caller must test it; BindLot treats a
        /// non-empty value as failure.
        /// </summary>
        public string InsertWksComponent(wks_component_auto wks_Component)
        {
            using (var db = NewSource())
            {
                return db.Insert(wks_Component);
            }
        }

        /// <summary>
        /// Returns the first lot row that matches both the lot number and the work order, or null
        /// when none matches; only lot is required.
        /// </summary>
        public pack_material_lot GetLotInfo(string lot, string wo)
        {
            if (lot.IsEmpty()) { throw new ArgumentNullException(nameof(lot), "未指定子批号。"); }
            lot = lot.Escape();
            wo = wo.Escape();
            var str = $@"select * from mes_main.dbo.pack_material_lot where lot_nbr = '{lot}' and workorder='{wo}'";

            using (var db = NewSource())
            {
                var query = db.Query<pack_material_lot>(str);
                if (!query) { throw new Exception(query.Message); }
                return query.Value.FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns the workstation's config row, or null when no workstation has that id.
        /// </summary>
        public config_workstation GetWksInfo(string wks)
        {
            if (wks.IsEmpty()) { throw new ArgumentNullException(nameof(wks), "未指定机台号。"); }
            wks = wks.Escape();
            var str = $@"select * from mes_main.dbo.config_workstation where wks_id = '{wks}'";

            using (var db = NewSource())
            {
                var query = db.Query<config_workstation>(str);
                if (!query) { throw new Exception(query.Message); }
                return query.Value.FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns the first MaterialBindStation row for the part type, or null when there is none.
        /// </summary>
        public MaterialBindStation GetMaterialBindInfo(string partType)
        {
            if (partType.IsEmpty()) { throw new ArgumentNullException(nameof(partType), "物料类别无效"); }
            partType = partType.Escape();
            var str = $@"select * from mes_level4_iface.dbo.MaterialBindStation where PartTypeCode = '{partType}'";

            using (var db = NewSource())
            {
                var query = db.Query<MaterialBindStation>(str);
                if (!query) { throw new Exception(query.Message); }
                return query.Value.FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns one PartTypeCode per MaterialBindStation row of the process, so duplicate part
        /// types are kept.
        /// </summary>
        public List<string> GetMaterialTyoeList(string processCode)
        {
            if (processCode.IsEmpty()) { throw new ArgumentNullException(nameof(processCode), "流程代码"); }
            processCode = processCode.Escape();
            var sql = $@"select * from mes_level4_iface.dbo.MaterialBindStation where ProcessCode = '{processCode}'";

            using (var db = NewSource())
            {
                var query = db.Query<MaterialBindStation>(sql);
                if (!query) { throw new Exception(query.Message); }
                var list = new List<string>();
                foreach (var item in query.Value.ToList())
                {
                    list.Add(item.PartTypeCode);
                }
                return list;
            }
        }

        /// <summary>
        /// Returns the master_part row with this BOM part number, or null when none exists.
        /// </summary>
        public master_part GetMaterialInfo(string partNbr)
        {
            if (partNbr.IsEmpty()) { throw new ArgumentNullException(nameof(partNbr), "料号无效"); }
            partNbr = partNbr.Escape();
            var str = $@"select * from mes_level4_iface.dbo.master_part where bom_part_nbr = '{partNbr}'";

            using (var db = NewSource())
            {
                var query = db.Query<master_part>(str);
                if (!query) { throw new Exception(query.Message); }
                return query.Value.FirstOrDefault();
            }
        }


        /// <summary>
        /// All three keys are required. TOP 1 with ORDER BY created DESC returns the newest binding
        /// for this part type on this workstation in this work order, or null when there is none.
        /// </summary>
        public wks_component_auto GetLastBindLot(string partType, string wo, string wks)
        {
            if (partType.IsEmpty()) { throw new ArgumentNullException(nameof(partType), "物料类别无效"); }
            if (wo.IsEmpty()) { throw new ArgumentNullException(nameof(wo), "工单号无效"); }
            if (wks.IsEmpty()) { throw new ArgumentNullException(nameof(wks), "机台号无效"); }
            partType = partType.Escape();
            wo = wo.Escape();
            wks = wks.Escape();
            var str = $@"
select top 1 *
from mes_main.dbo.wks_component_auto
where part_type = '{partType}' and workorder = '{wo}' and wks_id = '{wks}'
order by created desc
";
            using (var db = NewSource())
            {
                var query = db.Query<wks_component_auto>(str);
                if (!query) { throw new Exception(query.Message); }
                return query.Value.FirstOrDefault();
            }
        }

        /// <summary>
        /// Neither wo nor wks is checked for emptiness here. The LEFT JOIN keeps a binding whose
        /// lot row is missing, leaving lot_qty_remaining, serial_requirement and supplier_code
        /// null.
        /// </summary>
        public List<ComponentWksInfo> GetBindList(string wo, string wks)
        {
            wo = wo.Escape();
            wks = wks.Escape();
            var str = $@"select a.*,b.lot_qty_remaining,b.serial_requirement,b.supplier_code from mes_main.dbo.wks_component_auto a
left join pack_material_lot b on a.lot_nbr = b.lot_nbr AND b.workorder = a.workorder
where a.wks_id = '{wks}' and a.workorder = '{wo}'";

            using (var db = NewSource())
            {
                var query = db.Query<ComponentWksInfo>(str);
                if (!query) { throw new Exception(query.Message); }

                return query.Value.ToList();
            }
        }

        /// <summary>
        /// 厂内流程 - 更改批量不良。
        /// </summary>
        /// <param name="lotNbr"></param>
        /// <param name="field"></param>
        /// <param name="value"></param>
        public void PlusDicingCount(string lotNbr, string field, long value)
        {
            if (lotNbr.IsEmpty()) { throw new ArgumentNullException(nameof(lotNbr), "未指定子批号。"); }
            if (field.IsEmpty()) { throw new ArgumentNullException(nameof(field), "未指定字段参数。"); }
            if (value == 0) { throw new ArgumentOutOfRangeException(nameof(value), "参数 offset 值无效。"); }
            // The switch maps the aliases mcCount and ngCount to the mcn and ngn columns and
            // throws for anything else, so only those two column names are ever spliced into the
            // SQL.
            switch (field)
            {
                case "mcCount":
                case "mcn":
                    field = "mcn";
                    break;
                case "ngCount":
                case "ngn":
                    field = "ngn";
                    break;
                default:
                    throw new ArgumentException(Lang._("字段【{0}】无效。", field));
            }
            lotNbr = lotNbr.Escape();
            // Reading the counter and updating it are separate statements. The lock stops
            // concurrent calls in this process from reading the same old values, but it does not
            // span other processes.
            lock (PlusDicingCountLocker)
            {
                using (var db = NewSource())
                {
                    using (var query = db.Query($@"select {field}, lot_qty_remaining from pack_material_lot where lot_nbr = '{lotNbr}'"))
                    {
                        if (!query.Success) { throw new Exception(query.Message); }
                        // The counter and lot_qty_remaining selected above are read back, and
                        // value is added to the first and subtracted from the second. For example,
                        // mcn 3 and remaining 100 with value 2 become mcn 5 and remaining 98; a
                        // negative value reverses the move.
                        var getMcOrNg = query.Int64(0, 0) + value;
                        var lotQtyRemaining = query.Decimal(0, 1) - value;
                        var exe = db.Execute($"update pack_material_lot set {field} = {getMcOrNg}, lot_qty_remaining = {lotQtyRemaining} where lot_nbr = '{lotNbr}'");
                        if (!exe.Success) { throw new Exception(exe.Message); }
                        // An update that touches no row means no lot has this number.
                        if (exe.Rows < 1) { throw new Exception(Lang._("未找到子批号。【{0}】", lotNbr)); }
                    }
                }
            }
        }
        /// <summary>
        /// Static, so one lock is shared by every repository instance in the process.
        /// </summary>
        private static object PlusDicingCountLocker = new object();

        /// <summary>
        /// Formats any value with string.Format: null becomes an empty string, 12 becomes "12", and
        /// numbers and dates follow the current culture.
        /// </summary>
        private static string SqlText(object value)
        {
            return string.Format("{0}", value);
        }
    }
}
