/*
 * Gathers what a full-inspection screen shows for one module serial number. Each method builds raw
 * SQL with the serial passed through EscapeSql and placed inside a quoted literal, runs it through
 * a repository, and returns the rows. GetDataToShow runs six queries in sequence and fills one
 * ShowDataMode: summary, station visits, defects, QC visits, the EL record with its image URL, a
 * curing time worked out from two visit dates, and the cell layout. GetCellDataToShow runs only
 * the cell layout query. CheckCurrent formats the module's current grade and that grade's current
 * range into one comma-separated string.
 */
using WebMes_L8.Application.Services.IService.IInspection;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using Microsoft.Extensions.Logging;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class FullInspectionService : IFullInspectionService
    {

        /// <summary>
        /// Each part of the result comes from its own query, but the curing time needs the first
        /// query's rows and the EL row. So the summary and EL queries must run before that block.
        /// </summary>
        public ShowDataMode GetDataToShow(string serial)
        {

            ShowDataMode _showDataMode = new ShowDataMode();


            // 查询    
            string sql = "select a.exterior_grade,a.el_grade,a.final_grade,a.process_idx,a.process_code,b.descriptions serial_status_desc,\n" +
                         "                                  d.pmax,d.ipm,d.isc,\n" +
                         "                                  case when a.pallet_nbr is null then c.descriptions\n" +
                         "                                  else '已包装'\n" +
                         "                                  end as process_code_desc,a.power_grade,a.current_grade,e.customer,cust.codelength_control_flag,cust.codelength,\n" +
                         "                                  e.sale_order,e.mod_color,e.workorder\n" +
                         "                                  ,isnull(a.pallet_nbr,'') as pallet_nbr\n" +
                         "                                  ,isnull(e.max_power_grade,'0') as max_power_grade\n" +
                         "                                  ,isnull(e.Nameplate_Code,'') as Nameplate_Code\n" +
                         "                                  ,a.Module_Color,d.wks_visit_date\n" +
                         "                           from assembly_status a\n" +
                         "                           left join dbo.df_serial_status b on a.serial_status = b.serial_status\n" +
                         "                           left join dbo.df_processes c on a.process_code = c.process_code\n" +
                         "                           left join mes_level2_iface.dbo.iv d on d.serial_nbr=a.serial_nbr\n" +
                         "                           left join dbo.wo_mfg e on a.workorder=e.workorder\n" +
                         "                           left join mes_level4_iface.dbo.customers cust\n" +
                         "                           on cust.cust_id = e.customer\n" +
                         $"                           where a.serial_nbr='{EscapeSql(serial)}'";



            // Packed modules get the fixed text '已包装' as process_code_desc instead of the process
            // description. The list is kept because its first row supplies the start date for the
            // curing time.
            List<dynamic> List = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            // Under this profile, every summary row has codelength_control_flag forced to 0 before
            // it is returned.
            if (Config.Profile == "taltevel")
            {
                foreach (var item in List)
                {
                    item.codelength_control_flag = 0;
                }

            }
            _showDataMode.qData = List;




            //过站信息
            string sql2 = "SELECT top 9999 a.aiid,a.serial_nbr,a.wks_id,g.descriptions wks_type,b.wks_desc,a.wks_visit_date,u.nickname,a.operator,COALESCE(attr.attr_value,'') as attr_value\n" +
                              "                               FROM mes_main.dbo.trace_workstation_visit a\n" +
                              "                              left join mes_auth.dbo.df_user u on a.operator = u.username\n" +
                              "                               left join mes_main.dbo.config_workstation b on a.wks_id=b.wks_id\n" +
                              "                               left join mes_main.dbo.config_workstation f on a.wks_id =f.wks_id\n" +
                              "                               left join mes_main.dbo.df_processes g on f.process_code=g.process_code\n" +
                              "                               left join mes_main.dbo.trace_componnet_lot tr on tr.serial_nbr=a.serial_nbr and tr.part_type ='CELL'\n" +
                              "                               left join mes_main.dbo.config_mat_cell_attr attr on tr.lot_nbr = attr.lot_nbr and attr_code = 'cell_color'\n" +
                              $"                               where a.serial_nbr='{EscapeSql(serial)}' order by aiid";




            // Station visit history for the serial, ascending by aiid and capped at 9999 rows.
            // Each row carries the cell colour attribute from the serial's CELL lot, or '' when
            // there is none.
            List<dynamic> passData = _traceWorkstationVisitRepository.GetBySQL(sql2);
            _showDataMode.passData = passData;





            //检验记录
            string sql3 = "select top 99999\n" +
                "    a.aiid, a.serial_nbr, a.wks_id, a.create_date, a.defect_type_id,\n" +
                "    a.remark,a.defect_position,a.according_std,a.operator,\n" +
                "    a.process_code,a.defect_cell_qty,\n" +
                "    b.defect_type_desc as defect_type_name, b.defect_group_id, c.defect_group_name, ISNULL(b.need_ChangeCell_flag, 1) as need_ChangeCell_flag,\n" +
                "    isnull(p.descriptions, e.wks_desc) as wks_desc\n" +
                "FROM defects a\n" +
                "left join df_processes p on p.process_code = a.process_code\n" +
                "left join config_defect_type b  on a.defect_type_id=b.defect_type_id\n" +
                "left join config_defect_group c  on b.defect_group_id=c.defect_group_id\n" +
                "left join config_workstation e on a.wks_id=e.wks_id\n" +
                "where a.serial_nbr='" + EscapeSql(serial) + "'\n" +
                "order by a.create_date desc\n";

            // Defect records, newest first. need_ChangeCell_flag falls back to 1 when the defect
            // type has no value, and wks_desc prefers the process description over the workstation
            // description.
            List<dynamic> badData = _iDefectRepository.GetBySQL(sql3);
            _showDataMode.badData = badData;


            //QC检验记录
            string sql4 = "select a.serial_nbr,a.schedule_nbr,a.serial_status,a.create_date,a.visit_type,a.operator,b.nickname,c.visit_type_desc,a.wks_id,a.exterior_grade\n" +
                                 "                                 from qc_visit a\n" +
                                 "                                 left join mes_auth.dbo.df_user b on a.operator = b.username\n" +
                                 "                                 left join df_wks_visit_type c on a.visit_type=c.visit_type\t\n" +
                                 "                                 where a.serial_nbr = '" + EscapeSql(serial) + "' ";
            // The QC visit query has no ORDER BY, so rows come back in whatever order the server
            // returns.
            List<dynamic> qcVisitData = _qcVisitRepository.GetBySQL(sql4);
            _showDataMode.qcVisitData = qcVisitData;

            //EL图片
            //图片
            string sql5 = "SELECT top 1 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr\n" +
                "                FROM assembly_status b \n" +
                "                left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code='JXH'\n" +
                $"                left join pack_pallets c on b.pallet_nbr=c.pallet_nbr where b.serial_nbr= '{EscapeSql(serial)}' order by a.wks_visit_date desc";
            // The query takes the most recent JXH record by visit date. The EL table is
            // left-joined with the JXH filter in the join, so any serial found in assembly_status
            // still yields a row. A serial with no EL record therefore gives a non-null elData
            // whose el_path is null. elData is null only when the serial is not in
            // assembly_status.
            dynamic elData = _assemblyStatusRepository.GetAssemblyStatusBySql(sql5).FirstOrDefault();
            _showDataMode.elData = elData;
            if (elData != null)
            {
                string el_path = Convert.ToString(elData.el_path);
                string process_code = Convert.ToString(elData.process_code);
                // When el_path is empty, picUrl is not assigned here.
                if (!string.IsNullOrEmpty(el_path))
                {
                    try
                    {
                        _showDataMode.picUrl = StorageService.GetImageHttpUrl(process_code,el_path);
                    }
                    catch (global::System.Exception ex)
                    {
                        // A failed URL lookup is logged and becomes an empty picUrl, so the rest
                        // of the data is still returned.
                        _logger.LogError(ex, "GetImageHttpUrl 失败: process_code={0}, el_path={1}", process_code, el_path);
                        _showDataMode.picUrl = "";
                    }
                }
            }



            //老化时间

            DateTime lifetestBeginTime = new DateTime();
            // The start time is the iv visit date from the first summary row. If it is missing,
            // the value stays new DateTime(), which is year 1.
            if (List.Count > 0 && List[0]?.wks_visit_date != null)
            {
                lifetestBeginTime = (DateTime)List[0]?.wks_visit_date;
            }

            DateTime lifetestEndTime = new DateTime();
            if (elData?.wks_visit_date != null)
            {
                lifetestEndTime = (DateTime)elData?.wks_visit_date;
            }

            //老化时间
            string curingTime = string.Empty;
            // The year check rejects the year-1 defaults, so a curing time is produced only when
            // both dates were read.
            if (lifetestBeginTime.Year > 2000 && lifetestEndTime.Year > 2000)
            {
                // The span is the iv date minus the EL date. If the EL date is later, every
                // component is negative and no part is appended, but the empty string is still
                // assigned at the end of this block.
                TimeSpan curingSpan = lifetestBeginTime.Subtract(lifetestEndTime);
                if (curingSpan.Days > 0)
                {
                    curingTime = curingTime + curingSpan.Days.ToString() + Lang.First2(21464, "天");
                }
                if (curingSpan.Hours > 0)
                {
                    curingTime = curingTime + curingSpan.Hours.ToString() + Lang.First2(21465, "小时");
                }
                if (curingSpan.Minutes > 0)
                {
                    curingTime = curingTime + curingSpan.Minutes.ToString() + Lang.First2(21466, "分钟");
                }
                if (curingSpan.Seconds > 0)
                {
                    curingTime = curingTime + curingSpan.Seconds.ToString() + Lang.First2(21467, "秒");
                }
                // The total-minutes suffix is added only when the minutes component is positive.
                // For example, a span of 2:05:30 gives "2", the hour text, "5", the minute text,
                // "30", the second text, then "(125.500" and the minute text plus ")". A span of
                // exactly 3 hours gets no suffix.
                if (curingSpan.Minutes > 0)
                {
                    curingTime = curingTime + "(" + curingSpan.TotalMinutes.ToString("F3") + Lang.First2(21466, "分钟") + ")";
                }

                _showDataMode.curingTime = curingTime;
            }


            //CELL分布
            string sql6 = "SELECT A.cell_qty,A.CellColumn,A.CellRow\n" +
                "                    FROM\n" +
                "                    (\n" +
                "                    SELECT top 1 \n" +
                "                    --a.serial_nbr,a.workorder,a.schedule_nbr,a.product_code,a.serial_status,c.descriptions serial_status_desc,\n" +
                "                    --a.exterior_grade,a.process_idx,a.process_code,b.wks_id,b.wks_visit_date,b.aiid,d.customer,a.pallet_nbr,a.el_grade,a.final_grade,\n" +
                "                    f.cell_qty\n" +
                "                    ,isnull(e.[CellColumn],'0') CellColumn,isnull(e.[CellRow],'0') CellRow\n" +
                "                    --,d.Nameplate_Code,g.source_desc Mod_Color\n" +
                "                    FROM mes_main.dbo.assembly_status a\n" +
                "                    --left join mes_main.dbo.df_serial_status c on a.serial_status=c.serial_status\n" +
                "                    left join mes_main.dbo.wo_mfg d on d.workorder = a.workorder \n" +
                "                    left join mes_main.dbo.config_products f on f.product_code = d.product_code\n" +
                "                    --left join mes_main.dbo.trace_workstation_visit b  on a.serial_nbr=b.serial_nbr\n" +
                "                    left join mes_main.dbo.[config_Cell_qty] e on f.cell_qty=e.cell_qty\n" +
                "                    --left join mes_main.dbo.df_source g on g.source_group_name='MOD_COLOR' AND d.mod_color=g.source_value\n" +
                $"                    where a.serial_nbr='{EscapeSql(serial)}') A";

            // The inner TOP 1 yields at most one row. CellColumn and CellRow become '0' when the
            // product's cell_qty has no layout entry.
            List<object> cellData = _assemblyStatusRepository.GetAssemblyStatusBySql(sql6);
            _showDataMode.stationData = cellData;
            return _showDataMode;
        }

        /// <summary>
        /// Runs the same cell layout query as the end of GetDataToShow and fills only stationData,
        /// leaving the other fields of the new ShowDataMode untouched.
        /// </summary>
        public ShowDataMode GetCellDataToShow(string serial)
        {
            ShowDataMode _showDataMode = new ShowDataMode();

            //CELL分布
            string sql6 = "SELECT A.cell_qty,A.CellColumn,A.CellRow\n" +
                "                    FROM\n" +
                "                    (\n" +
                "                    SELECT top 1 \n" +
                "                    --a.serial_nbr,a.workorder,a.schedule_nbr,a.product_code,a.serial_status,c.descriptions serial_status_desc,\n" +
                "                    --a.exterior_grade,a.process_idx,a.process_code,b.wks_id,b.wks_visit_date,b.aiid,d.customer,a.pallet_nbr,a.el_grade,a.final_grade,\n" +
                "                    f.cell_qty\n" +
                "                    ,isnull(e.[CellColumn],'0') CellColumn,isnull(e.[CellRow],'0') CellRow\n" +
                "                    --,d.Nameplate_Code,g.source_desc Mod_Color\n" +
                "                    FROM mes_main.dbo.assembly_status a\n" +
                "                    --left join mes_main.dbo.df_serial_status c on a.serial_status=c.serial_status\n" +
                "                    left join mes_main.dbo.wo_mfg d on d.workorder = a.workorder \n" +
                "                    left join mes_main.dbo.config_products f on f.product_code = d.product_code\n" +
                "                    --left join mes_main.dbo.trace_workstation_visit b  on a.serial_nbr=b.serial_nbr\n" +
                "                    left join mes_main.dbo.[config_Cell_qty] e on f.cell_qty=e.cell_qty\n" +
                "                    --left join mes_main.dbo.df_source g on g.source_group_name='MOD_COLOR' AND d.mod_color=g.source_value\n" +
                $"                    where a.serial_nbr='{EscapeSql(serial)}') A";

            List<object> cellData = _assemblyStatusRepository.GetAssemblyStatusBySql(sql6);
            _showDataMode.stationData = cellData;
            return _showDataMode;

        }

        /// <summary>
        /// Min and Max come from the NormalGear row whose type is 'NormalCurrentGear' and whose
        /// Gear and WorkOrder match the module's current grade and work order.
        /// </summary>
        public string CheckCurrent(string serial)
        {


            // 查询    
            string sql = " SELECT  a.power_grade v_power_grade, a.current_grade v_current_grade,e.[Min],e.[Max]\n" +
                  "                        FROM [dbo].[assembly_status] a \n" +
                  "\t\t\t          left join  [dbo].[wo_mfg] b on a.workorder=b.workorder \n" +
                  "\t\t\t           LEFT JOIN mes_main.dbo.NormalGear e ON e.Type='NormalCurrentGear' AND e.Gear=a.current_grade  and e.WorkOrder=a.workorder\n" +
                  "\t\t\t          WHERE a.serial_nbr = '" + EscapeSql(serial) + "'";

            var res = _assemblyStatusRepository.GetBySQL(sql);

            // Maps the dynamic rows to CurrentMode and uses only the first one.
            var curremtlist = new BaseService<CurrentMode>().ConvertDynamicToDto(res);
            var curremt = curremtlist.FirstOrDefault();

            // An empty string means the serial is unknown or has no power or current grade.
            if (curremt == null || string.IsNullOrEmpty(curremt.v_current_grade) || string.IsNullOrEmpty(curremt.v_power_grade))
            {
                return "";
            }


            // A range is produced only when both Min and Max are present and Max is not zero.
            // Otherwise the method falls through and returns an empty string.
            if (curremt != null && curremt.Max != 0 && curremt.Min != null && curremt.Max != null)
            {
                // Both bounds are rounded to two decimals, using decimal rounding's default
                // to-even mode at midpoints. For example, Min 8.456 and Max 9.123 with current
                // grade I2, power grade 450 and serial S1 return "I2,8.46A～9.12A,S1,450".
                string currentRange = Math.Round((decimal)curremt.Min, 2) + "A～" + Math.Round((decimal)curremt.Max, 2) + "A";
                return curremt.v_current_grade + "," + currentRange + "," + serial + "," + curremt.v_power_grade;
            }


            return "";


        }

        /// <summary>
        /// Doubling each single quote keeps the serial inside the quoted SQL literal. A null input
        /// returns null, which the string concatenation and interpolation above insert as empty
        /// text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

    }

}
