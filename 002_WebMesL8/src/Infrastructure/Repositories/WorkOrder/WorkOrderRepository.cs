/*
 * Reads and changes work-order rows in mes_main.dbo.wo_mfg and the tables linked to them:
 * sequence-control pallets, serial numbers, pallets, coding-rule sections and material lots.
 * Methods either build SQL with named parameters and run it through the inherited Db (SqlQueryable
 * when SqlSugar should add ordering or paging, Db.Ado otherwise) or use typed Queryable and
 * Insertable calls. Serial generation draws on several of them together: rule lookups give an
 * order's code sections, GetWorkOrderSeq a per-period counter, the two max-code queries the
 * highest sequence already issued, and CheckDuplicate a clash test for a planned range. Methods
 * share nothing besides Db.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class WorkOrderRepository: Repository<wo_mfg>, IWorkOrderRepository
    {
        /// <summary>
        /// The unit of work goes to the Repository&lt;wo_mfg&gt; base, which supplies the Db member
        /// every method uses.
        /// </summary>
        public WorkOrderRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// The inner join returns only orders with a New_WorkOrder_info row in the given process
        /// group, once per matching info row.
        /// </summary>
        public List<wo_mfg> GetWoListWithProductAndArea(string productCode, string areaCode, int processgroupid)
        {
            string sql = "SELECT a.* FROM mes_main.dbo.wo_mfg a\n" +
                         "                        inner join mes_main.dbo.New_WorkOrder_info b\n" +
                         "                        on a.workorder = b.workorder \n                        WHERE a.product_code = @ProductCode AND a.area_code = @AreaCode AND b.ProcessGroupId = @ProcessGroupId";

            return Db.SqlQueryable<wo_mfg>(sql).AddParameters(new { ProductCode = productCode, AreaCode = areaCode, ProcessGroupId = processgroupid }).ToList();
        }

        /// <summary>
        /// All three quantities are written together, so the model must hold the current value of
        /// any quantity that should not change. Returns true when a row matched.
        /// </summary>
        public bool UpdateWorkOrder(UpdateWorkOrderModel model)
        {
            var sql = "UPDATE mes_main.dbo.wo_mfg SET plan_qty = @PlanQty, target_qty = @TargetQty, warnning_qty = @WarningQty WHERE workorder = @WorkOrder";

            return Db.Ado.ExecuteCommand(sql, new { PlanQty = model.PlanQty, TargetQty = model.TargetQty, WarningQty = model.WarningQty, WorkOrder = model.WorkOrder }) > 0;
        }

        /// <summary>
        /// Returns false when no row had that work order number.
        /// </summary>
        public bool DeleteWorkOrder(string workOrder)
        {
            var sql = "DELETE FROM mes_main.dbo.wo_mfg WHERE workorder = @WorkOrder";

            return Db.Ado.ExecuteCommand(sql, new { WorkOrder = workOrder }) > 0;
        }

        /// <summary>
        /// Exact-match lookup; an empty list means the order does not exist.
        /// </summary>
        public List<wo_mfg> GetWoListByWorkOrder(string workOrder)
        {
            return Db.Queryable<wo_mfg>().Where(it => it.workorder == workOrder).ToList();
        }

        /// <summary>
        /// Returns the affected-row count from ExecuteCommand, 1 for a successful single insert.
        /// </summary>
        public int AddWorkOrder(wo_mfg model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        public int AddCtrlPallet(seq_ctrl_container_pallet model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        /// <summary>
        /// Sets the container and counter of the sequence-control row identified by _key. Returns
        /// false when the key matches nothing.
        /// </summary>
        public bool UpdateSeqContainer(string key, string now_container, string nbr)
        {
            var sql = "UPDATE mes_main.dbo.seq_ctrl_container_pallet SET now_container = @NowContainer, nbr = @Nbr WHERE _key = @Key";

            return Db.Ado.ExecuteCommand(sql, new { NowContainer = now_container, Nbr = nbr, Key = key }) > 0;
        }

        /// <summary>
        /// Changes only these three attributes and leaves the rest of the order untouched.
        /// </summary>
        public bool UpdateProperty(WoPropertyModel model)
        {
            var sql = "UPDATE mes_main.dbo.wo_mfg SET mod_color = @ModColor, crys_type = @CryType, cell_qty = @CellQty WHERE workorder = @WorkOrder";

            return Db.Ado.ExecuteCommand(sql, new { ModColor = model.ModColor, CryType = model.CryType, CellQty = model.CellQty, WorkOrder = model.WorkOrder }) > 0;
        }

        /// <summary>
        /// Returns at most the 2000 newest orders, ordered by create_date descending.
        /// </summary>
        public List<wo_mfg> GetWoOption(string areaCode)
        {
            var sql = "SELECT TOP(2000)* FROM mes_main.dbo.wo_mfg WHERE area_code = @AreaCode order by create_date desc";

            // An empty area code switches to the unfiltered query, and the AreaCode parameter is
            // then passed but unused.
            if (areaCode.IsEmpty())
                sql = "SELECT TOP(2000)* FROM mes_main.dbo.wo_mfg order by create_date desc";

            return Db.SqlQueryable<wo_mfg>(sql).AddParameters(new { AreaCode = areaCode }).ToList();
        }

        /// <summary>
        /// Always filters by area code, with no unfiltered fallback.
        /// </summary>
        public List<wo_mfg> GetWoOrderByTime(string areaCode)
        {
            var sql = "SELECT TOP(2000)* FROM mes_main.dbo.wo_mfg WHERE area_code = @AreaCode order by create_date desc";

            return Db.SqlQueryable<wo_mfg>(sql).AddParameters(new { AreaCode = areaCode }).ToList();
        }


        /// <summary>
        /// Returns all of the area's orders except those with status "C", newest first and without
        /// a row cap.
        /// </summary>
        public List<wo_mfg> GetWoOrderForSeparator(string areaCode)
        {
            return Db.Queryable<wo_mfg>().Where(it => it.area_code == areaCode && it.wo_status != "C").OrderBy(it => it.create_date, OrderByType.Desc).ToList();
        }

        /// <summary>
        /// Each WhereIF applies only when GroupName equals its literal, and the literals are
        /// distinct, so at most one filter is used. An unmatched GroupName returns the whole table.
        /// "RS-AL_Thickness" maps to the RS_AL_Thicknes column.
        /// </summary>
        public List<wo_mfg> CheckOption(DeleteSourceModel model)
        {
            return Db.Queryable<wo_mfg>()
                .WhereIF(model.GroupName == "SALE_ORDER", it => it.sale_order == model.SourceValue)
                .WhereIF(model.GroupName == "OEMCustomer", it => it.OEMcustomer == model.SourceValue)
                .WhereIF(model.GroupName == "CustomerCode", it => it.CustomerCode == model.SourceValue)
                .WhereIF(model.GroupName == "MOD_COLOR", it => it.mod_color == model.SourceValue)
                .WhereIF(model.GroupName == "MOD_TYPE", it => it.mod_type == model.SourceValue)
                .WhereIF(model.GroupName == "BUSBAR", it => it.busbar_type == model.SourceValue)
                .WhereIF(model.GroupName == "CELL_TYPE", it => it.cell_type == model.SourceValue)
                .WhereIF(model.GroupName == "CELL_QTY", it => it.cell_qty == model.SourceValue)
                .WhereIF(model.GroupName == "CRYS_TYPE", it => it.crys_type == model.SourceValue)
                .WhereIF(model.GroupName == "JBoxCode", it => it.JBoxCode == model.SourceValue)
                .WhereIF(model.GroupName == "NotacoriaCode", it => it.NotacoriaCode == model.SourceValue)
                .WhereIF(model.GroupName == "Cell_Craft_Code", it => it.Cell_Craft_Code == model.SourceValue)
                .WhereIF(model.GroupName == "RS-AL_Thickness", it => it.RS_AL_Thicknes == model.SourceValue)
                .WhereIF(model.GroupName == "PackboxType", it => it.PackboxType == model.SourceValue)
            .ToList();
        }

        /// <summary>
        /// The left joins keep the order when a lookup is missing, with that description left NULL.
        /// remainning_Qty = plan_qty - sn_qty, for example 300 - 45 = 255. The unqualified tables
        /// resolve against the connection's default database.
        /// </summary>
        public List<object> GetWoInfo(string WorkOrder)
        {
            var sql = "SELECT a.workorder,a.area_code,e.descriptions area_desc,a.product_code,b.workorder_type,\n" +
                    "b.descriptions workorder_type_desc,a.sale_order,a.customer,d.cust_desc,a.wo_status,\n" +
                    "c.descriptions wo_status_desc,a.plan_qty,a.create_date,a.create_user,a.target_qty,a.pack_qty,\n" +
                    "a.warnning_qty,a.sn_qty,a.plan_qty-a.sn_qty remainning_Qty,f.descriptions product_code_desc,\n" +
                    "a.power_grade_group_id,g.descriptions power_rule_desc,a.workorder_ex,a.plan_date   \n" +
                    "FROM wo_mfg a\n" +
                    "left join df_wo_type b\n" +
                     " on a.workorder_type=b.workorder_type\n" +
                      "left join df_wo_status c\n" +
                       "on a.wo_status=c.wo_status\n" +
                      "left join df_areas e\n" +
                       "on a.area_code=e.area_code\n" +
                      "left join mes_level4_iface.dbo.customers d \n" +
                       "on a.customer=d.cust_id\n" +
                      "left join mes_level4_iface.dbo.master_part f\n" +
                       "on a.product_code=f.bom_part_nbr\n" +
                      "left join config_power_group g\n" +
                      "on g.power_grade_group_id=a.power_grade_group_id\n" +
                      "where a.workorder = @WorkOrder";

            return Db.SqlQueryable<object>(sql).AddParameters(new { WorkOrder = WorkOrder }).ToList();
        }

        /// <summary>
        /// Binds Status once and each order as its own numbered parameter; WorkOrderInfo must be
        /// non-null for the foreach.
        /// </summary>
        public bool UpdateWoStatus(DisWoModel model)
        {
            var parameters = new List<SugarParameter> { new SugarParameter("@Status", model.Status) };
            var names = new List<string>();
            foreach (var item in model.WorkOrderInfo)
            {
                // The name comes from the current count, so the first order is @WorkOrder0, and
                // names[names.Count - 1] is the name just added.
                names.Add("@WorkOrder" + names.Count);
                parameters.Add(new SugarParameter(names[names.Count - 1], item));
            }
            // ["A","B"] gives "@WorkOrder0,@WorkOrder1". With no orders, a single literal keeps
            // the IN list valid SQL.
            var value = names.Count > 0 ? string.Join(",", names) : "''";

            var sql = "UPDATE mes_main.dbo.wo_mfg SET wo_status = @Status\n" +
                   "where workorder in (" + value + ")";
            return Db.Ado.ExecuteCommand(sql, parameters) > 0;
        }

        /// <summary>
        /// Counts the orders created at or before the target order within the same Y, M, D or W
        /// period, including the target, so the period's first order gets 1. An unknown type adds
        /// no period filter.
        /// </summary>
        public string GetWorkOrderSeq(string workOrder, string type)
        {
            string where = "";
            switch (type)
            {
                case "Y":
                    where = " and year(a.create_date)=year(@dt_createDate) ";
                    break;
                case "M":
                    where = " and month(a.create_date)=month(@dt_createDate)  and year(a.create_date)=year(@dt_createDate) ";
                    break;
                case "D":
                    where = " and DAY(a.create_date)=DAY(@dt_createDate)  and month(a.create_date)=month(@dt_createDate)  and year(a.create_date)=year(@dt_createDate) ";
                    break;
                // The week case also matches the year, so a week crossing a year end falls into
                // two periods.
                case "W":
                    where = " and datepart(wk,a.create_date)=datepart(wk,@dt_createDate)  and year(a.create_date)=year(@dt_createDate) ";
                    break;
                default:
                    break;
            }

            // @dt_createDate holds the target order's create_date. SET DATEFIRST 1 starts weeks on
            // Monday for datepart(wk). A missing order leaves the variable NULL, so the count is
            // 0.
            var sql = "DECLARE @dt_createDate datetime;\n\n" +
                        "                        SET DATEFIRST 1\n\n" +
                        "                        SELECT @dt_createDate=a.create_date\n" +
                        "                          FROM [mes_main].[dbo].[wo_mfg] a\n" +
                        "                          where a.workorder = @WorkOrder;\n\n" +
                        "                        select count(a.workorder) as workorder from mes_main.dbo.wo_mfg a\n" +
                        "                          where a.create_date<=@dt_createDate " + where;

            // The count is read back as a string from the single result row.
            return Db.Ado.SqlQuery<string>(sql, new { WorkOrder = workOrder }).FirstOrDefault();
        }

        public string GetMaxWaterCode(int prefixLength, int waterCodeLength, string palletNbr, Dictionary<int, int> subDic)
        {
            string sql = string.Empty;
            // SUBSTRING is 1-based, so prefixLength 3 and waterCodeLength 6 read characters 4 to
            // 9. MAX compares strings, which orders sequences numerically only at equal width.
            // Only serials whose order has a rule band row are considered.
            sql = string.Format(@"SELECT max(SUBSTRING(a.serial_nbr,{0}, {1})) as serial_nbr
                    FROM mes_main.dbo.assembly_status A
                    LEFT JOIN mes_main.DBO.wo_mfg B
                    ON A.workorder = B.workorder
                    LEFT JOIN mes_main.DBO.rule_WoRuleBand C
                    ON A.workorder = C.workorder
                    LEFT JOIN mes_main.DBO.rule_CodeSectionConfig D
                    ON C.CodingRule_SM = D.CodingRule_Code 
                    WHERE C.workorder IS NOT NULL ", prefixLength + 1, waterCodeLength);

            // Each pair pins a segment (Key is the 1-based start, Value the length) to the same
            // segment of @PalletNbr. For example, {2: 3} adds SUBSTRING(a.serial_nbr,2,3)=
            // SUBSTRING(@PalletNbr,2,3).
            if (subDic.Count > 0)
            {
                foreach (var item in subDic)
                {
                    sql += string.Format(" and SUBSTRING(a.serial_nbr,{0},{1})= SUBSTRING(@PalletNbr,{2}, {3})", item.Key, item.Value, item.Key, item.Value);
                }
            }

            // With no matching serial, MAX yields NULL as the single result.
            return Db.Ado.SqlQuery<string>(sql, new { PalletNbr = palletNbr }).FirstOrDefault();
        }

        public string GetMaxWaterCodeForPallet(int prefixLength, int waterCodeLength, string palletNbr, Dictionary<int, int> subDic)
        {
            string sql = string.Empty;
            // For each pallet, pp is its sequence segment if numeric (otherwise empty) and qq is
            // the same segment of @PalletNbr. For example, prefixLength 5 and waterCodeLength 4
            // read characters 6 to 9. ROW_NUMBER per pallet_nbr numbers the duplicate rows the
            // joins can create.
            sql = string.Format(@"
select max(kk.pp) as pallet_nbr from(
SELECT A.pallet_nbr,
       case when ISNUMERIC(SUBSTRING(A.pallet_nbr,{0}, {1}))=1 then SUBSTRING(A.pallet_nbr,{2}, {3})else ''end as pp,
 SUBSTRING(@PalletNbr,{4}, {5}) qq,
	   ROW_NUMBER() over (partition by A.pallet_nbr order by A.pallet_nbr) as rows
FROM mes_main.dbo.pack_pallets A
                    LEFT JOIN mes_main.DBO.wo_mfg B
                    ON A.workorder = B.workorder
                    LEFT JOIN mes_main.DBO.rule_WoRuleBand C
                    ON A.workorder = C.workorder
                    LEFT JOIN mes_main.DBO.rule_CodeSectionConfig D
                    ON C.CodingRule_Pack = D.CodingRule_Code 
                    WHERE 1=1 ", prefixLength + 1, waterCodeLength, prefixLength + 1, waterCodeLength, prefixLength + 1, waterCodeLength);
            if (subDic.Count > 0)
            {
                foreach (var item in subDic)
                {
                    // Keys here count from 0 and are shifted by one, so {0: 2} compares characters
                    // 1 to 2.
                    sql += string.Format(" and SUBSTRING(a.pallet_nbr,{0},{1})= SUBSTRING(@PalletNbr,{2}, {3})", item.Key + 1, item.Value, item.Key + 1, item.Value);
                }
            }
            // Keeps one row per pallet, drops non-numeric segments, and requires pp to be as long
            // as qq so truncated pallet numbers cannot win the MAX.
            sql += $" \r\n) kk\r\nwhere kk.rows = 1 and LEN(kk.qq) =LEN(kk.pp) and kk.pp !=''";

            return Db.Ado.SqlQuery<string>(sql, new { PalletNbr = palletNbr }).FirstOrDefault();
        }

        /// <summary>
        /// A serial matches when its length is prefix + sequence + suffix, its ends equal prefix
        /// and suffix, and its sequence lies within the inclusive bounds. For example, prefix "K7"
        /// with suffix "ZZ" and waterCode 4 needs length 8 and checks characters 3 to 6.
        /// </summary>
        public List<object> CheckDuplicate(string prefix, string suffix, int waterCode, string beginSeries, string endSeries)
        {
            int prefixLen = prefix.Length;
            int sufLen = suffix.Length;
            // Lengths are interpolated into the text while values stay parameters. The bounds
            // compare as strings, so they need the sequence's width, such as "0001" to "0500".
            string sql = $@"
                    SELECT [serial_nbr],create_date
                    FROM [mes_main].[dbo].[assembly_status]
                    where len(serial_nbr) = {prefixLen}+{sufLen}+{waterCode}
                    and left(serial_nbr,{prefixLen})=@Prefix 
                    AND RIGHT(serial_nbr, {sufLen})=@Suffix
                    AND substring([serial_nbr], {prefixLen}+1,{waterCode})>=@BeginSeries 
                    AND substring([serial_nbr], {prefixLen}+1,{waterCode})<=@EndSeries
                ";

            return Db.Ado.SqlQuery<object>(sql, new { Prefix = prefix, Suffix = suffix, BeginSeries = beginSeries, EndSeries = endSeries }).ToList();
        }

        /// <summary>
        /// Pages through an area's open orders, using ISNULL to give empty text, or '0' for
        /// Lot_Places, instead of NULL.
        /// </summary>
        public List<object> GetWoForBarCodePage(SearchWoForBarCodeModel model, ref int total)
        {
            var sql = @"
SELECT a.workorder,
       a.area_code,
       e.descriptions area_desc,
       a.product_code,
       b.workorder_type,
       b.descriptions workorder_type_desc,
       a.sale_order,
       a.customer,
       d.cust_desc,
       a.wo_status,
       c.descriptions wo_status_desc,
       a.plan_qty,
       a.create_date,
       a.create_user,
       a.target_qty,
       a.pack_qty,
       a.warnning_qty,
       a.sn_qty,
       a.plan_qty - a.sn_qty remainning_Qty,
       f.descriptions product_code_desc,
       a.power_grade_group_id,
       ISNULL(g.descriptions, '') power_rule_desc,
       a.workorder_ex,
       a.plan_date,
       a.cell_supplier_code,
       a.cell_supplier_desc,
       a.container_threshold,
       a.mod_color,
       a.mod_type,
       a.busbar_type,
       a.cell_type,
       a.cell_qty,
       a.crys_type,
       a.OEMcustomer,
       a.finish_time,
       a.Order_Type,
       ISNULL(a.Lot_Places, '0') AS Lot_Places,
       ISNULL(a.Nameplate_Code, '') AS Nameplate_Code,
       ISNULL(JBoxCode, '') JBoxCode,
       ISNULL(NotacoriaCode, '') NotacoriaCode,
       ISNULL(Cell_Craft_Code, '') Cell_Craft_Code,
       ISNULL(RS_AL_Thicknes, '') RS_AL_Thicknes,
       ISNULL(PackboxType, '') PackboxType,
       ISNULL(CustomerCode, '') CustomerCode,
       ISNULL(worksheet, '') worksheet,
       ISNULL(JKWorkorder, '') JKWorkorder
FROM mes_main.dbo.wo_mfg a
    LEFT JOIN mes_main.dbo.df_wo_type b
        ON a.workorder_type = b.workorder_type
    LEFT JOIN mes_main.dbo.df_wo_status c
        ON a.wo_status = c.wo_status
    LEFT JOIN mes_main.dbo.df_areas e
        ON a.area_code = e.area_code
    LEFT JOIN mes_level4_iface.dbo.customers d
        ON a.customer = d.cust_id
    LEFT JOIN mes_level4_iface.dbo.master_part f
        ON a.product_code = f.bom_part_nbr
    LEFT JOIN mes_main.dbo.config_power_group g
        ON g.power_grade_group_id = a.power_grade_group_id
WHERE a.area_code = @AreaCode
      AND a.wo_status = 'O'";

            // The substring filter is added only for a non-empty search term.
            if (!string.IsNullOrEmpty(model.WorkOrder))
            {
                sql += " AND a.workorder LIKE @WorkOrder";
            }

            // The %term% parameter is always bound and goes unused without the filter. SqlSugar
            // adds the ordering and paging, and writes the full match count to total.
            return Db.SqlQueryable<object>(sql)
                .AddParameters(new { AreaCode = model.AreaCode, WorkOrder = ('%' + model.WorkOrder + '%') })
                .OrderBy(" create_date desc")
                .ToPageList(model.Page, model.PageSize, ref total);
        }

        /// <summary>
        /// Returns up to 1000 newest open orders of an area. An order repeats once per band row
        /// with a non-empty SM rule. serialcount comes from a per-order count of
        /// serial_Distribute_log rows and is 0 when the order has no log rows.
        /// </summary>
        public List<object> GetWoForBarCode(string areaCode)
        {
            var sql = @"
SELECT TOP(1000)a.workorder,
       a.area_code,
       e.descriptions area_desc,
       a.product_code,
       b.workorder_type,
       b.descriptions workorder_type_desc,
       a.sale_order,
       a.customer,
       d.cust_desc,
       a.wo_status,
       c.descriptions wo_status_desc,
       a.plan_qty,
       a.create_date,
       a.create_user,
       a.target_qty,
       a.pack_qty,
       a.warnning_qty,
       a.sn_qty,
       a.plan_qty - a.sn_qty remainning_Qty,
       --f.descriptions product_code_desc,
       a.power_grade_group_id,
       ISNULL(g.descriptions, '') power_rule_desc,
       a.workorder_ex,
       a.plan_date,
       a.cell_supplier_code,
       a.cell_supplier_desc,
       a.container_threshold,
       a.mod_color,
       a.mod_type,
       a.busbar_type,
       a.cell_type,
       a.cell_qty,
       a.crys_type,
       a.OEMcustomer,
       a.finish_time,
       a.Order_Type,
       h.CodingRule_SM,
       ISNULL(a.Lot_Places, '0') AS Lot_Places,
       ISNULL(a.Nameplate_Code, '') AS Nameplate_Code,
       ISNULL(JBoxCode, '') JBoxCode,
       ISNULL(NotacoriaCode, '') NotacoriaCode,
       ISNULL(Cell_Craft_Code, '') Cell_Craft_Code,
       ISNULL(RS_AL_Thicknes, '') RS_AL_Thicknes,
       ISNULL(PackboxType, '') PackboxType,
       ISNULL(CustomerCode, '') CustomerCode,
       ISNULL(worksheet, '') worksheet,
       ISNULL(JKWorkorder, '') JKWorkorder,ISNULL(Remark, '') Remark,ISNULL(seriallength, 0) seriallength, sdl.serialcount
FROM mes_main.dbo.wo_mfg a
    LEFT JOIN mes_main.dbo.df_wo_type b
        ON a.workorder_type = b.workorder_type
    LEFT JOIN mes_main.dbo.df_wo_status c
        ON a.wo_status = c.wo_status
    LEFT JOIN mes_main.dbo.df_areas e
        ON a.area_code = e.area_code
    LEFT JOIN mes_level4_iface.dbo.customers d
        ON a.customer = d.cust_id
    --LEFT JOIN mes_level4_iface.dbo.master_part f
        --ON a.product_code = f.bom_part_nbr
    LEFT JOIN mes_main.dbo.config_power_group g
        ON g.power_grade_group_id = a.power_grade_group_id
    LEFT JOIN mes_main.dbo.rule_WoRuleBand h
        ON h.workorder = a.workorder and  h.CodingRule_SM !=''
    LEFT JOIN (SELECT a.workorder,COUNT(b.serial_nbr) AS serialcount FROM wo_mfg a 
                LEFT JOIN mes_main.dbo.serial_Distribute_log b ON a.workorder = b.workorder
                GROUP BY a.workorder) sdl ON sdl.workorder = a.workorder
WHERE a.area_code = @AreaCode
      AND a.wo_status = 'O'
ORDER BY a.create_date desc";
            return Db.SqlQueryable<object>(sql).AddParameters(new { AreaCode = areaCode }).ToList();
        }

        /// <summary>
        /// The left join returns one row with NULL grades when the customer is missing, and no row
        /// for an unknown order.
        /// </summary>
        public List<customers> GetExGrade(string workOrder)
        {
            var sql = @"
SELECT b.ex_grade_id,
       b.ex_grade_value
FROM mes_main.dbo.wo_mfg a
    LEFT JOIN mes_level4_iface.dbo.customers b
        ON a.customer = b.cust_id
WHERE a.workorder = @WorkOrder";
            return Db.SqlQueryable<customers>(sql).AddParameters(new { WorkOrder = workOrder }).ToList();
        }

        /// <summary>
        /// Recomputes sn_qty by counting the order's recorded rows, so repeated calls converge on
        /// the same value. Returns false for an unknown order.
        /// </summary>
        public bool UpdateSn(string workOrder)
        {
            var sql = @"
UPDATE mes_main.dbo.wo_mfg
SET sn_qty =
    (
        SELECT COUNT(1) FROM mes_main.dbo.assembly_status WHERE workorder = @WorkOrder
    )
WHERE workorder = @WorkOrder";

            // The "telvofen" profile counts assembly_basis rows instead of assembly_status.
            if (Config.Profile == "telvofen")
            {
                sql = @"UPDATE mes_main.dbo.wo_mfg
                SET sn_qty =
                    (
		                SELECT COUNT(1) FROM mes_main.dbo.assembly_basis WHERE workorder = @WorkOrder 
                    )
                WHERE workorder = @WorkOrder";
            }

            return Db.Ado.ExecuteCommand(sql, new { WorkOrder = workOrder }) > 0;
        }

        public List<object> GetWorkOrderSmRuleCode(string workOrder)
        {
            string sql = string.Empty;
            // Takes one band row of the order and joins its rule header of the matching type, all
            // sections, and the per-order 'SN' source values, ordered by CodeSection_Seq.
            sql = @"
                SELECT  a.workorder,a.CodingRule_SM,b.CodingRule_Length,c.CodeSection_Code,c.CodeSection_Decs, c.remark,c.CodeSection_Lenght,c.CodeSection_Change,c.CodeSection_Seq,d.Source_Code,d.Source_Desc,c.sqlstring,c.startfrom, d.Message
                FROM mes_main.dbo.rule_WoRuleBand a
                left join mes_main.dbo.wo_mfg wo
                on wo.workorder = a.workorder
                left join mes_main.dbo.rule_CodeRuleConfig b on a.CodingRule_SM = b.CodingRule_Code  and b.CodingRule_Type = '生码'
                left join mes_main.dbo.rule_CodeSectionConfig c on a.CodingRule_SM = c.CodingRule_Code
                left join mes_main.dbo.rule_Create_NewWorkorder d on a.workorder = d.workorder and d.SourceGroup_Code=c.CodeSection_Code and d.Attribute = 'SN' --and d.setkey = c.id
                where a.id in (select top 1 id  from 	  mes_main.dbo.rule_WoRuleBand where 	workorder = @WorkOrder and  a.CodingRule_SM !='' and a.CodingRule_SM is not null) ORDER BY c.CodeSection_Seq";

            var list = Db.Ado.SqlQuery<object>(sql, new { WorkOrder = workOrder }).ToList();
            if (list.Count > 0)
            {
                return list;
            }
            // When the band gives nothing, the product's SerialCodeRule supplies the sections.
            // Rows without a section code are dropped, and the result may be empty.
            sql = @"	select b.CodingRule_Length, c.* from config_products a
                  LEFT JOIN mes_main.dbo.rule_CodeRuleConfig b ON a.SerialCodeRule = b.CodingRule_Code  AND b.CodingRule_Type = '生码'
                 LEFT JOIN mes_main.dbo.rule_CodeSectionConfig c  ON a.SerialCodeRule = c.CodingRule_Code
                  left join wo_mfg d on a.product_code = d.product_code
                   where d.workorder = @WorkOrder  and c.CodeSection_Code is not null";
            list = Db.Ado.SqlQuery<object>(sql, new { WorkOrder = workOrder }).ToList();
            return list;
        }

        public List<object> GetWorkOrderPackRuleCode(string workOrder)
        {
            string sql = string.Empty;
            // Uses band rows with a non-empty packing rule, joined to the packing-type header,
            // that rule's sections, and the 'BZ' source values with container_complete.
            sql = @"
                SELECT a.workorder,
       a.CodingRule_SM,
       a.CodingRule_Pack,
       b.CodingRule_Length,
       c.CodeSection_Code,
       c.CodeSection_Decs,
       c.remark,
       c.CodeSection_Lenght,
       c.CodeSection_Change,
       c.CodeSection_Seq,
       d.Source_Code,
       d.Source_Desc,
		c.sqlstring,c.startfrom,d.container_complete
FROM mes_main.dbo.rule_WoRuleBand a
    LEFT JOIN mes_main.dbo.rule_CodeRuleConfig b
        ON a.CodingRule_Pack = b.CodingRule_Code
           AND b.CodingRule_Type = '包装'
    LEFT JOIN mes_main.dbo.rule_CodeSectionConfig c
        ON a.CodingRule_Pack = c.CodingRule_Code
    LEFT JOIN mes_main.dbo.rule_Create_NewWorkorder d
        ON a.workorder = d.workorder
           AND d.SourceGroup_Code = c.CodeSection_Code and d.Attribute = 'BZ'
WHERE a.workorder = @WorkOrder AND A.CodingRule_Pack IS NOT NULL AND A.CodingRule_Pack !=''";
            var list = Db.Ado.SqlQuery<object>(sql, new { WorkOrder = workOrder }).ToList();
            if (list.Count > 0)
            {
                return list;
            }
            // The fallback goes through the product's PalletCodeRule and exposes c.remark under
            // the Source_Code column, so consumers find that field in both shapes.
            sql = @"select   b.CodingRule_Length,c.*, c.remark Source_Code from   mes_main.dbo.rule_CodeRuleConfig b  
								left join config_products a ON a.PalletCodeRule = b.CodingRule_Code 
                 LEFT JOIN mes_main.dbo.rule_CodeSectionConfig c  ON a.PalletCodeRule = c.CodingRule_Code
                  left join wo_mfg d on a.product_code = d.product_code
                   where d.workorder =  @WorkOrder and b.CodingRule_Type = '包装'";
            var list2 = Db.Ado.SqlQuery<object>(sql, new { WorkOrder = workOrder }).ToList();
            if (list2.Count > 0)
            {
                return list2;
            }
            // Returns null, not an empty list, when neither source has rows; callers must check
            // for null.
            return null;
        }

        /// <summary>
        /// Returns the header rows of the order's packing rule. A band code without a header still
        /// gives one row with NULL values, and the result is null when the order has no packing
        /// band.
        /// </summary>
        public List<rule_CodeRuleConfig> GetWorkOrderRule(string workOrder)
        {
            string sql = string.Empty;
            sql = @"
                SELECT b.*
FROM mes_main.dbo.rule_WoRuleBand a
    LEFT JOIN mes_main.dbo.rule_CodeRuleConfig b
        ON a.CodingRule_Pack = b.CodingRule_Code
WHERE a.workorder = @WorkOrder AND A.CodingRule_Pack IS NOT NULL AND A.CodingRule_Pack !=''";
            var list = Db.Ado.SqlQuery<rule_CodeRuleConfig>(sql, new { WorkOrder = workOrder }).ToList();
            if (list.Count > 0)
            {
                return list;
            }
            return null;
        }

        /// <summary>
        /// Only orders whose wo_mfg row is open survive the b.wo_status filter. create_date is
        /// formatted with style 120, and each band row of an order adds a row.
        /// </summary>
        public List<object> GetWoForIssue(GetWoForIssueModel model, ref int total)
        {
            var sql = @"
SELECT a.[workorder],
       a.[area_code],
       d.descriptions AS area_code_desc,
       a.[product_code],
       a.[workorder_type],
       ISNULL(e.descriptions, '') AS workorder_type_desc,
       a.[sale_order],
       ISNULL(b.customer, '') customer,
       a.[OEMcustomer],
       a.[plan_qty],
       a.[target_qty],
       a.[warnning_qty],
       CONVERT(NVARCHAR(30), CONVERT(DATETIME, a.[create_date]), 120) AS create_date,
       a.[create_user],
       a.[FinalOperatingTime],
       a.[Authorized_state],
       ISNULL(b.sn_qty, 0) sn_qty,
       ISNULL(b.wo_status, '未签核') wo_status,
       ISNULL(c.descriptions, '未签核') wo_status_desc,
       ISNULL(a.finish_time, '') finish_time,
       ISNULL(a.Order_Type, '') Order_Type,
       ISNULL(a.plan_date, '') plan_date,
       ISNULL(b.power_grade_group_id, '0') power_rule_id,
       ISNULL(f.descriptions, '') power_rule_desc,
       ISNULL(g.CodingRule_SM, '') CodingRule_SM,
       ISNULL(g.CodingRule_Pack, '') CodingRule_Pack
FROM mes_main.dbo.New_WorkOrder_info a
    LEFT JOIN mes_main.dbo.wo_mfg b
        ON a.workorder = b.workorder
    LEFT JOIN mes_main.dbo.df_wo_status c
        ON b.wo_status = c.wo_status
    LEFT JOIN mes_main.dbo.df_areas d
        ON a.area_code = d.area_code
    LEFT JOIN mes_main.dbo.df_wo_type e
        ON a.workorder_type = e.workorder_type
    LEFT JOIN mes_main.dbo.config_power_group f
        ON b.power_grade_group_id = f.power_grade_group_id
    LEFT JOIN mes_main.dbo.rule_WoRuleBand g
        ON g.workorder = b.workorder
WHERE b.wo_status = 'O'";

            if (!string.IsNullOrEmpty(model.WorkOrder))
            {
                sql += " AND a.workorder LIKE @WorkOrder";
            }

            // No ordering is supplied, so page order is whatever SqlSugar and the database
            // produce; total receives the full match count.
            return Db.SqlQueryable<object>(sql)
                .AddParameters(new { WorkOrder = "%" + model.WorkOrder + "%" })
                .ToPageList(model.Page, model.PageSize, ref total);
        }

        /// <summary>
        /// Returns one row per BOM part present in both config_bom_mfg and master_part, with lot
        /// quantities summed. For example, real_nbr 60 with lots 25 and 25 gives lot_qty 50 and
        /// balance 10.
        /// </summary>
        public List<object> GetUsingMaterial(string workOrder)
        {
            var sql = @"
SELECT TOP(1000)a.workorder,
       c.bom_part_nbr,
       d.descriptions part_desc,
       c.is_primary,
       c.primary_part,
       c.serial_requirement,
       c.uom,
       c.process_code,
       d.part_type,
       c.part_type_desc,
       ISNULL(c.real_nbr, 0) real_nbr,
       ISNULL(c.orig_batch_nbr, '') orig_batch_nbr,
       SUM(ISNULL(e.lot_qty_remaining, 0)) AS PartialVolume,
       ISNULL(c.real_nbr, 0) - SUM(ISNULL(e.lot_qty, 0)) AS balance,
       SUM(ISNULL(e.lot_qty, 0)) AS lot_qty
FROM mes_main.dbo.wo_mfg a
INNER JOIN mes_main.dbo.config_bom_mfg c ON c.workorder = a.workorder  AND c.product_code = a.product_code
INNER JOIN mes_level4_iface.dbo.master_part d ON d.bom_part_nbr = c.bom_part_nbr
LEFT JOIN mes_main.dbo.pack_material_lot e ON e.workorder = a.workorder  AND e.part_nbr = c.bom_part_nbr
WHERE a.workorder = @workorder
GROUP BY a.workorder, c.bom_part_nbr, d.descriptions, c.is_primary, c.primary_part, c.serial_requirement,  c.uom, c.process_code, d.part_type, c.part_type_desc,  c.real_nbr,  c.orig_batch_nbr";

            return Db.SqlQueryable<object>(sql).AddParameters(new { workorder = workOrder }).ToList();
        }

        public List<object> GetUsingMaterialLot(string workOrder)
        {
            // The inner query is correlated with td, so each part lists its own ten newest lots
            // where lot_qty_remaining >= serial_requirement. STUFF strips the leading comma from
            // ",L1,L2", and GROUP BY leaves one row per part.
            var sql = @"
select  td.workorder,td.part_nbr, 
                             			LH = 
                            			stuff((select ',' + t.lot_nbr
                              			from (
                              				SELECT top 10 b.lot_nbr
                              				from  mes_main.dbo.pack_material_lot b
                                     where b.lot_qty_remaining>=b.serial_requirement and b.workorder = td.workorder and b.part_nbr = td.part_nbr
                                      ORDER BY b.create_date DESC) t 
for xml path('')) , 1 , 1 , '') 
                              			FROM  (
                            				SELECT  b.workorder,b.part_nbr,b.lot_nbr
                             				from  mes_main.dbo.pack_material_lot b
                                              where b.lot_qty_remaining >= b.serial_requirement and b.workorder = @workorder ) td
                                        where td.workorder = @workorder
                              			group by td.workorder,td.part_nbr";
            return Db.SqlQueryable<object>(sql).AddParameters(new { workorder = workOrder }).ToList();

        }

        public List<object> GetDataBysql(string sql)
        {
            return Db.SqlQueryable<object>(sql).ToList(); 
        }
    }
}
