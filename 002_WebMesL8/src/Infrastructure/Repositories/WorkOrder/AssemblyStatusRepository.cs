/*
 * Reads and changes module records in assembly_status and joined trace, IV, work-order and
 * configuration tables through the inherited SqlSugar client Db: lookups by work order, serial,
 * pallet or serial range, pallet power and label data, and changes to process step, status, grade,
 * pallet and work order. Range methods convert the first and last serial into waterCode bounds
 * with subqueries and stay inside the end serial's prefix+suffix series. List inputs pass through
 * BuildInParameters, which turns each value into a numbered SugarParameter and returns the names
 * for an IN clause. QueryConfigGrade, QueryByGradeType and QueryByGrade all start from
 * QueryBlendingList, which merges each module with its IV test values in memory. Most bool update
 * methods return true when a row changed, while the work-order transfer methods and SetWorkorder
 * throw instead.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// Db serves every query except UpdateExWorkOrder and UpdateWorkOrder, which run on a client
    /// opened by NewSource.
    /// </summary>
    public class AssemblyStatusRepository : Repository<assembly_status>, IAssemblyStatusRepository
    {
        public AssemblyStatusRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        { }

        public List<assembly_status> GetAssemblyStatusByWorkOrder(string workOrder)
        {
            return Db.Queryable<assembly_status>().Where(it => it.workorder == workOrder).ToList();
        }

        public List<assembly_status> GetAssemblyStatusBySerialNal(string serialNal)
        {
            return Db.Queryable<assembly_status>().Where(it => it.serial_nbr == serialNal).ToList();
        }

        public List<object> GetAssemblyStatusByPalletNbr(string PalletNbr)
        {
            // Besides the cell_color lookup, pack_seq_new repeats pack_seq with 0 in place of
            // NULL. The tr subquery keeps, for every serial on the pallet, only the CELL trace row
            // with the highest aiid, so each module is matched through a single trace row.
            string sql = $@"SELECT  a.*,attr.attr_value,isnull(a.pack_seq, 0) pack_seq_new
            FROM mes_main.dbo.assembly_status  a
            left join (select b.serial_nbr,b.lot_nbr from(select serial_nbr,max(aiid) as id from mes_main.dbo.trace_componnet_lot where part_type='CELL' group by serial_nbr)a
            left join mes_main.dbo.trace_componnet_lot b on b.aiid = a.id
            left join mes_main.dbo.assembly_status c on c.serial_nbr = a.serial_nbr
            where c.pallet_nbr = @pallet_nbr) tr on tr.serial_nbr=a.serial_nbr
            left join mes_main.dbo.config_mat_cell_attr attr on tr.lot_nbr = attr.lot_nbr and attr_code = 'cell_color'
            where a.pallet_nbr=@pallet_nbr";
            // A null pallet number is sent as '', matching only modules whose pallet_nbr is ''.
            return Db.SqlQueryable<object>(sql).AddParameters(new { pallet_nbr = PalletNbr ?? string.Empty }).ToList();
        }

        public List<object> GetStatusForSeparator()
        {
            // Only statuses with active_flag = 1, each with its description, returned as untyped
            // rows.
            string sql = @"select serial_status,descriptions from mes_main.dbo.df_serial_status where active_flag = 1";
            return Db.SqlQueryable<object>(sql).ToList();
        }

        public List<assembly_status> CheckOption(DeleteSourceModel model)
        {
            // Only the filter whose group name matches is applied; for a GroupName other than
            // EX_GRADE or EL_GRADE the query has no condition and returns all modules.
            return Db.Queryable<assembly_status>()
                .WhereIF(model.GroupName == "EX_GRADE", it => it.exterior_grade == model.SourceValue)
                .WhereIF(model.GroupName == "EL_GRADE", it => it.el_grade == model.SourceValue).ToList();
        }

        public List<assembly_status> GetLastBarCode(string workOrder)
        {
            // Newest create_date wins, higher serial_nbr on ties; at most one row, with only
            // serial_nbr filled.
            string sql = @"
SELECT top 1 serial_nbr FROM mes_main.dbo.assembly_status
where workorder= @WorkOrder
order by create_date desc,serial_nbr desc";
            return Db.SqlQueryable<assembly_status>(sql).AddParameters(new { WorkOrder = workOrder }).ToList();
        }
        public List<assembly_status> GetFirstBarCode(string workOrder)
        {
            // Oldest create_date wins, lower serial_nbr on ties.
            string sql = @"
SELECT top 1 serial_nbr FROM mes_main.dbo.assembly_status
where workorder= @WorkOrder
order by create_date,serial_nbr";
            return Db.SqlQueryable<assembly_status>(sql).AddParameters(new { WorkOrder = workOrder }).ToList();
        }

        public bool Insert(assembly_status data)
        {
            return Db.Insertable(data).ExecuteCommand() > 0;
        }

        public int ExecuteSql(string sql)
        {
            // Runs the caller's statement and returns the affected-row count.
            return Db.Ado.ExecuteCommand(sql);
        }

        public List<object> getqrCode(qrDataList[] model)
        {
            var parameters = new List<SugarParameter>();
            // Codes A and B become @qr0,@qr1 with their values in parameters; an empty array still
            // yields one '' parameter, so the IN list is never empty.
            string qrCode = BuildInParameters(model.List().Select(s => s.qrCode), "qr", parameters);
            string sql = $@"SELECT * FROM [mes_main].[dbo].[QrCodeInsert] WHERE 1=1 and (qrCode in ({qrCode}))";
            return Db.SqlQueryable<object>(sql).AddParameters(parameters.ToArray()).ToList();
        }

        public List<object> getqrCodeList()
        {
            // All QR records newest first, bounded by the TOP count.
            string sql = $@"SELECT top 10000000 * FROM [mes_main].[dbo].[QrCodeInsert] Order by createDate desc";
            return Db.SqlQueryable<object>(sql).ToList();
        }

        public List<BarCodeInfo> ExecuteSqlGetData(string sql)
        {
            // Sorting by serial_nbr ascending is applied on top of the caller's SQL.
            return Db.SqlQueryable<BarCodeInfo>(sql).OrderBy(s => s.serial_nbr).ToList();
        }

        public List<assembly_status> Reprint(string firstBarCode, string lastBarCode, string suffix)
        {
            string sql = "";
            // With no suffix the two barcodes bound a string BETWEEN. A suffix contributes only
            // its length: "01" makes the query compare RIGHT(serial_nbr, 2) with RIGHT(@First, 2),
            // so only range members ending like the first barcode remain.
            if (string.IsNullOrEmpty(suffix))
            {
                sql = @"
SELECT serial_nbr,create_date FROM assembly_status
where -- workorder=( select workorder from assembly_status where serial_nbr= @First ) and
serial_nbr between @First and @Last";
            }
            else
            {
                sql = $@"
SELECT serial_nbr,create_date FROM assembly_status
where serial_nbr between @First and @Last and RIGHT(serial_nbr, {suffix.Length}) = RIGHT(@First, {suffix.Length})";
            }
            return Db.SqlQueryable<assembly_status>(sql).AddParameters(new { First = firstBarCode, Last = lastBarCode }).ToList();
        }

        public assembly_status GetMaxProcessIdx(string firstSerial, string lastSerial, string workOrder)
        {
            // Highest process_idx among non-'S' modules of the work order whose waterCode lies
            // between those of the two serials and whose prefix+suffix matches the end serial's;
            // an unknown serial turns a bound into NULL and no row matches.
            string sql = $@"SELECT top 1 *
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
            // The next module after the current waterCode within the same work order: strictly
            // greater, smallest first.
            string sql = $@"SELECT top 1 * FROM mes_main.dbo.assembly_status
            WHERE workorder = @workorder and waterCode > @waterCode order by waterCode asc";
            return Db.SqlQueryable<assembly_status>(sql).AddParameters(new { workorder = workOrder, waterCode = currentWaterCode }).First();
        }
        public List<assembly_status> GetWeldNum(string firstSerial, string lastSerial, string workOrder)
        {
            // Every non-'S' module of the work order still at process_idx 1 inside the range.
            string sql = $@"
            SELECT *
            FROM mes_main.dbo.assembly_status
            WHERE workorder = @workorder
                  AND waterCode
                  BETWEEN (select top 1 waterCode from mes_main.dbo.assembly_status where serial_nbr =@v_serial_begin
) AND (select top 1 waterCode from mes_main.dbo.assembly_status where serial_nbr =@v_serial_end)
and prefix+suffix = (select top 1 prefix+suffix from mes_main.dbo.assembly_status where serial_nbr =@v_serial_end)
                  AND process_idx = 1
                  AND serial_status <> 'S'";
            return Db.SqlQueryable<assembly_status>(sql).AddParameters(new { workorder = workOrder, v_serial_begin = firstSerial, v_serial_end = lastSerial }).ToList();
        }

        public List<assembly_status> GetBatchSerial(string firstSerial, string lastSerial, string workOrder, string processIdx)
        {
            // Same range with the process step taken from the caller.
            string sql = $@"
            SELECT *
            FROM mes_main.dbo.assembly_status
            WHERE workorder = @workorder
                  AND waterCode
                  BETWEEN (select top 1 waterCode from mes_main.dbo.assembly_status where serial_nbr =@v_serial_begin
) AND (select top 1 waterCode from mes_main.dbo.assembly_status where serial_nbr =@v_serial_end)
and prefix+suffix = (select top 1 prefix+suffix from mes_main.dbo.assembly_status where serial_nbr =@v_serial_end)
                  AND process_idx = @process_idx
                  AND serial_status <> 'S'";
            return Db.SqlQueryable<assembly_status>(sql).AddParameters(new { workorder = workOrder, v_serial_begin = firstSerial, v_serial_end = lastSerial, process_idx = processIdx }).ToList();
        }

        public List<assembly_status> GetWeldRollback(string firstSerial, string lastSerial)
        {
            // Range and series only, so all work orders and statuses are included;
            // UpdateForRollback changes this same set.
            string sql = $@"
            SELECT *
            FROM mes_main.dbo.assembly_status
            WHERE  waterCode
                  BETWEEN (select top 1 waterCode from mes_main.dbo.assembly_status where serial_nbr =@v_serial_begin
) AND (select top 1 waterCode from mes_main.dbo.assembly_status where serial_nbr =@v_serial_end) and prefix+suffix = (select top 1 prefix+suffix from mes_main.dbo.assembly_status where serial_nbr =@v_serial_end)";
            return Db.SqlQueryable<assembly_status>(sql).AddParameters(new { v_serial_begin = firstSerial, v_serial_end = lastSerial }).ToList();
        }

        public List<object> GetAssemblyStatusBySql(string sqlParam)
        {
            return Db.SqlQueryable<object>(sqlParam).ToList();
        }

        /// <summary>
        /// Counts the rows of the caller's query; GetBarIsDownloadBySql does the same.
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
            // last_update takes DateTime.Now from the application's clock, unlike
            // UpdateForRollback, which uses the database's GETDATE().
            string sql = $@"
            UPDATE mes_main.dbo.assembly_status
            SET process_idx = @v_process_idx,
                process_code = @v_process_code,
                last_update = @v_last_update
            WHERE serial_nbr = @v_serial";
            // False when no row has the serial.
            return Db.Ado.ExecuteCommand(sql, new { v_process_code = processCode, v_process_idx = process_idx, v_serial = serialNbr, v_last_update = DateTime.Now }) > 0;
        }

        public bool UpdateForRollback(string processCode, int processIdx, string firstSerial, string lastSerial)
        {
            // Updates every row GetWeldRollback would return for the same two serials, stamping
            // last_update on the server.
            string sql = @"
            UPDATE assembly_status
            SET process_idx = @process_idx,
                process_code = @process_code,
                last_update = GETDATE()
            WHERE  waterCode
                  BETWEEN (select top 1 waterCode from mes_main.dbo.assembly_status where serial_nbr =@v_serial_begin
) AND (select top 1 waterCode from mes_main.dbo.assembly_status where serial_nbr =@v_serial_end) and prefix+suffix = (select top 1 prefix+suffix from mes_main.dbo.assembly_status where serial_nbr =@v_serial_end)";
            return Db.Ado.ExecuteCommand(sql, new { v_serial_begin = firstSerial, v_serial_end = lastSerial, process_code = processCode, process_idx = processIdx }) > 0;
        }

        public object GetBarCodeCheckDetail(string serialNbr)
        {
            // A is the serial's row with status description, work-order customer, product cell
            // count and layout, module color and the customer's code-length settings from the
            // customers table in the level-4 interface database; TOP 1 by aiid DESC keeps the
            // workstation visit with the highest aiid. The inner joins to df_serial_status and
            // wo_mfg mean an unmatched status or work order yields no row. B, the latest defect's
            // process_code, and C, a work-order attribute value chosen by a fixed option code, are
            // one-row subqueries joined ON 1 = 1, so they add columns to A or stay NULL.
            string sql = $@"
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
            // PowerMax and PowerMin use raw pmax; Poweradds truncates each pmax to two decimals
            // before summing, so 300.459 adds 300.45. Modules lacking IV data add NULLs that the
            // aggregates ignore.
            string sql = $@"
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
            // Requires a pack_pallets row and assembly_basis rows; cell type defaults to 'N/A',
            // style 23 formats pack date as yyyy-mm-dd, and First returns one module's pair.
            string sql = $@"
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
            return Db.SqlQueryable<object>(sql).AddParameters(new { pallet_nbr = palletNbr }).First();
        }

        public object GetPMax(string palletNbr)
        {
            // Total pmax of the pallet's modules; with no matching rows SUM still returns one row
            // holding NULL.
            string sql = $@"
                SELECT SUM(c.pmax) sum_pmax
                FROM mes_main.dbo.pack_pallets a
                    INNER JOIN mes_main.dbo.assembly_status b
                        ON a.pallet_nbr = b.pallet_nbr
                    LEFT JOIN mes_level2_iface.dbo.iv c
                        ON b.serial_nbr = c.serial_nbr
                WHERE a.pallet_nbr = @pallet_nbr";
            return Db.SqlQueryable<object>(sql).AddParameters(new { pallet_nbr = palletNbr }).First();
        }

        public bool DeletePallet(string palletNbr)
        {
            // Clears pallet_nbr and pack_date for all modules on the pallet; false when no module
            // had it.
            string sql = $@"
            UPDATE mes_main.dbo.assembly_status
            SET pallet_nbr = NULL,
                pack_date = NULL
            WHERE pallet_nbr = @pallet_nbr";
            return Db.Ado.ExecuteCommand(sql, new { pallet_nbr = palletNbr }) > 0;
        }

        public bool UpdateForBarCodeCheck(string serialNbr)
        {
            // Sets status 'H'; false when the serial does not exist.
            string sql = $@"UPDATE mes_main.dbo.assembly_status SET serial_status = 'H' WHERE serial_nbr = @serial_nbr";
            return Db.Ado.ExecuteCommand(sql, new { serial_nbr = serialNbr }) > 0;
        }

        public object GetQTime(string workOrder, string lastWksType, string serial, string areaCode)
        {
            // ISNULL per column prefers the active work-order rule for the last workstation type
            // and falls back to the active area rule for that type; with neither the columns are
            // NULL. The module row only needs to exist.
            string sql = $@"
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
            // One row per pairing of the serial's JBOX and frame trace rows; First takes one.
            string sql = $@"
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
            var parameters = new List<SugarParameter>();
            // The pallet list is bound first as @pallet0, @pallet1 and so on, and @ex_workorder is
            // appended afterwards under its own name. An empty list binds one '' value, so the IN
            // list is never empty.
            string pallets = BuildInParameters(palletList, "pallet", parameters);
            parameters.Add(new SugarParameter("@ex_workorder", workOrder ?? string.Empty));
            // Modules on those pallets are unpacked and ex_workorder records the target, while
            // workorder stays unchanged.
            string sql = $" update assembly_status set pallet_nbr=null, pack_date=null, ex_workorder=@ex_workorder where pallet_nbr in ({pallets})";
            return Db.Ado.ExecuteCommand(sql, parameters.ToArray()) > 0;
        }

        public object GetQualityInfo(string serialNbr)
        {
            // As GetBarCodeCheckDetail, with the nameplate code read from wo_mfg plus power_grade
            // and current_grade.
            string sql = $@"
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
            return Db.SqlQueryable<object>(sql).AddParameters(new { serial_nbr = serialNbr }).First();
        }

        public bool UpdateSerialStatus(string serialStatus, string serialNbr)
        {
            string sql = $@"UPDATE assembly_status SET serial_status=@serial_status WHERE serial_nbr=@serial_nbr";
            // Changes only the status; false when the serial does not exist.
            return Db.Ado.ExecuteCommand(sql, new { serial_status = serialStatus, serial_nbr = serialNbr }) > 0;
        }

        public bool UpdateSerialStatus(string serialStatus, string serialNbr, string exGrade, string elGrade, string finalGrade)
        {
            string sql = $@"UPDATE assembly_status SET serial_status=@serial_status, final_grade = @final_grade, exterior_grade = @ex_grade, el_grade = @el_grade WHERE serial_nbr=@serial_nbr";
            // Status and all three grades change in one statement, so a row never gets only part
            // of them.
            return Db.Ado.ExecuteCommand(sql, new { serial_status = serialStatus, serial_nbr = serialNbr, ex_grade = exGrade, el_grade = elGrade, final_grade = finalGrade }) > 0;
        }

        public bool UpdateStatusBatch(List<string> serialNbrList, string status)
        {
            string sql = $@"UPDATE mes_main.dbo.assembly_status SET serial_status = @serial_status WHERE serial_nbr in (@serial_nbr)";
            return Db.Ado.ExecuteCommand(sql, new { serial_status = status, serial_nbr = serialNbrList }) > 0;
        }

        public DataColumn ExecSpMarkLabelZx(string palletNbr)
        {
            // The procedure returns a table and the method hands back its first DataColumn,
            // through whose Table property callers reach the rows; a result without columns makes
            // Columns[0] throw. The anonymous property names become the procedure's parameter
            // names.
            var table = Db.Ado.UseStoredProcedure().GetDataTable("sp_marklabel4_zx", new { PalletNbr = palletNbr });
            return table.Columns[0];
        }
        public DataColumn ExecSpMarkLabelJy(string palletNbr)
        {
            var table = Db.Ado.UseStoredProcedure().GetDataTable("sp_marklabel4_jy", new { PalletNbr = palletNbr });
            return table.Columns[0];
        }

        public DataColumn ExecSpMarkLabelOem(string palletNbr)
        {
            // Remark is fixed to "0"; ExecSpMarkLabelRemark passes the caller's remark to the same
            // procedure.
            var table = Db.Ado.UseStoredProcedure().GetDataTable("sp_marklabel4_jy_oem", new { palletNbr = palletNbr, remark = "0" });
            return table.Columns[0];
        }
        public DataColumn ExecSpMarkLabelRemark(string palletNbr, string remark)
        {
            var table = Db.Ado.UseStoredProcedure().GetDataTable("sp_marklabel4_jy_oem", new { palletNbr = palletNbr, remark = remark });
            return table.Columns[0];
        }

        public object GetMaxSerialNbr(string workOrder, string prefix, string suffix)
        {

            // Highest waterCode in the prefix/suffix series over all work orders; waterCode+0
            // makes the ordering numeric for digit strings, so '10' outranks '9'.
            string sql = $@"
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
            if (targetWorkOrder.IsNull()) { throw new ArgumentNullException(); }
            if (sn.IsEmpty()) { throw new ArgumentNullException(); }
            // Moves the serial into the target work order across workorder, pack_workorder and
            // ex_workorder and sets its product code, but only while it is unpacked (pallet_nbr
            // null or '') and in status 'G'.
            string exSqlBody = $@"
update mes_main.dbo.assembly_status
set ex_workorder = @workorder, pack_workorder = @workorder, workorder = @workorder, product_code = @product_code
where serial_nbr = @serial_nbr and isNULL(pallet_nbr, '') = '' and serial_status = 'G'
";
            // Plain ADO.NET SqlParameter objects for the NewSource client; a null workorder or
            // product_code is sent as '', sn as given.
            var parameters = new IDataParameter[]
            {
                new SqlParameter("@workorder", targetWorkOrder.workorder ?? string.Empty),
                new SqlParameter("@product_code", targetWorkOrder.product_code ?? string.Empty),
                new SqlParameter("@serial_nbr", sn)
            };
            // The client is disposed when the using block ends.
            using (var client = NewSource())
            {
                var statusResult = client.Execute(exSqlBody, parameters);
                // An execution failure is rethrown with the client's message; zero rows means
                // absent, packed or not 'G', reported through a localized message naming the
                // serial, so the method never returns false.
                if (!statusResult.Success) { throw new Exception(statusResult.Message); }
                else if (statusResult.Rows < 1) { throw new Exception(Lang.KH2(130293L, "序列号【{0}】无法更新，请确认组件状态正常且未包装", new string[] { sn })); }
                else
                {
                    return true;
                }
            }
        }

        public bool UpdateWorkOrder(New_WorkOrder_info WorkOrderImport, string sn)
        {
            // Same as UpdateExWorkOrder except that any status other than 'S' qualifies and the
            // values come from New_WorkOrder_info.
            if (WorkOrderImport.IsNull()) { throw new ArgumentNullException(); }
            if (sn.IsEmpty()) { throw new ArgumentNullException(); }
            string exSqlBody = $@"
                update mes_main.dbo.assembly_status
                set workorder = @workorder, pack_workorder = @workorder, ex_workorder = @workorder, product_code = @product_code
                where serial_nbr = @serial_nbr and isNULL(pallet_nbr, '') = '' and serial_status <> 'S'";
            var parameters = new IDataParameter[]
            {
                new SqlParameter("@workorder", WorkOrderImport.workorder ?? string.Empty),
                new SqlParameter("@product_code", WorkOrderImport.product_code ?? string.Empty),
                new SqlParameter("@serial_nbr", sn)
            };
            using (var client = NewSource())
            {
                var statusResult = client.Execute(exSqlBody, parameters);
                if (!statusResult.Success) { throw new Exception(statusResult.Message); }
                else if (statusResult.Rows < 1) { throw new Exception(Lang.KH2(130293L, "序列号【{0}】无法更新，请确认组件状态正常且未包装", new string[] { sn })); }
                else
                {
                    return true;
                }
            }
        }


        public List<object> getAssessStatusInfoToWMS(string[] pack_nbr)
        {
            var parameters = new List<SugarParameter>();
            // Pallets become @pack0, @pack1 and so on in the IN list; an empty array binds one ''.
            string packs = BuildInParameters(pack_nbr, "pack", parameters);
            // The LEFT JOINs multiply rows: a module with two CELL trace rows or two IV rows
            // appears once per combination. WorkorderNo prefers pack_workorder, and CellSplit is
            // the constant 1.
            string sql = $@"select ass.serial_nbr SerialNbr,wo.sale_order OrderNo,ISNULL(ass.pack_workorder, ass.workorder) WorkorderNo ,wo.OEMcustomer OrderCustomer,wo.workorder,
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
                             where ass.pallet_nbr in ({packs})";
            return Db.SqlQueryable<object>(sql).AddParameters(parameters.ToArray()).ToList();
        }

        public object GetSnCellColor(string sn)
        {
            // The color group comes from the CELL trace lot's cell_color attribute via the
            // CELL_COLOR source group; with no group a fixed placeholder text replaces NULL.
            string sql = $@"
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

        public bool UpdateSerialStatus(string serialNbr, string exGrade, string finalGrade)
        {
            // Sets status 'G' along with the two grades; nulls are sent as ''.
            string sql = $@"UPDATE mes_main.dbo.assembly_status SET serial_status= 'G', exterior_grade = @ex_grade, final_grade = @final_grade WHERE serial_nbr=@serial_nbr";
            return Db.Ado.ExecuteCommand(sql, new { ex_grade = exGrade ?? string.Empty, final_grade = finalGrade ?? string.Empty, serial_nbr = serialNbr ?? string.Empty }) > 0;
        }

        public void SetSerialPower(string serial_nbr)
        {
        }

        public bool UpdateColorForWeld(string cellColor, string serialNbr)
        {
            string sql = $@"
            UPDATE mes_main.dbo.assembly_status
            SET Module_Color = @v_modulecolor
            WHERE serial_nbr = @v_serial";
            // Stores the given cell color as the module color; false when the serial does not
            // exist.
            return Db.Ado.ExecuteCommand(sql, new { v_modulecolor = cellColor, v_serial = serialNbr }) > 0;
        }

        public List<trace_componnet_lot> GetMaterialMessage(string serials)
        {
            var parameters = new List<SugarParameter>();
            // serials arrives pre-joined with ',' between values and no outer quotes: S1','S2
            // yields @serial0 = S1 and @serial1 = S2, and null yields one ''.
            string serialParams = BuildInParameters((serials ?? string.Empty).Split(new[] { "','" }, StringSplitOptions.None), "serial", parameters);
            // The M10 test in WHERE keeps only trace rows from M10 workstations, and GROUP BY
            // merges repeated lot, part and type triples.
            string sql = $@"
            select a.lot_nbr,a.part_nbr,a.part_type from mes_main.dbo.trace_componnet_lot a
left join mes_main.dbo.config_workstation b
on a.wks_id = b.wks_id
where serial_nbr in ({serialParams})  and b.process_code = 'M10'
group by a.lot_nbr,a.part_nbr,a.part_type";
            return Db.SqlQueryable<trace_componnet_lot>(sql).AddParameters(parameters.ToArray()).ToList();
        }

        public assembly_status[] Get(string[] serialNbr)
        {
            // Throws when IsEmpty reports the array empty.
            if (serialNbr.IsEmpty()) { throw new ArgumentNullException("serialNbr"); }
            var parameters = new List<SugarParameter>();
            // Each serial is bound as @serial0, @serial1 and so on.
            string listString = BuildInParameters(serialNbr, "serial", parameters);
            string sql = $"select * from assembly_status where serial_nbr in ({listString})";
            var source = Db.SqlQueryable<assembly_status>(sql).AddParameters(parameters.ToArray()).ToArray();
            var list = new List<assembly_status>();
            // The result is rebuilt in input order, one entry per input serial found: [B, X, B]
            // with X unknown gives [B, B], and no matches gives an empty array.
            if (source.Length != 0)
            {
                for (int i = 0; i < serialNbr.Length; i++)
                {
                    if (source.Where(x => x.serial_nbr == serialNbr[i]).FirstOrDefault().NotNull())
                    {
                        list.Add(source.Where(x => x.serial_nbr == serialNbr[i]).FirstOrDefault());
                    }
                    else
                        continue;
                }
            }
            return list.ToArray();
        }

        public void SetWorkorder(string serial_nbr, string workorder)
        {
            string sql = $"update assembly_status set workorder = @workorder where serial_nbr = @serial_nbr";
            // Throws instead of returning false when no row has the serial.
            if (Db.Ado.ExecuteCommand(sql,
                new { workorder = workorder, serial_nbr = serial_nbr }) < 1)
            {
                throw new Exception("No record modification.");
            };
        }

        public List<config_process> GetProcessGroup(string sql)
        {
            return Db.SqlQueryable<config_process>(sql).ToList();
        }

        private static string BuildInParameters(IEnumerable<string> values, string prefix, List<SugarParameter> parameters)
        {
            var names = new List<string>();
            foreach (var value in values ?? Enumerable.Empty<string>())
            {
                var name = "@" + prefix + parameters.Count;
                parameters.Add(new SugarParameter(name, value ?? string.Empty));
                names.Add(name);
            }
            if (names.Count == 0)
            {
                var name = "@" + prefix + parameters.Count;
                parameters.Add(new SugarParameter(name, string.Empty));
                names.Add(name);
            }
            return string.Join(",", names);
        }

        public string InsertSerialTransWoLog(serial_transwo_log log)
        {
            try
            {
                // aiid is left out of the inserted columns.
                Db.Insertable(log).IgnoreColumns(x => x.aiid).ExecuteCommand();
                return string.Empty;
            }
            catch (Exception e)
            {
                // Failures come back as the exception message rather than being thrown; an empty
                // string means success.
                return e.Message;
            }
        }

        public List<assembly_status> QueryBlendingList(string[] serials)
        {
            // Two queries, one for module rows and one for IV rows of the given serials, matched
            // in memory below.
            var modules = Db.Queryable<assembly_status>().Where(it => serials.Contains(it.serial_nbr)).ToList();
            var tests = Db.Queryable<iv>().Where(it => serials.Contains(it.serial_nbr)).ToList();
            foreach (var module in modules)
            {
                // 组件的 IV 值：功率、Ipm、Vpm、Voc
                var test = tests.FirstOrDefault(it => it.serial_nbr == module.serial_nbr);
                // The first IV row for the serial supplies the values; a module with no IV row
                // gets nulls, and ipm is narrowed to float? for ampere.
                module.power_original = test?.pmax;
                module.ampere = (float?)test?.ipm;
                module.vpm = test?.vpm;
                module.voltage = test?.voc;
            }
            // Serials not found in assembly_status are absent from the list.
            return modules;
        }

        public string[] QueryConfigGrade(string[] serials)
        {
            // Serials lead to distinct work orders, then to the distinct customers of those work
            // orders, then to the distinct non-empty final grades configured for those customers.
            var workorders = QueryBlendingList(serials).Select(it => it.workorder).Distinct().ToList();
            var customers = Db.Queryable<wo_mfg>().Where(it => workorders.Contains(it.workorder)).ToList().Select(it => it.customer).Distinct().ToList();
            return Db.Queryable<config_finalgrade>().Where(it => customers.Contains(it.customer)).ToList()
                .Select(it => it.final_grade).Where(it => !string.IsNullOrEmpty(it)).Distinct().ToArray();
        }

        public string[] QueryByGradeType(string[] serials, string[] grades)
        {
            // One final_grade per module with duplicates kept; a null or empty grades array means
            // no filter. Modules graded [A, B, A] with grades [A] give [A, A].
            return QueryBlendingList(serials).Where(it => grades == null || grades.Length == 0 || grades.Contains(it.final_grade))
                .Select(it => it.final_grade).ToArray();
        }

        public List<dynamic> QueryByGrade(string[] serials, string elGrade, string exteriorGrade)
        {
            // Counts modules whose el_grade and exterior_grade both match; the result is a
            // one-element list holding an object with property cnt.
            var cnt = QueryBlendingList(serials).Count(it => it.el_grade == elGrade && it.exterior_grade == exteriorGrade);
            return new List<dynamic> { new { cnt } };
        }

        public dynamic[] QueryConfigEBinRecord(string palletNbr, string matTypes, string[] grades)
        {
            // matTypes is split on quotes and commas with empty pieces dropped: 'M1','M2' gives M1
            // and M2.
            var types = (matTypes ?? string.Empty).Split('\'', ',').Where(it => it.Length > 0).ToList();
            // The database keeps E_BIN attributes whose attr_valuecode equals the pallet number
            // and whose attr_value is a listed type; in memory only unused records (ebin_used null
            // or 0) with fifo_nbr above 0 remain, ordered by ebin_id, with null ids and FIFO
            // numbers reported as 0.
            return Db.Queryable<config_mat_cell_attr>()
                .Where(it => it.attr_code == "E_BIN" && it.attr_valuecode == palletNbr && types.Contains(it.attr_value)).ToList()
                .Where(it => (it.ebin_used ?? 0) == 0 && (it.fifo_nbr ?? 0) > 0)
                .OrderBy(it => it.ebin_id)
                .Select(it => (dynamic)new { aiid = it.ebin_id ?? 0, it.part_nbr, it.lot_nbr, fifo_nbr = it.fifo_nbr ?? 0 })
                .ToArray();
        }

        public bool SetEBinUsed(int used, long aiid)
        {
            // Sets ebin_used on the record whose ebin_id equals aiid; false when none has it.
            return Db.Ado.ExecuteCommand("update mes_main.dbo.config_mat_cell_attr set ebin_used = @used where ebin_id = @aiid", new { used, aiid }) > 0;
        }

        public int? GetModuleAge(string serial)
        {
            // Null when the serial is unknown; otherwise whole days since create_date by the local
            // clock, so a module created 36 hours ago gives 1.
            var module = Db.Queryable<assembly_status>().First(it => it.serial_nbr == serial);
            if (module == null)
                return null;
            return (DateTime.Now - module.create_date).Days;
        }

        public decimal? GetAvgPmax(string serial)
        {
            var sql = "select pmax from mes_level2_iface.dbo.iv where serial_nbr = @serial_nbr";
            // Averages the non-null pmax across all IV rows of the serial: 300.2 and 301.0 give
            // 300.6; no non-null value gives null.
            var values = Db.Ado.SqlQuery<iv>(sql, new { serial_nbr = serial ?? string.Empty }).Where(it => it.pmax != null).Select(it => it.pmax.Value).ToList();
            if (values.Count == 0)
                return null;
            return values.Average();
        }

        public bool UpdateAvgPmaxAndAge(string serial, decimal? avgPmax, int? moduleAge)
        {
            var sql = "update mes_main.dbo.assembly_status set avg_pmax = @avg_pmax, module_age = @module_age where serial_nbr = @serial_nbr";
            // Writes both values in one statement; a null serial is sent as ''.
            return Db.Ado.ExecuteCommand(sql, new { avg_pmax = avgPmax, module_age = moduleAge, serial_nbr = serial ?? string.Empty }) > 0;
        }

        public bool AddFGPmaxRecord(pack_condition_file record)
        {
            // Insert for pack_condition_file returns a message, and an empty or null message
            // counts as success.
            return string.IsNullOrEmpty(Insert(record));
        }
    }
}
