/*
 * Reads and changes module records in assembly_status, joining trace, IV, work-order and
 * configuration tables, through the SqlSugar client Db supplied by the base repository. Lookups go
 * by work order, serial, pallet or serial range; pallet methods aggregate power and call label
 * stored procedures; update methods move modules between process steps, statuses, grades, pallets
 * and work orders. Each range method turns the first and last serial into waterCode bounds with
 * two subqueries and limits the result to the end serial's prefix+suffix series, so both serials
 * must exist for any row to match. Most scalar inputs are bound as parameters; list inputs and the
 * two work-order transfer methods place values into the SQL text after EscapeSql, and several
 * methods run caller-supplied SQL as given. Most bool update methods return true when at least one
 * row changed, while the work-order transfer methods throw instead of returning false.
 */
namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Apewer;
    using Apewer.Source;
    using Entity.L8;
    using Interfaces.IWorkOrder;
    using Domain;
    using Domain.ViewModel;
    using SqlSugar;
    using unitOfWork;

    /// <summary>
    /// Every query runs on the inherited Db client, except UpdateExWorkOrder and UpdateWorkOrder,
    /// which open their own client with NewSource.
    /// </summary>
    public class AssemblyStatusRepository : Repository<assembly_status>, IAssemblyStatusRepository
    {
        public AssemblyStatusRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal: a'b becomes
        /// a''b. Null is returned as null, which string.Join and string interpolation then render
        /// as an empty string, giving ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public List<assembly_status> GetAssemblyStatusByWorkOrder(string workOrder)
        {
            return Db.Queryable<assembly_status>()
                .Where(it => it.workorder == workOrder)
                .ToList();
        }

        public List<assembly_status> GetAssemblyStatusBySerialNal(string serialNal)
        {
            return Db.Queryable<assembly_status>()
                .Where(it => it.serial_nbr == serialNal)
                .ToList();
        }

        public List<object> GetAssemblyStatusByPalletNbr(string PalletNbr)
        {
            // The derived table tr finds, per serial, the CELL trace row with the largest aiid,
            // joins back on that aiid to read its lot_nbr and keeps only serials on the same
            // pallet; the outer query then looks up that lot's cell_color attribute. Modules with
            // no CELL trace still appear, with attr_value null.
            var sql = @"SELECT  a.*,attr.attr_value
FROM mes_main.dbo.assembly_status  a
left join (select b.serial_nbr,b.lot_nbr from(select serial_nbr,max(aiid) as id from mes_main.dbo.trace_componnet_lot where part_type='CELL' group by serial_nbr)a
left join mes_main.dbo.trace_componnet_lot b on b.aiid = a.id
left join mes_main.dbo.assembly_status c on c.serial_nbr = a.serial_nbr
where c.pallet_nbr = @pallet_nbr) tr on tr.serial_nbr=a.serial_nbr
left join mes_main.dbo.config_mat_cell_attr attr on tr.lot_nbr = attr.lot_nbr and attr_code = 'cell_color'
where a.pallet_nbr=@pallet_nbr";
            // A null pallet number is sent as an empty string, which matches only modules whose
            // pallet_nbr is ''.
            return Db.SqlQueryable<object>(sql).AddParameters(new { pallet_nbr = PalletNbr ?? string.Empty }).ToList();
        }

        public List<assembly_status> GetStatusForSeparator()
        {
            // GROUP BY yields each status code once and UNION ALL appends one fixed literal row;
            // mapped into assembly_status, only serial_status carries data.
            var sql = @"select serial_status from mes_main.dbo.df_serial_status 
                            group by serial_status
                            union all 
                            select '其它'";
            return Db.SqlQueryable<assembly_status>(sql).ToList();
        }

        public List<assembly_status> CheckOption(DeleteSourceModel model)
        {
            // WhereIF adds its filter only when the condition holds, so EX_GRADE compares
            // exterior_grade, EL_GRADE compares el_grade, and any other GroupName applies no
            // filter and returns every row in the table.
            return Db.Queryable<assembly_status>().WhereIF(model.GroupName=="EX_GRADE", it=>it.exterior_grade == model.SourceValue)
                .WhereIF(model.GroupName=="EL_GRADE", it=>it.el_grade == model.SourceValue).ToList();
        }

        public List<assembly_status> GetLastBarCode(string workOrder)
        {
            // TOP 1 on the newest create_date, with serial_nbr descending to break ties between
            // serials created at the same moment; the list holds zero or one row with only
            // serial_nbr filled.
            var sql = @"
SELECT top 1 serial_nbr FROM mes_main.dbo.assembly_status
where workorder= @WorkOrder
order by create_date desc,serial_nbr desc";
            return Db.SqlQueryable<assembly_status>(sql).AddParameters(new {WorkOrder = workOrder}).ToList();
        }

        public List<assembly_status> GetFirstBarCode(string workOrder)
        {
            // Mirror of GetLastBarCode: oldest create_date first, lowest serial_nbr on ties.
            var sql = @"
SELECT top 1 serial_nbr FROM mes_main.dbo.assembly_status
where workorder= @WorkOrder
order by create_date,serial_nbr";
            return Db.SqlQueryable<assembly_status>(sql).AddParameters(new { WorkOrder = workOrder }).ToList();
        }

        public bool Insert(assembly_status data)
        {
            // True when the insert reports at least one affected row.
            return Db.Insertable<assembly_status>(data).ExecuteCommand() > 0;
        }

        public int ExecuteSql(string sql)
        {
            // Runs the caller's statement unchanged and returns the affected-row count.
            return Db.Ado.ExecuteCommand(sql);
        }

        public List<object> getqrCode(qrDataList[] model)
        {
            // For codes A and B this join yields A' or qrCode ='B, which the next line wraps into
            // (qrCode ='A' or qrCode ='B'); each code has its quotes doubled first, and an empty
            // array gives (qrCode ='').
            string strs = string.Join("' or qrCode ='", model.List().Select(s => EscapeSql(s.qrCode)));
            var sql = "SELECT * FROM [mes_main].[dbo].[QrCodeInsert] WHERE 1=1 and (qrCode ='" + strs + "')";
            return Db.SqlQueryable<object>(sql).ToList();
        }

        public List<object> getqrCodeList()
        {
            // All QR records newest first, bounded by the TOP count.
            var sql = "SELECT top 10000000 * FROM [mes_main].[dbo].[QrCodeInsert] Order by createDate desc";
            return Db.SqlQueryable<object>(sql).ToList();
        }

        public List<BarCodeInfo> ExecuteSqlGetData(string sql)
        {
            // The ordering is applied on top of the caller's SQL, so the mapped rows come back
            // sorted by serial_nbr ascending.
            return Db.SqlQueryable<BarCodeInfo>(sql).OrderBy(s => s.serial_nbr, OrderByType.Asc).ToList();
        }

        public List<assembly_status> Reprint(string firstBarCode, string lastBarCode, string suffix)
        {
            var sql = "";
            // Without a suffix the range is a plain string BETWEEN on serial_nbr. With one, only
            // its length is used: suffix "AB" gives RIGHT(serial_nbr, 2) = RIGHT(@First, 2),
            // keeping range members whose last two characters equal those of the first barcode.
            if (string.IsNullOrEmpty(suffix))
            {
                sql = @"
SELECT serial_nbr,create_date FROM assembly_status
where -- workorder=( select workorder from assembly_status where serial_nbr= @First ) and
serial_nbr between @First and @Last";
            }
            else
            {
               // The length is an int formatted into the text; both barcodes stay parameters.
               sql = string.Format(@"
SELECT serial_nbr,create_date FROM assembly_status
where serial_nbr between @First and @Last and RIGHT(serial_nbr, {0}) = RIGHT(@First, {1})", suffix.Length, suffix.Length);
            }

            return Db.SqlQueryable<assembly_status>(sql).AddParameters(new { First = firstBarCode, Last = lastBarCode }).ToList();
        }

        public assembly_status GetMaxProcessIdx(string firstSerial, string lastSerial, string workOrder)
        {
            // waterCode must fall between the waterCodes of the begin and end serials and
            // prefix+suffix must equal the end serial's, which keeps the range inside one
            // numbering series; status 'S' rows are skipped and process_idx descending makes TOP 1
            // the module with the highest step. If either serial is not found its subquery yields
            // NULL, BETWEEN is never true and no row is returned.
            var sql = @"SELECT top 1 *
            FROM mes_main.dbo.assembly_status
            WHERE workorder = @workorder
                  AND waterCode
                  BETWEEN (select top 1 waterCode from mes_main.dbo.assembly_status where serial_nbr =@v_serial_begin
) AND (select top 1 waterCode from mes_main.dbo.assembly_status where serial_nbr =@v_serial_end)
and prefix+suffix = (select top 1 prefix+suffix from mes_main.dbo.assembly_status where serial_nbr =@v_serial_end)
                  AND serial_status <> 'S' order by process_idx desc";

            return Db.SqlQueryable<assembly_status>(sql).AddParameters(new { workorder = workOrder, v_serial_begin = firstSerial, v_serial_end = lastSerial }).First();
        }

        public assembly_status GetNextSerialNbrByWaterCode(string currentWaterCode, string workOrder)
        {
            // Takes the smallest waterCode strictly above the current one within the work order,
            // so the next module in the column's own ordering.
            var sql = @"SELECT top 1 * FROM mes_main.dbo.assembly_status
            WHERE workorder = @workorder and waterCode > @waterCode order by waterCode asc";

            return Db.SqlQueryable<assembly_status>(sql).AddParameters(new { workorder = workOrder, waterCode = currentWaterCode }).First();
        }

        public List<assembly_status> GetWeldNum(string firstSerial, string lastSerial, string workOrder)
        {
            // Same range and status filter as GetMaxProcessIdx, but returns every module in it
            // that is still at process_idx 1.
            var sql = @"
            SELECT *
            FROM mes_main.dbo.assembly_status
            WHERE workorder = @workorder
                  AND waterCode
                  BETWEEN (select top 1 waterCode from mes_main.dbo.assembly_status where serial_nbr =@v_serial_begin
) AND (select top 1 waterCode from mes_main.dbo.assembly_status where serial_nbr =@v_serial_end)
and prefix+suffix = (select top 1 prefix+suffix from mes_main.dbo.assembly_status where serial_nbr =@v_serial_end)
                  AND process_idx = 1
                  AND serial_status <> 'S'";
            return Db.SqlQueryable<assembly_status>(sql).AddParameters(new {workorder = workOrder, v_serial_begin = firstSerial, v_serial_end = lastSerial}).ToList();
        }

        public List<assembly_status> GetBatchSerial(string firstSerial, string lastSerial, string workOrder,
            string processIdx)
        {
            // Like GetWeldNum with the process step supplied by the caller as a string.
            var sql = @"
            SELECT *
            FROM mes_main.dbo.assembly_status
            WHERE workorder = @workorder
                  AND waterCode
                  BETWEEN (select top 1 waterCode from mes_main.dbo.assembly_status where serial_nbr =@v_serial_begin
) AND (select top 1 waterCode from mes_main.dbo.assembly_status where serial_nbr =@v_serial_end)
and prefix+suffix = (select top 1 prefix+suffix from mes_main.dbo.assembly_status where serial_nbr =@v_serial_end)
                  AND process_idx = @process_idx
                  AND serial_status <> 'S'";

            return Db.SqlQueryable<assembly_status>(sql).AddParameters(new
                    {workorder = workOrder, v_serial_begin = firstSerial, v_serial_end = lastSerial, process_idx = processIdx })
                .ToList();
        }

        public List<assembly_status> GetWeldRollback(string firstSerial, string lastSerial)
        {
            // Only the waterCode range and series filter apply, with no work-order or status
            // check, so 'S' rows and rows of any work order in that series are returned.
            // UpdateForRollback writes to the same set.
            var sql = @"
            SELECT *
            FROM mes_main.dbo.assembly_status
            WHERE  waterCode
                  BETWEEN (select top 1 waterCode from mes_main.dbo.assembly_status where serial_nbr =@v_serial_begin
) AND (select top 1 waterCode from mes_main.dbo.assembly_status where serial_nbr =@v_serial_end) and prefix+suffix = (select top 1 prefix+suffix from mes_main.dbo.assembly_status where serial_nbr =@v_serial_end)";
            return Db.SqlQueryable<assembly_status>(sql).AddParameters(new {v_serial_begin = firstSerial, v_serial_end = lastSerial}).ToList();
        }

        public List<object> GetAssemblyStatusBySql(string sqlParam)
        {
            return Db.SqlQueryable<object>(sqlParam).ToList();
        }

        /// <summary>
        /// Returns how many rows the caller's query yields; GetBarIsDownloadBySql does exactly the
        /// same.
        /// </summary>
        public int GetBarIsUseDownloadBySql(string sql)
        {
            return Db.SqlQueryable<object>(sql).Count();
        }

        public int GetBarIsDownloadBySql(string sql)
        {
            return Db.SqlQueryable<object>(sql).Count();
        }

        public List<object> GetNPGradeDataBySql(string sqlParam)
        {
            return Db.SqlQueryable<object>(sqlParam).ToList();
        }

        public bool UpdateForWeld(string processCode, string process_idx, string serialNbr)
        {
            // Moves one serial to the given step; the method returns false when no row has that
            // serial_nbr.
            var sql = @"
            UPDATE mes_main.dbo.assembly_status
            SET process_idx = @v_process_idx,
                process_code = @v_process_code
            WHERE serial_nbr = @v_serial";

            return Db.Ado.ExecuteCommand(sql,
                new {v_process_code = processCode, v_process_idx = process_idx,  v_serial = serialNbr}) > 0;
        }

        public bool UpdateForRollback(string processCode, int processIdx, string firstSerial, string lastSerial)
        {
            // Updates every row in the range GetWeldRollback reads for the same two serials,
            // stamping last_update with the database server's clock.
            var sql = @"
            UPDATE assembly_status
            SET process_idx = @process_idx,
                process_code = @process_code,
                last_update = GETDATE()
            WHERE  waterCode
                  BETWEEN (select top 1 waterCode from mes_main.dbo.assembly_status where serial_nbr =@v_serial_begin
) AND (select top 1 waterCode from mes_main.dbo.assembly_status where serial_nbr =@v_serial_end) and prefix+suffix = (select top 1 prefix+suffix from mes_main.dbo.assembly_status where serial_nbr =@v_serial_end)";
            return Db.Ado.ExecuteCommand(sql,
                new
                {
                    process_code = processCode, process_idx = processIdx,
                    v_serial_begin = firstSerial, v_serial_end = lastSerial
                }) > 0;
        }

        public object GetBarCodeCheckDetail(string serialNbr)
        {
            // Derived table A keeps TOP 1 by visit aiid descending, the workstation visit with the
            // highest aiid; its inner joins mean a serial whose status has no df_serial_status row
            // or whose work order has no wo_mfg row returns nothing. B takes the latest defect's
            // process_code and C the work-order attribute value whose option Code equals a fixed
            // literal; each is a single row attached by LEFT JOIN ON 1 = 1, so absent data gives
            // NULL columns. CellColumn and CellRow fall back to '0' when no layout row matches the
            // cell count.
            var sql = @"
            SELECT A.serial_nbr,
                   A.workorder,
                   A.schedule_nbr,
                   A.product_code,
                   A.serial_status,
                   A.serial_status_desc,
                   A.exterior_grade,
                   A.process_idx,
                   A.process_code,
                   A.wks_id,
                   A.wks_visit_date,
                   A.aiid,
                   A.customer,
                   A.pallet_nbr,
                   A.el_grade,
                   A.final_grade,
                   A.cell_qty,
                   A.CellColumn,
                   A.CellRow,
                   B.mend_status,
                   C.Nameplate_Code,
                   A.Mod_Color,A.codelength,A.codelength_control_flag
            FROM
            (
                SELECT TOP 1
                       a.serial_nbr,
                       a.workorder,
                       a.schedule_nbr,
                       a.product_code,
                       a.serial_status,
                       c.descriptions serial_status_desc,
                       a.exterior_grade,
                       a.process_idx,
                       a.process_code,
                       b.wks_id,
                       b.wks_visit_date,
                       b.aiid,
                       d.customer,
                       a.pallet_nbr,
                       a.el_grade,
                       a.final_grade,
                       f.cell_qty,
                       ISNULL(e.[CellColumn], '0') CellColumn,
                       ISNULL(e.[CellRow], '0') CellRow,
                       d.Nameplate_Code,
                       g.source_desc Mod_Color,cust.codelength,cust.codelength_control_flag
                FROM mes_main.dbo.assembly_status a
                    INNER JOIN mes_main.dbo.df_serial_status c
                        ON a.serial_status = c.serial_status
                    INNER JOIN mes_main.dbo.wo_mfg d
                        ON d.workorder = a.workorder
                    LEFT JOIN mes_main.dbo.config_products f
                        ON f.product_code = d.product_code
                    LEFT JOIN mes_main.dbo.trace_workstation_visit b
                        ON a.serial_nbr = b.serial_nbr
                    LEFT JOIN mes_main.dbo.[config_Cell_qty] e
                        ON f.cell_qty = e.cell_qty
                    LEFT JOIN mes_main.dbo.df_source g
                        ON g.source_group_name = 'MOD_COLOR'
                           AND d.mod_color = g.source_value
                    left join mes_level4_iface.dbo.customers cust
					on cust.cust_id = d.customer
                WHERE a.serial_nbr = @serial_nbr
                ORDER BY aiid DESC
            ) A
                LEFT JOIN
                (
                    SELECT TOP 1
                           process_code mend_status
                    FROM mes_main.dbo.defects
                    WHERE serial_nbr = @serial_nbr
                    ORDER BY create_date DESC
                ) B
                    ON 1 = 1
                LEFT JOIN
                (
                    select top 1 b.Value as Nameplate_Code from mes_main.dbo.assembly_status a
                    left join mes_main.dbo.WoAttributeData b
                    on a.workorder = b.WorkOrder
                    left join mes_main.dbo.WoAttributeOption c
                    on b.AttributeId = c.Id
                    where a.serial_nbr = @serial_nbr and c.Code = '铭牌代码'
                ) C
                    ON 1 = 1";

            return Db.SqlQueryable<object>(sql).AddParameters(new { serial_nbr = serialNbr }).First();
        }

        public object GetCalPower(string palletNbr)
        {
            // MAX and MIN use raw pmax, while the sum truncates each value to two decimals first,
            // since ROUND with a third argument of 1 truncates: 300.456 adds 300.45. Modules
            // without an IV row contribute NULL, which all three aggregates skip.
            var sql = @"
            SELECT MAX(b.pmax) PowerMax,
                   MIN(b.pmax) PowerMin,
                   SUM(ROUND(b.pmax, 2, 1)) Poweradds
            FROM [mes_main].[dbo].[assembly_status] a
                LEFT JOIN mes_level2_iface.dbo.iv b
                    ON a.serial_nbr = b.serial_nbr
            WHERE a.pallet_nbr = @pallet_nbr";

            return Db.SqlQueryable<object>(sql).AddParameters(new { pallet_nbr = palletNbr }).First();
        }

        public object GetCellType(string palletNbr)
        {
            // Both inner joins require the pallet in pack_pallets and each module in
            // assembly_basis; the cell type falls back to 'N/A' and style 23 formats pack_date as
            // yyyy-mm-dd. First returns the values of one module only.
            var sql = @"
            SELECT ISNULL(d.attr_valuecode, 'N/A') cell_type_desc,
                   CONVERT(VARCHAR(100), b.pack_date, 23) pack_date
            FROM mes_main.dbo.pack_pallets a
                INNER JOIN  mes_main.dbo.assembly_status b
                    ON a.pallet_nbr = b.pallet_nbr
                INNER JOIN  mes_main.dbo.assembly_basis c
                    ON b.serial_nbr = c.serial_nbr
                LEFT JOIN  mes_main.dbo.config_mat_cell_attr d
                    ON d.part_nbr = c.cell_part_nbr
                       AND d.lot_nbr = c.cell_lot_nbr
                       AND d.attr_code = 'cell_type'
            WHERE a.pallet_nbr = @pallet_nbr";
            return Db.SqlQueryable<object>(sql).AddParameters(new {pallet_nbr = palletNbr}).First();
        }

        public object GetPMax(string palletNbr)
        {
            // Sums pmax over every IV row joined to the pallet's modules; a pallet with no
            // matching rows still yields one row whose sum_pmax is NULL.
            var sql = @"
                SELECT SUM(c.pmax) sum_pmax
                FROM mes_main.dbo.pack_pallets a
                    INNER JOIN mes_main.dbo.assembly_status b
                        ON a.pallet_nbr = b.pallet_nbr
                    LEFT JOIN mes_level2_iface.dbo.iv c
                        ON b.serial_nbr = c.serial_nbr
                WHERE a.pallet_nbr = @pallet_nbr";
            return Db.SqlQueryable<object>(sql).AddParameters(new {pallet_nbr = palletNbr}).First();
        }

        public bool DeletePallet(string palletNbr)
        {
            // Unpacks the pallet: every module on it loses pallet_nbr and pack_date, and false
            // means no module carried that pallet number.
            var sql = @"
            UPDATE mes_main.dbo.assembly_status
            SET pallet_nbr = NULL,
                pack_date = NULL
            WHERE pallet_nbr = @pallet_nbr";
            return Db.Ado.ExecuteCommand(sql,new {pallet_nbr = palletNbr}) > 0;
        }

        public bool UpdateForBarCodeCheck(string serialNbr)
        {
            // Puts the serial into status 'H'; false when the serial does not exist.
            var sql = "UPDATE mes_main.dbo.assembly_status SET serial_status = 'H' WHERE serial_nbr = @serial_nbr";
            return Db.Ado.ExecuteCommand(sql, new {serial_nbr = serialNbr}) > 0;
        }

        public object GetQTime(string workOrder, string lastWksType, string serial, string areaCode)
        {
            // The two rule tables are joined independently of the module row, which only has to
            // exist. ISNULL picks, per column, an active work-order rule for the last workstation
            // type over the area rule for that type: with an active work-order rule of time 30 the
            // result is 30, otherwise the area rule's value, and NULL when neither is active.
            var sql = @"
SELECT ISNULL(a.constraint_type, b.constraint_type) constraint_type,
       ISNULL(a.constraint_time, b.constraint_time) constraint_time
FROM mes_main.dbo.assembly_status c
    LEFT JOIN mes_main.dbo.cfg_time_cnstrnt_by_wo a
        ON a.workorder = @v_wo
           AND a.wks_type = @v_last_wks_type
           AND a.active_flag = 'Y'
    LEFT JOIN mes_main.dbo.cfg_time_cnstrnt_by_wkstype b
        ON b.area_code = @v_area_code
           AND b.wks_type = @v_last_wks_type
           AND b.active_flag = 'Y'
WHERE c.serial_nbr = @v_serial";
            return Db.SqlQueryable<object>(sql).AddParameters(new { v_wo = workOrder, v_last_wks_type = lastWksType, v_area_code = areaCode, v_serial = serial }).First();
        }

        public object GetDataForCreatePallet(string serialNbr)
        {
            // Each combination of the serial's JBOX and frame trace rows forms a row; First takes
            // one of them.
            var sql = @"
SELECT ISNULL(f.frame_length_desc, '') jbox_type,
       '' as frame_length_desc
FROM [mes_main].[dbo].[assembly_status] c
    LEFT JOIN [mes_main].[dbo].[trace_componnet_lot] d1
        ON d1.serial_nbr = c.serial_nbr
           AND d1.part_type = 'JBOX'
    LEFT JOIN [mes_main].[dbo].[config_mat_jbox] e
        ON e.part_nbr = d1.part_nbr
    LEFT JOIN [mes_main].[dbo].[trace_componnet_lot] d2
        ON d2.serial_nbr = c.serial_nbr
           AND d2.part_type = 'frame'
    LEFT JOIN [mes_main].[dbo].[config_mat_frame] f
        ON f.part_nbr = d2.part_nbr
WHERE c.serial_nbr = @serial_nbr";
            return Db.SqlQueryable<object>(sql).AddParameters(new { serial_nbr = serialNbr }).First();
        }

        public bool UpdateForPalletTransToWo(string workOrder, List<string> palletList)
        {
            // Pallets P1 and P2 become in ('P1','P2') after quote doubling, and an empty list
            // becomes in (''). Matching modules are unpacked and get ex_workorder set; their
            // workorder column is left as it is.
            var sql = " update assembly_status set pallet_nbr=null, pack_date=null, ex_workorder=@workorder where pallet_nbr in ('"+ string.Join("','", palletList.Select(EscapeSql)) + "')";
            // A null work order is stored as an empty string.
            return Db.Ado.ExecuteCommand(sql, new { workorder = workOrder ?? string.Empty }) > 0;
        }

        public object GetQualityInfo(string serialNbr)
        {
            // Same shape as GetBarCodeCheckDetail, including the inner joins that drop unmatched
            // statuses and work orders, but the nameplate code comes from wo_mfg and power_grade
            // and current_grade are added.
            var sql = @"
SELECT A.serial_nbr,A.workorder,A.schedule_nbr,A.product_code,A.serial_status,A.serial_status_desc,A.exterior_grade,A.process_idx,A.process_code,A.wks_id,A.wks_visit_date,A.aiid,A.customer,A.pallet_nbr,A.el_grade,A.final_grade,A.cell_qty,A.CellColumn,A.CellRow,B.mend_status,A.Nameplate_Code,A.power_grade,A.current_grade,A.Mod_Color
FROM
(
SELECT top 1 a.serial_nbr,a.workorder,a.schedule_nbr,a.product_code,a.serial_status,c.descriptions serial_status_desc,
a.exterior_grade,a.process_idx,a.process_code,b.wks_id,b.wks_visit_date,b.aiid,d.customer,a.pallet_nbr,a.el_grade,a.final_grade,f.cell_qty
,isnull(e.[CellColumn],'0') CellColumn,isnull(e.[CellRow],'0') CellRow,d.Nameplate_Code,g.source_desc Mod_Color,a.power_grade,a.current_grade
FROM mes_main.dbo.assembly_status a
inner join mes_main.dbo.df_serial_status c
 on a.serial_status=c.serial_status
inner join mes_main.dbo.wo_mfg d
on d.workorder = a.workorder 
left join mes_main.dbo.config_products f
on f.product_code = d.product_code
left join mes_main.dbo.trace_workstation_visit b 
on a.serial_nbr=b.serial_nbr
left join mes_main.dbo.[config_Cell_qty] e
on f.cell_qty=e.cell_qty
left join mes_main.dbo.df_source g
on g.source_group_name='MOD_COLOR' AND d.mod_color=g.source_value
where a.serial_nbr=@serial_nbr
order by aiid desc
) A
LEFT JOIN
(
select top 1 process_code mend_status
from mes_main.dbo.defects 
where serial_nbr=@serial_nbr
order by create_date desc 
)B
ON 1=1
";
            return Db.SqlQueryable<object>(sql).AddParameters(new {serial_nbr = serialNbr}).First();
        }

        public bool UpdateSerialStatus(string serialStatus, string serialNbr)
        {
            var sql = "UPDATE assembly_status SET serial_status=@serial_status WHERE serial_nbr=@serial_nbr";
            return Db.Ado.ExecuteCommand(sql, new { serial_nbr = serialNbr, serial_status = serialStatus }) > 0;
        }

        public bool UpdateSerialStatus(string serialStatus, string serialNbr, string exGrade, string elGrade, string finalGrade)
        {
            // Status and all three grades change in one statement, so a row never gets only part
            // of them.
            var sql =
                "UPDATE assembly_status SET serial_status=@serial_status, final_grade = @final_grade, exterior_grade = @ex_grade, el_grade = @el_grade WHERE serial_nbr=@serial_nbr";
            return Db.Ado.ExecuteCommand(sql, new { serial_nbr = serialNbr, serial_status = serialStatus, ex_grade = exGrade, el_grade = elGrade, final_grade = finalGrade }) > 0;
        }

        public bool UpdateStatusBatch(List<string> serialNbrList, string status)
        {
            string sql = "UPDATE mes_main.dbo.assembly_status SET serial_status = @serial_status WHERE serial_nbr in (@serial_nbr)";

            return Db.Ado.ExecuteCommand(sql, new { serial_status = status, serial_nbr = serialNbrList }) > 0;
        }

        public object ExecSpMarkLabelZx(string palletNbr)
        {
            // Returns the first DataColumn of the procedure's result table, not a value; its Table
            // property leads to the rows, and a result with no columns makes Columns[0] throw.
            return Db.Ado.UseStoredProcedure().GetDataTable("sp_marklabel4_zx", new { pallet_nbr = palletNbr })
                .Columns[0];
        }

        public object ExecSpMarkLabelJy(string palletNbr)
        {
            return Db.Ado.UseStoredProcedure().GetDataTable("sp_marklabel4_jy", new { pallet_nbr = palletNbr })
                .Columns[0];
        }

        public object ExecSpMarkLabelOem(string palletNbr)
        {
            // Uses a fixed remark of "0"; ExecSpMarkLabelRemark calls the same procedure with the
            // caller's remark.
            return Db.Ado.UseStoredProcedure().GetDataTable("sp_marklabel4_jy_oem", new { pallet_nbr = palletNbr, remark = "0" })
                .Columns[0];
        }

        public object ExecSpMarkLabelRemark(string palletNbr, string remark)
        {
            return Db.Ado.UseStoredProcedure().GetDataTable("sp_marklabel4_jy_oem", new { pallet_nbr = palletNbr, remark = remark })
                .Columns[0];
        }

        public object GetMaxSerialNbr(string workOrder, string prefix, string suffix)
        {
            // Highest waterCode in the prefix/suffix series across all work orders; adding 0 makes
            // SQL Server compare digit strings as numbers, so '10' ranks above '9', where text
            // order would put '9' first.
            var sql = @"
select top 1 waterCode 
from mes_main.dbo.assembly_status
where suffix = @suffix and prefix = @prefix
order by waterCode+0 desc
";
            // A null prefix or suffix is sent as ''.
            return Db.SqlQueryable<object>(sql).AddParameters(new { suffix = suffix ?? string.Empty, prefix = prefix ?? string.Empty }).First();
        }

        public bool UpdateExWorkOrder(wo_mfg targetWorkOrder, string sn)
        {
            // Both guards throw ArgumentNullException without a parameter name.
            if (targetWorkOrder.IsNull()) {
                throw new ArgumentNullException();
            }

            if (sn.IsEmpty()) {
                throw new ArgumentNullException();
            }

            // The target work order goes into workorder, pack_workorder and ex_workorder together
            // with its product_code, but only for a serial that is unpacked (pallet_nbr null or
            // '') and in status 'G'. Values are placed as quoted literals after EscapeSql.
            var commandText = $@"
update mes_main.dbo.assembly_status
set ex_workorder = '{EscapeSql(targetWorkOrder.workorder)}', pack_workorder = '{EscapeSql(targetWorkOrder.workorder)}', workorder = '{EscapeSql(targetWorkOrder.workorder)}', product_code = '{EscapeSql(targetWorkOrder.product_code)}'
where serial_nbr = '{EscapeSql(sn)}' and isNULL(pallet_nbr, '') = '' and serial_status = 'G'
";
            // A separate client from NewSource runs this statement instead of Db and is disposed
            // when the using block ends.
            using (IDbClient client = base.NewSource())
            {
                IExecute result = client.Execute(commandText);

                // 查询错误。
                if (!result.Success) {
                    // A failed execution surfaces the client's message as an exception.
                    throw new Exception(result.Message);
                }
                var _replacement = new string[] { sn };
                // Zero affected rows means the serial is absent, packed or not 'G'; the localized
                // message names the serial, so the method returns true or throws, never false.
                if (result.Rows < 1) {
                    throw new Exception(Lang.KH2(130293L, "序列号【{0}】无法更新，请确认组件状态正常且未包装", _replacement));
                }
                return true;
            }
        }

        public bool UpdateWorkOrder(New_WorkOrder_info WorkOrderImport, string sn)
        {
            // Same flow as UpdateExWorkOrder, but any status except 'S' is accepted and the values
            // come from New_WorkOrder_info.
            if (WorkOrderImport.IsNull()) {
                throw new ArgumentNullException();
            }

            if (sn.IsEmpty()) {
                throw new ArgumentNullException();
            }
            var commandText = $@"
                update mes_main.dbo.assembly_status
                set workorder = '{EscapeSql(WorkOrderImport.workorder)}', pack_workorder = '{EscapeSql(WorkOrderImport.workorder)}', ex_workorder = '{EscapeSql(WorkOrderImport.workorder)}', product_code = '{EscapeSql(WorkOrderImport.product_code)}'
                where serial_nbr = '{EscapeSql(sn)}' and isNULL(pallet_nbr, '') = '' and serial_status <> 'S'";
            using (IDbClient client = base.NewSource())
            {
                IExecute result = client.Execute(commandText);

                // 查询错误。
                if (!result.Success) {
                    throw new Exception(result.Message);
                }
                var _replacement = new string[] { sn };
                if (result.Rows < 1) {
                    throw new Exception(Lang.KH2(130293L, "序列号【{0}】无法更新，请确认组件状态正常且未包装", _replacement));
                }
                return true;
            }
        }

        public List<object> getAssessStatusInfoToWMS(string[] pack_nbr)
        {
            // Pallets P1 and P2 become ass.pallet_nbr = 'P1' or ass.pallet_nbr = 'P2' once the
            // query adds the leading and trailing quotes; an empty array gives ass.pallet_nbr =
            // ''.
            string str = string.Join("' or ass.pallet_nbr = '", pack_nbr.Select(EscapeSql));
            // The LEFT JOINs to CELL trace rows, four attribute rows and IV rows multiply: a
            // module with two IV rows appears twice. WorkorderNo prefers pack_workorder over
            // workorder and CellSplit is the constant 1.
            var sql = @"select ass.serial_nbr SerialNbr,wo.sale_order OrderNo,ISNULL(ass.pack_workorder, ass.workorder) WorkorderNo ,wo.OEMcustomer OrderCustomer,wo.workorder,
                             ass.create_date CreatedTime,1 CellSplit, wo.cell_qty CellQuantity, lot.supplier_code CellSupplier, attr.attr_value CellLarge, attruop.attr_value CellUop, attreff.attr_value CellEff, attrsize.attr_value CellSize, ass.pack_date PackTime, ass.pallet_nbr PalletNo, iv.wks_visit_date IvTime, iv.pmax Pmax, iv.voc Voc, iv.isc Isc, iv.ff Ff, iv.vpm Vpm, iv.ipm Ipm, iv.rs Rs, iv.rsh Rsh, iv.eff Eff, ass.current_grade CurrentGrade, ass.power_grade PowerGrade, ass.final_grade FinalGrade
                             ,ass.Module_Color  SerialColor,pro.crys_type_desc CrystalType
                                       from mes_main.dbo.assembly_status ass
                             left join mes_main.dbo.wo_mfg wo on wo.workorder = ass.workorder
                             left join mes_main.dbo.config_products pro on pro.product_code = ass.product_code
                             left join mes_main.dbo.trace_componnet_lot lot on lot.serial_nbr = ass.serial_nbr and part_type = 'CELL'
                             left join mes_main.dbo.config_mat_cell_attr attr on attr.lot_nbr = lot.lot_nbr and attr.attr_code = 'cell_large'--电池片面积
                             left join mes_main.dbo.config_mat_cell_attr attruop on attruop.lot_nbr = lot.lot_nbr and attruop.attr_code = 'cell_uop'--电池片功率
                             left join mes_main.dbo.config_mat_cell_attr attreff on attreff.lot_nbr = lot.lot_nbr and attreff.attr_code = 'cell_eff'--电池片功率
                             left join mes_main.dbo.config_mat_cell_attr attrsize on attrsize.lot_nbr = lot.lot_nbr and attrsize.attr_code = 'cell_size'--电池片功率
                             left join mes_level2_iface.dbo.iv iv on iv.serial_nbr = ass.serial_nbr
                             where ass.pallet_nbr = '"+ str +"'";
            return Db.SqlQueryable<object>(sql).ToList();
        }

        public object GetSnCellColor(string sn)
        {
            // The cell color comes from the CELL trace lot's cell_color attribute, mapped through
            // the CELL_COLOR source group; when no group is found a fixed placeholder text is
            // returned instead of NULL.
            var sql = @"
select ISNULL(e.snd_group, '无颜色') cellColor
from mes_main.dbo.assembly_status a
left join mes_main.dbo.trace_componnet_lot b on a.serial_nbr = b.serial_nbr and b.part_type = 'CELL'
left join mes_main.dbo.config_workstation c on b.wks_id = c.wks_id and c.process_code = 'M10'
left join mes_main.dbo.config_mat_cell_attr d on b.lot_nbr = d.lot_nbr and d.attr_code = 'cell_color'
left join mes_main.dbo.df_source e on d.attr_valuecode = e.source_desc and e.source_group_name = 'CELL_COLOR'
where a.serial_nbr = @serial_nbr
";
            // A null serial is sent as ''.
            return Db.SqlQueryable<object>(sql).AddParameters(new { serial_nbr = sn ?? string.Empty }).First();
        }

        public bool UpdateSerialStatus(string serialNbr, string exGrade,
            string finalGrade)
        {
            // Sets status 'G' alongside the two grades; null grades and a null serial are sent as
            // ''.
            string str = "UPDATE mes_main.dbo.assembly_status SET serial_status= 'G', exterior_grade = @ex_grade, final_grade = @final_grade WHERE serial_nbr=@serial_nbr";
            return Db.Ado.ExecuteCommand(str, new { ex_grade = exGrade ?? string.Empty, final_grade = finalGrade ?? string.Empty, serial_nbr = serialNbr ?? string.Empty }) > 0;
        }

        public void SetSerialPower(string serial_nbr)
        {
        }

        public bool UpdateColorForWeld(string cellColor, string serialNbr)
        {
            var sql = @"
            UPDATE mes_main.dbo.assembly_status
            SET Module_Color = @v_modulecolor
            WHERE serial_nbr = @v_serial";

            return Db.Ado.ExecuteCommand(sql,
                new { v_modulecolor = cellColor, v_serial = serialNbr }) > 0;
        }

        public List<trace_componnet_lot> GetMaterialMessage(string serials) {
            // Input is serials already separated by ',' but without outer quotes: S1','S2 splits
            // into S1 and S2, and a null input gives one empty value.
            var values = (serials ?? string.Empty).Split(new[] { "','" }, StringSplitOptions.None);
            // Each piece is bound as @serial0, @serial1 and so on, and those names form the IN
            // list.
            var parameters = values.Select((v, i) => new SugarParameter("@serial" + i, v)).ToList();
            var names = string.Join(",", parameters.Select(p => p.ParameterName));
            // Testing b.process_code in WHERE drops trace rows without an M10 workstation, and
            // GROUP BY removes repeated lot, part and type triples.
            var sql = @"
            select a.lot_nbr,a.part_nbr,a.part_type from mes_main.dbo.trace_componnet_lot a
left join mes_main.dbo.config_workstation b
on a.wks_id = b.wks_id
where serial_nbr in (" + names + @")  and b.process_code = 'M10'
group by a.lot_nbr,a.part_nbr,a.part_type";

            return Db.SqlQueryable<trace_componnet_lot>(sql).AddParameters(parameters).ToList();
        }

        public assembly_status[] Get(string[] serialNbr)
        {
            // Throws when IsEmpty reports the array empty.
            if (serialNbr.IsEmpty()) {
                throw new ArgumentNullException("serialNbr");
            }
            // Serials are quote-doubled and joined so the IN list reads 'A','B'.
            string _serialNbr = serialNbr.Select(EscapeSql).Join("','");
            string sql = $"select * from assembly_status where serial_nbr in ('{_serialNbr}')";
            assembly_status[] resultDs_ = Db.SqlQueryable<assembly_status>(sql).ToArray();
            List<assembly_status> result = new List<assembly_status>();
            // The loop rebuilds the result in input order with one entry per input serial found:
            // input [B, X, B] with X unknown gives [B, B], and an empty query result gives an
            // empty array.
            if (resultDs_.Length > 0) {
                for (int i = 0; i < serialNbr.Length; i++) {
                    if (resultDs_.Where(x => x.serial_nbr == serialNbr[i]).FirstOrDefault().NotNull()) {
                        result.Add(resultDs_.Where(x => x.serial_nbr == serialNbr[i]).FirstOrDefault());
                    }
                }
            }
            return result.ToArray();
        }

        public void SetWorkorder(string serial_nbr, string workorder)
        {
            var sql = @"update assembly_status set workorder = @workorder where serial_nbr = @serial_nbr";
            // Throws when no row has the serial, so callers see an absent serial as an exception
            // rather than a false.
            if (Db.Ado.ExecuteCommand(sql,
                new { serial_nbr = serial_nbr, workorder = workorder }) < 1) {
                throw new Exception("No record modification.");
            }
        }

        public List<config_process> GetProcessGroup(string sql)
        {
            // Maps the caller's SQL to config_process rows.
            return Db.SqlQueryable<config_process>(sql).ToList();
        }
    }
}
