/*
 * Builds the detail view of one module, identified by serial number, for a full-inspection screen
 * by running several read-only SQL queries and packing their results into a single ShowDataMode.
 * GetDataToShow fills every part of that model: module status and grades, station visits, defects,
 * QC visual checks, the latest EL record with its image path, a curing time and the cell layout.
 * GetCellDataToShow runs only the cell-layout query. CheckCurrent reads the module's current grade
 * and compares it with the current range set for its work order, returning one comma-separated
 * string. Every query embeds the serial through EscapeSql.
 */
using System;
using System.Linq;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Base
{
    /// <summary>
    /// Holds no state beyond the repository fields, so each call builds its own result from fresh
    /// queries.
    /// </summary>
    public class FullInspectionService : IFullInspectionService
    {
        /// <summary>
        /// Runs the status, EL and cell-layout queries through GetAssemblyStatusBySql and the
        /// current-range query through GetBySQL.
        /// </summary>
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IQcVisitRepository _qcVisitRepository;
        private readonly IDefectRepository _iDefectRepository;
        private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;

        /// <summary>
        /// Doubles each single quote so the serial stays inside the quoted SQL literal, for example
        /// O'1 becomes O''1. A null input returns null, and the serial then interpolates as an
        /// empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 获取显示内容
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        public ShowDataMode GetDataToShow(string serial)
        {
            var showDataMode = new ShowDataMode();
            // Left joins keep the module row even when lookups are missing, with nulls in their
            // place. A non-null pallet_nbr replaces the process description with the fixed packed
            // text. The isnull calls give pallet_nbr and Nameplate_Code an empty default and
            // max_power_grade a default of '0'. d.wks_visit_date is read again below as the module
            // time for the curing calculation.
            string data = $@"select a.exterior_grade,a.el_grade,a.final_grade,a.process_idx,a.process_code,b.descriptions serial_status_desc,
                                  d.pmax,d.ipm,d.isc,
                                  case when a.pallet_nbr is null then c.descriptions
                                  else '已包装'
                                  end as process_code_desc,a.power_grade,a.current_grade,e.customer,cust.codelength_control_flag,cust.codelength,
                                  e.sale_order,e.mod_color,e.workorder
                                  ,isnull(a.pallet_nbr,'') as pallet_nbr
                                  ,isnull(e.max_power_grade,'0') as max_power_grade
                                  ,isnull(e.Nameplate_Code,'') as Nameplate_Code
                                  ,a.Module_Color,d.wks_visit_date
                           from assembly_status a
                           left join dbo.df_serial_status b on a.serial_status = b.serial_status
                           left join dbo.df_processes c on a.process_code = c.process_code
                           left join mes_level2_iface.dbo.iv d on d.serial_nbr=a.serial_nbr
                           left join dbo.wo_mfg e on a.workorder=e.workorder
                           left join mes_level4_iface.dbo.customers cust
                           on cust.cust_id = e.customer
                           where a.serial_nbr='{EscapeSql(serial)}'";
            var dataSource = _assemblyStatusRepository.GetAssemblyStatusBySql(data);
            // Under the "taltevel" profile, every returned row gets codelength_control_flag set to
            // 0. This relies on the rows being dynamic objects with a writable member of that
            // name.
            if (Config.Profile == "taltevel")
            {
                // The rows are treated as dynamic, so member access is bound at runtime.
                foreach (dynamic item in dataSource)
                {
                    item.codelength_control_flag = 0;
                }
            }

            showDataMode.qData = dataSource;
            //获取过站记录
            string passAppDataSql = $@"SELECT top 9999 a.aiid,a.serial_nbr,a.wks_id,g.descriptions wks_type,b.wks_desc,a.wks_visit_date,u.nickname,a.operator,COALESCE(attr.attr_value,'') as attr_value
                               FROM mes_main.dbo.trace_workstation_visit a
                              left join mes_auth.dbo.df_user u on a.operator = u.username
                               left join mes_main.dbo.config_workstation b on a.wks_id=b.wks_id
                               left join mes_main.dbo.config_workstation f on a.wks_id =f.wks_id
                               left join mes_main.dbo.df_processes g on f.process_code=g.process_code
                               left join mes_main.dbo.trace_componnet_lot tr on tr.serial_nbr=a.serial_nbr and tr.part_type ='CELL'
                               left join mes_main.dbo.config_mat_cell_attr attr on tr.lot_nbr = attr.lot_nbr and attr_code = 'cell_color'
                               where a.serial_nbr='{EscapeSql(serial)}' order by aiid";
            // Visits come back in aiid order. The join to the CELL lot and its cell_color
            // attribute can repeat a visit once for each matching attribute row. COALESCE turns a
            // missing color into ''.
            var passDataSource = _traceWorkstationVisitRepository.GetBySQL(passAppDataSql);

            showDataMode.passData = passDataSource;



            //获取不良记录
            string badAppDataSql = $@" SELECT TOP 99999 a.aiid,a.serial_nbr,a.wks_id,a.create_date,a.defect_type_id,
                                      b.defect_type_desc as defect_type_name,b.defect_group_id,c.defect_group_name,
                                      a.remark,a.defect_position,a.according_std,a.operator,ISNULL(b.need_ChangeCell_flag,1) need_ChangeCell_flag,
                                      case 
                                      when a.process_code_desc <> '' then a.process_code_desc
                                      else e.wks_desc 
                                      end wks_desc,a.process_code,a.defect_cell_qty
                               FROM defects a
                               left join config_defect_type b  on a.defect_type_id=b.defect_type_id
                               left join config_defect_group c  on b.defect_group_id=c.defect_group_id
                               left join config_workstation e on a.wks_id=e.wks_id
                               where a.serial_nbr='{EscapeSql(serial)}'  order by a.create_date desc";
            // Defects are returned newest first. The station label is the defect's own process
            // description when it is non-empty, and the workstation description otherwise.
            var badDataSource = _iDefectRepository.GetBySQL(badAppDataSql);
            showDataMode.badData = badDataSource;


            //获取QC目检记录
            string qcVisitAppDataSql = $@"select a.serial_nbr,a.schedule_nbr,a.serial_status,a.create_date,a.visit_type,a.operator,b.nickname,c.visit_type_desc,a.wks_id,a.exterior_grade
                                 from qc_visit a
                                 left join mes_auth.dbo.df_user b on a.operator = b.username
                                 left join df_wks_visit_type c on a.visit_type=c.visit_type	
                                 where a.serial_nbr = '{EscapeSql(serial)}' ";
            // The QC visit query has no ORDER BY, so the database decides the row order.
            var qcVisitDataSource = _qcVisitRepository.GetBySQL(qcVisitAppDataSql);
            showDataMode.qcVisitData = qcVisitDataSource;

            // Starting from assembly_status means a row comes back whenever the module exists,
            // even with no EL record. In that case the el columns are null. Only EL records at
            // process JXH are joined, and the descending date order puts the latest one first.
            string elSql = $@"SELECT top 1 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr
                FROM assembly_status b 
                left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code='JXH'
                left join pack_pallets c on b.pallet_nbr=c.pallet_nbr where b.serial_nbr= '{EscapeSql(serial)}' order by a.wks_visit_date desc";
            // elData is null only when the serial has no assembly_status row at all.
            dynamic elData = _assemblyStatusRepository.GetAssemblyStatusBySql(elSql).FirstOrDefault();
            showDataMode.elData = elData;
            if (elData != null)
            {
                // el_path may be null when no JXH EL record matched.
                showDataMode.picUrl = elData.el_path;
            }

            //获取固化时间
            DateTime moduleTime = new DateTime();
            // Only the first status row supplies the module time. Both times stay at the default
            // DateTime when a value is missing.
            dynamic firstRow = dataSource.FirstOrDefault();
            if (firstRow?.wks_visit_date != null)
            {
                moduleTime = firstRow.wks_visit_date;
            }
            DateTime elTime = new DateTime();
            if (elData?.wks_visit_date != null)
            {
                elTime = elData.wks_visit_date;
            }
            string curingTime = string.Empty;

            // A default DateTime has year 1 and fails this check, so curingTime is set only when
            // both times were found. Otherwise it keeps the model's initial value.
            if (moduleTime.Year > 2000 && elTime.Year > 2000)
            {
                // The span is module time minus EL time. If the module time is earlier, every
                // component is negative, nothing is appended and an empty string is stored.
                TimeSpan ts = moduleTime.Subtract(elTime);

                // Only positive components are written. For example, 2 days 3 hours 5 minutes
                // gives 2天3小时5分钟, with no seconds part.
                if (ts.Days > 0)
                {
                    curingTime += ts.Days.ToString() + "天";
                }
                if (ts.Hours > 0)
                {
                    curingTime += ts.Hours.ToString() + "小时";
                }
                if (ts.Minutes > 0)
                {
                    curingTime += ts.Minutes.ToString() + "分钟";
                }
                if (ts.Seconds > 0)
                {
                    curingTime += ts.Seconds.ToString() + "秒";
                }

                // The total in minutes is appended only when the minutes component is positive.
                // Continuing the example, it adds (3065.000分钟), from 2880 + 180 + 5. An interval
                // of exactly 2 days 3 hours gets no total.
                if (ts.Minutes > 0)
                {
                    curingTime += "(" + ts.TotalMinutes.ToString("F3") + "分钟)";
                }
                showDataMode.curingTime = curingTime;
            }
            // Takes the product's cell count for the module's work order and its column and row
            // layout. Both layout values default to '0' when no layout row matches.
            string classSql = $@"SELECT A.cell_qty,A.CellColumn,A.CellRow
                    FROM
                    (
                    SELECT top 1 
                    --a.serial_nbr,a.workorder,a.schedule_nbr,a.product_code,a.serial_status,c.descriptions serial_status_desc,
                    --a.exterior_grade,a.process_idx,a.process_code,b.wks_id,b.wks_visit_date,b.aiid,d.customer,a.pallet_nbr,a.el_grade,a.final_grade,
                    f.cell_qty
                    ,isnull(e.[CellColumn],'0') CellColumn,isnull(e.[CellRow],'0') CellRow
                    --,d.Nameplate_Code,g.source_desc Mod_Color
                    FROM mes_main.dbo.assembly_status a
                    --left join mes_main.dbo.df_serial_status c on a.serial_status=c.serial_status
                    left join mes_main.dbo.wo_mfg d on d.workorder = a.workorder 
                    left join mes_main.dbo.config_products f on f.product_code = d.product_code
                    --left join mes_main.dbo.trace_workstation_visit b  on a.serial_nbr=b.serial_nbr
                    left join mes_main.dbo.[config_Cell_qty] e on f.cell_qty=e.cell_qty
                    --left join mes_main.dbo.df_source g on g.source_group_name='MOD_COLOR' AND d.mod_color=g.source_value
                    where a.serial_nbr='{EscapeSql(serial)}') A";
            var stationData = _assemblyStatusRepository.GetAssemblyStatusBySql(classSql);
            showDataMode.stationData = stationData;
            return showDataMode;
        }


        /// <summary>
        /// 获取模组电池片工位显示模式
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        public ShowDataMode GetCellDataToShow(string serial)
        {
            // Only stationData is set, and every other part of the model keeps its default.
            var showDataMode = new ShowDataMode();
            string classSql = $@"SELECT A.cell_qty,A.CellColumn,A.CellRow
                    FROM
                    (
                    SELECT top 1 
                    --a.serial_nbr,a.workorder,a.schedule_nbr,a.product_code,a.serial_status,c.descriptions serial_status_desc,
                    --a.exterior_grade,a.process_idx,a.process_code,b.wks_id,b.wks_visit_date,b.aiid,d.customer,a.pallet_nbr,a.el_grade,a.final_grade,
                    f.cell_qty
                    ,isnull(e.[CellColumn],'0') CellColumn,isnull(e.[CellRow],'0') CellRow
                    --,d.Nameplate_Code,g.source_desc Mod_Color
                    FROM mes_main.dbo.assembly_status a
                    --left join mes_main.dbo.df_serial_status c on a.serial_status=c.serial_status
                    left join mes_main.dbo.wo_mfg d on d.workorder = a.workorder 
                    left join mes_main.dbo.config_products f on f.product_code = d.product_code
                    --left join mes_main.dbo.trace_workstation_visit b  on a.serial_nbr=b.serial_nbr
                    left join mes_main.dbo.[config_Cell_qty] e on f.cell_qty=e.cell_qty
                    --left join mes_main.dbo.df_source g on g.source_group_name='MOD_COLOR' AND d.mod_color=g.source_value
                    where a.serial_nbr='{EscapeSql(serial)}') A";
            var stationData = _assemblyStatusRepository.GetAssemblyStatusBySql(classSql);
            showDataMode.stationData = stationData;
            return showDataMode;
        }





        /// <summary>
        /// 检查电流是否符合标准
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        public string CheckCurrent(string serial)
        {
            // The current range comes from NormalGear rows of type NormalCurrentGear that match
            // both the module's current grade and its work order.
            string data = $@" SELECT  a.power_grade v_power_grade, a.current_grade v_current_grade,e.[Min],e.[Max]
                        FROM [dbo].[assembly_status] a 
			            left join  [dbo].[wo_mfg] b on a.workorder=b.workorder 
			             LEFT JOIN mes_main.dbo.NormalGear e ON e.Type='NormalCurrentGear' AND e.Gear=a.current_grade  and e.WorkOrder=a.workorder
			            WHERE a.serial_nbr = '{EscapeSql(serial)}'";


            // The raw rows are read through GetBySQL rather than GetAssemblyStatusBySql, then
            // mapped into CurrentMode.
            var dataSource = _assemblyStatusRepository.GetBySQL(data);

            BaseService<CurrentMode> bs = new BaseService<CurrentMode>();

            // Only the first mapped row is used, so the result is null when the serial is unknown.
            var dto = bs.ConvertDynamicToDto(dataSource).FirstOrDefault();

            // An empty string means there is nothing to check: no module row, or an empty current
            // grade or power grade.
            if (dto == null || string.IsNullOrEmpty(dto.v_current_grade) || string.IsNullOrEmpty(dto.v_power_grade))
                return "";

            // A missing range gives null Min or Max, and a Max of zero is also treated as no
            // range. Both cases fall through to the empty result.
            if (dto != null && dto.Max != 0 && dto.Min != null && dto.Max != null)
            {
                // Each bound is rounded to two decimals with Math.Round's default to-even midpoint
                // rule. For example, Min 9.874 and Max 10.126 give 9.87A～10.13A.
                string _value = $@"{Math.Round(dto.Min.Value,2).ToString()}A～{Math.Round(dto.Max.Value,2).ToString()}A";

                // The fields are current grade, range, serial and power grade, in that order.
                return $@"{dto.v_current_grade},{_value},{serial},{dto.v_power_grade}";
            }

            return "";
        }
    }
}
