/*
 * Reads and edits workstation configuration in mes_main. It also works on separator positions and
 * pack logs in mes_level2_iface, laminate dividing-line results and AGV material lots, using the
 * Db handle the repository base gets from the unit of work. Queries are mostly raw SQL whose
 * optional filters are fixed fragments appended before any ORDER BY, with values bound as named
 * parameters. Pack-log rows flow between two methods: the serial listing shows flag 1 only, and
 * DeleteSeparatorPositionSerial marks a row with flag 2. GetProcessCode tries a global flagged
 * list first and falls back to an area query only when that list is empty.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class ConfigWorkStationRepository : Repository<config_workstation> , IConfigWorkStationRepository
    {
        public ConfigWorkStationRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        /// <summary>
        /// Every row carries the constant 'EL' as process code and description. Only active
        /// workstations with a known area pass the ON clause. The WHERE on c.is_pic_uploader drops
        /// workstations without a process row, leaving picture-uploader processes only.
        /// </summary>
        public List<dynamic> GetWorkStationList()
        {
            string sql = @"
SELECT a.wks_id,
       a.wks_desc,
       isnull(a.icb_ecode, '') as icb_ecode,
       'EL' process_code,
       'EL' process_code_desc,
       d.area_code,
       d.descriptions area_code_desc,
       a.line_id,
       a.active_flag,
       a.work_cell_id
FROM mes_main.dbo.config_workstation a
    INNER JOIN mes_main.dbo.df_areas d
        ON a.area_code = d.area_code
           AND a.active_flag = '1'
left join mes_main.dbo.df_processes c on a.process_code = c.process_code
WHERE c.is_pic_uploader = 1";
            return Db.Ado.SqlQuery<dynamic>(sql);
        }

        public List<dynamic> GetIVWorkStationList()
        {
            // Returns active workstations whose process code is exactly 'IV', with no joins.
            string sql = @"SELECT wks_id,wks_desc,process_code,area_code,line_id FROM mes_main.dbo.config_workstation
WHERE active_flag = 1 AND process_code = 'IV'";
            return Db.Ado.SqlQuery<dynamic>(sql);
        }

        public List<dynamic> GetWorkStationListForShow(string areaCode,string LineId, string processCode)
        {
            // is_pic_uploader is read as 0 when null, so callers always get a number;
            // separator_line_id is returned as stored.
            string sql = @"
SELECT w.wks_id,
       w.wks_desc,
       w.agv_code,
       isnull(w.icb_ecode, '') as icb_ecode,
       isnull(w.M10_code, '') as M10_code,
       p.process_code,
       p.descriptions process_desc,
       a.area_code,
        c.line_id,
       c.descriptions lineCode,
       a.descriptions area_desc,
       w.separator_line_id,
       isnull(p.is_pic_uploader, 0) is_pic_uploader
    FROM mes_main.dbo.config_workstation w
    LEFT JOIN mes_main.dbo.df_processes p ON w.process_code = p.process_code
    LEFT JOIN mes_main.dbo.df_areas a ON w.area_code = a.area_code
    LEFT JOIN mes_main.dbo.df_lines c ON w.line_id = c.line_id
WHERE p.active_flag = 1 and w.active_flag = 1";
            // Each filter joins only for a non-empty argument. For example, processCode "M10"
            // alone adds " AND p.process_code = @ProcessCode". All three parameters are bound in
            // every case.
            if (!string.IsNullOrEmpty(areaCode))
            {
                sql += " AND a.area_code = @AreaCode";
            }
            if (!string.IsNullOrEmpty(processCode))
            {
                sql += " AND p.process_code = @ProcessCode";
            }
            if (!string.IsNullOrEmpty(LineId))
            {
                sql += " AND c.line_id = @LineId";
            }

            return Db.SqlQueryable<dynamic>(sql).AddParameters(new {
                AreaCode = areaCode,
                ProcessCode = processCode,
                LineId = LineId
            }).ToList();
        }

        public List<dynamic> GetProcessCode(string area_code)
        {
            // If any process has batch_visit_flag 1, that list is returned and area_code is
            // ignored.
            var sql = @"select top(1000) process_code,descriptions from df_processes where batch_visit_flag = 1";
            var list = Db.SqlQueryable<dynamic>(sql).ToList();
            // Fallback for when no process is flagged: up to 1000 active processes that have an
            // active workstation in the area.
            if (list.Count() == 0)
            {
                sql = @"  select top(1000) process_code,descriptions from df_processes where process_code in (
                                SELECT process_code FROM mes_main.dbo.config_workstation
                                WHERE active_flag = 1 and area_code = @AreaCode GROUP BY process_code,area_code) and active_flag=1";
                list = Db.SqlQueryable<dynamic>(sql).AddParameters(new { AreaCode = area_code }).ToList();
            }
            return list;
        }

        public int AddData(config_workstation model)
        {
            // Returns the affected row count of the insert.
            return Db.Insertable(model).ExecuteCommand();
        }

        public List<config_workstation> GetWorkStationUnique(string wksId)
        {
            // Returns every row with that id, or an empty list, so callers can count matches.
            return Db.Queryable<config_workstation>().Where(it => it.wks_id == wksId).ToList();
        }

        public bool UpdateWorkStation(UpdateWorkStationModel model)
        {
            // IcbCode and M10Code pass through Escape and are placed inside quotes in the SQL
            // text; every other value is bound as a parameter.
            string icb_ecode = model.IcbCode.Escape();
            string m10_code = model.M10Code.Escape();
            string sql = $@"
            UPDATE mes_main.dbo.config_workstation 
            SET wks_desc = @WksDesc, process_code = @ProcessCode, line_id = @LineCode, 
            icb_ecode = '{icb_ecode}', M10_code = '{m10_code}', agv_code = @AGVCode 
            WHERE wks_id = @WksId ";
            // Returns true when a workstation with WksId was updated.
            return Db.Ado.ExecuteCommand(sql, new
            {
                WksDesc = model.WksDesc,
                ProcessCode = model.ProcessCode,
                LineCode = model.LineCode,
                AGVCode = model.AGVCode,
                WksId = model.WksId
            }) > 0;
        }

        public List<config_workstation> GetWorkStationOption()
        {
            // Returns active workstations whose process code is not among the seven listed.
            var code = new List<string> { "QEL", "HEL", "P100", "IV", "P01", "P02", "PDA" };
            return Db.Queryable<config_workstation>().Where(it => it.active_flag == 1 && !code.Contains(it.process_code)).ToList();
        }

        public List<config_workstation> GetWorkStationOptionAll(string station)
        {
            // Returns active workstations with exactly this process code.
            return Db.Queryable<config_workstation>().Where(it => it.active_flag == 1 && it.process_code == station).ToList();
        }
        public bool DeleteWorkStation(string wksId)
        {
            // Deletes the workstation row only; its idle rows are handled by
            // DeleteWorkStationidel.
            string sql = @"DELETE FROM mes_main.dbo.config_workstation WHERE wks_id = @WksId";
            return Db.Ado.ExecuteCommand(sql, new { WksId = wksId }) > 0;
        }
        public bool DeleteWorkStationidel(string wksId)
        {
            // Removes only rows with idle_flag 1; returns false when none exist.
            string sql = @"DELETE FROM mes_main.dbo.config_workstation_idle WHERE wks_id = @WksId and idle_flag = 1";
            return Db.Ado.ExecuteCommand(sql, new { WksId = wksId }) > 0;
        }

        public List<dynamic> GetWorkStation(string processCode)
        {
            // Keeps only workstations whose process and area rows are active as well.
            string sql = @"
SELECT TOP(1000)a.wks_id,
       a.wks_desc,
       b.process_code,
       b.descriptions process_code_desc,
       d.area_code,
       d.descriptions area_code_desc,
       a.line_id,
       a.active_flag,
       a.work_cell_id
FROM mes_main.dbo.config_workstation a
    INNER JOIN mes_main.dbo.df_processes b
        ON a.process_code = b.process_code
    INNER JOIN mes_main.dbo.df_areas d
        ON a.area_code = d.area_code
WHERE a.active_flag = '1' and b.active_flag='1' and d.active_flag='1' ";
            if (!string.IsNullOrEmpty(processCode))
            {
                sql += "  AND a.process_code = @ProcessCode";
            }
            // The ORDER BY is added after the optional filter because a condition placed after it
            // would break the SQL.
            sql += " ORDER BY d.area_code, b.process_seq, a.wks_id";
            return Db.SqlQueryable<dynamic>(sql).AddParameters(new
            {
                ProcessCode = processCode
            }).ToList();
        }

        public List<dynamic> ListSeparatorPosition(string line_id)
        {
            // The verbatim string holds a literal backslash-r-backslash-n, and Replace turns it
            // into a real line break before ORDER BY. Without it the SQL would contain stray
            // backslashes. The WHERE conditions on b keep only active positions of the line.
            string sql = @"SELECT top 10000 c.descriptions,a.area_code,a.line_desc,b.* FROM mes_level2_iface.[dbo].[separator_lines] a 
left join mes_level2_iface.[dbo].[separator_positions] b
on a.line_id = b.line_id
left join mes_main.dbo.df_areas c
on c.area_code = a.area_code
where b.separator_pos_id is not NULL and b.line_id = @LineId and b.active_flag = 1\r\norder by b.separator_pos_id ASC".Replace("\\r\\n", "\r\n");
            return Db.SqlQueryable<dynamic>(sql).AddParameters(new { LineId = line_id }).ToList();
        }

        public List<dynamic> ListSeparatorPositionSerial(string line_id, string serial_nbr, string position)
        {
            string filter = "";
            // Each condition is added only when the value passes both the IsEmpty and the IsNull
            // check.
            if (!serial_nbr.IsEmpty() && !serial_nbr.IsNull())
            {
                filter = " and a.serial_nbr = @SerialNbr";
            }
           if (!position.IsEmpty() && !position.IsNull())
            {
                filter += " and c.separator_pos_id = @Position";
            }
            // Lists only rows with flag 1 and a known line description, newest first. The position
            // is found by matching return_value within the same line.
            string sql = "select top 1000000 a.aiid,a.serial_nbr,d.descriptions area_desc,b.line_desc,a.request_time,c.separator_pos_desc,a.rule_string,a.pack_pallet,a.pack_seq,a.error_msg,a.flag from mes_level2_iface.dbo.separator_pack_log a\r\n" +
                "left join mes_level2_iface.[dbo].[separator_lines] b\r\n" +
                "on a.line_id = b.line_id\r\n" +
                "left join mes_level2_iface.[dbo].[separator_positions] c\r\n" +
                "on b.line_id = c.line_id and a.return_value = c.return_value\r\n" +
                "left join mes_main.dbo.df_areas d\r\n" +
                "on d.area_code = b.area_code\r\n" +
                "where a.flag = 1 and b.line_desc is not null and a.line_id = @LineId"+filter+"\r\n"+
                "order by a.request_time desc";
            // SerialNbr and Position are bound even when no fragment uses them.
            var result = Db.SqlQueryable<dynamic>(sql).AddParameters(new
            {
                LineId = line_id,
                SerialNbr = serial_nbr,
                Position = position
            }).ToList();
            return result;
        }

        public bool UpdateSeparatorPosition(string separator_position_id, int full_qty)
        {
            string sql = "update mes_level2_iface.[dbo].[separator_positions] set full_qty = @FullQty where separator_pos_id = @SeparatorPosId";
            // Binds the quantity as an int and returns true when a position row changed.
            return Db.Ado.ExecuteCommand(sql, new { FullQty = full_qty, SeparatorPosId = separator_position_id }) > 0;
        }

        /// <summary>
        /// Looks up the dividing-line rule for the serial's work order on the workstation's area
        /// and line, inserts a result row, and returns the barcode with the destination. Returns
        /// null when no rule matches or nothing is inserted.
        /// </summary>
        public laminat_dividing_line_result SaveDividing(string serial_nbr, string wks_id)
        {
            // The WHERE on b and c makes both left joins behave as required matches.
            string sql = @"SELECT a.* FROM mes_main.dbo.config_laminat_dividing_line a
                                LEFT JOIN assembly_status b ON a.workorder = b.workorder
                                LEFT JOIN config_workstation c ON a.areacode = c.area_code AND a.linecode = c.line_id
                                WHERE b.serial_nbr = @SerialNbr AND c.wks_id = @WksId";
            // Takes the first rule returned, with a typed null passed to First; the result is
            // checked with NotNull before use.
            var dividing = Db.Ado.SqlQuery<config_laminat_dividing_line>(sql, new { SerialNbr = serial_nbr, WksId = wks_id }).First((config_laminat_dividing_line)null);
            // The current time is stored as text produced by Lucid.
            string datetime = DateTime.Now.Lucid();
            if (dividing.NotNull())
            {
                string insertSql = @"INSERT INTO mes_main.dbo.laminat_dividing_line_result ([barcode], [workorder], [areacode], [linecode], [result], [createtime]) 
                                VALUES (@Barcode, @Workorder, @Areacode, @Linecode, @Result, @Createtime);";
                var num = Db.Ado.ExecuteCommand(insertSql, new
                {
                    Barcode = serial_nbr,
                    Workorder = dividing.workorder,
                    Areacode = dividing.areacode,
                    Linecode = dividing.linecode,
                    Result = dividing.destination,
                    Createtime = datetime
                });
                // A zero affected count yields null, the same as a missing rule.
                if (num > 0)
                {
                    return new laminat_dividing_line_result
                    {
                        barcode = serial_nbr,
                        result = dividing.destination
                    };
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public bool DeleteSeparatorPositionSerial(string id)
        {
            // Soft delete: flag 2 hides the row from ListSeparatorPositionSerial, which lists flag
            // 1 only.
            string sql = "update mes_level2_iface.[dbo].[separator_pack_log] set flag = '2' where aiid = @Id";
            return Db.Ado.ExecuteCommand(sql, new { Id = id }) > 0;
        }

        public List<ProcessModel> GetWorkStationList(string areaCode, string lineId)
        {
            // Returns up to 100 rows for the eight fixed process codes in seq order; M10 and M45
            // get fixed labels instead of their descriptions.
            string sql = $@" select top 100 process_code ProcessCode,
                        case process_code when 'M10' then '电池片上料' when 'M45' then '边框上料' else descriptions end Descriptions  
                        from df_processes where process_code in('M10', 'M45', 'M50', 'M51', 'M52', 'M53','M54', 'M55') order by seq ";
            var list = Db.SqlQueryable<ProcessModel>(sql).ToList();
            // Issues one more query per process, so 8 processes mean 9 queries in total.
            foreach (var item in list)
            {
                // Inner joins keep only workstations on a line with an AGV work order and an AGV
                // material lot for that order.
                sql = @" select distinct top 1000 a.area_code AreaCode, a.wks_id WksId, a.line_id LineId, d.agv_code AgvCode, c.WorkOrder, 
                        d.Status, a.process_code, b.process_seq 
                        from mes_main.dbo.config_workstation a
                        inner join mes_main.dbo.df_processes b on a.process_code = b.process_code
                        inner join agv_line_workOrder c on c.line_id = a.line_id
                        inner join agv_material_lot_agv d on d.wks_id = a.wks_id  and c.workOrder = d.workorder
                        where a.area_code = @AreaCode and a.line_id = @LineId
                        and b.process_code = @ProcessCode
                        order by a.process_code, b.process_seq ";
                var workstations = Db.SqlQueryable<WorkstationModel>(sql).AddParameters(new
                {
                    AreaCode = areaCode,
                    LineId = lineId,
                    ProcessCode = item.ProcessCode
                }).ToList();
                item.WorkstationList = workstations;
            }
            return list;
        }

        public List<LotNbrModel> GetCallPackMaterialLot(string areaCode, string wksId, string lineId, string agvCode, string workOrder)
        {
            // Returns the first open lot (status 1 or null) for the work order, workstation and
            // AGV code. Lots with a sqNo come first in ascending order; a null sqNo counts as
            // 99999999.
            string sql = @"
            select top 1 a.* from agv_material_lot_agv a
            inner join batches_OriginBatches b on b.workorder = a.workorder
            inner join New_WorkOrder_info c on c.workorder = a.workorder and c.area_code = @AreaCode
            inner join agv_line_workOrder d on d.workOrder = a.workorder and d.line_id = @LineId
            inner join config_workstation e on e.wks_id = a.wks_id
            where a.workorder = @WorkOrder and isnull(a.Status,1) = 1 and e.wks_id = @WksId and a.agv_code = @AgvCode
            order by isnull(a.sqNo, 99999999) ";
            // The result list holds zero or one lot.
            return Db.SqlQueryable<LotNbrModel>(sql).AddParameters(new
            {
                AreaCode = areaCode,
                LineId = lineId,
                WorkOrder = workOrder,
                WksId = wksId,
                AgvCode = agvCode
            }).ToList();
        }

        public int UpdateMaterialLotAgvStatus(int id, int status, string taskId)
        {
            string sql = @" update agv_material_lot_agv set status = @Status, taskId = @TaskId where id = @Id ";
            // Returns the number of lots updated.
            return Db.Ado.ExecuteCommand(sql, new { Status = status, TaskId = taskId, Id = id });
        }

        public List<config_workstation> GetWksList(string area, string line, string[] process)
        {
            string sql = "SELECT * FROM [dbo].[config_workstation] WHERE active_flag = 1";
            // Every active workstation is loaded; the area, line and process filters run in memory
            // afterwards.
            var list = Db.SqlQueryable<config_workstation>(sql).ToList();
            return list.FindAll(x => x.area_code == area && x.line_id == line && process.IndexOf(x.process_code) != -1);
        }
    }
}
