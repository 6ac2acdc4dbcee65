/*
 * Serves quality-inspection lookups and actions for one module serial number. Each method builds
 * SQL text and passes it to the assembly-status repository, using GetBySQL for reads and
 * ExecuteSql for writes. Every caller-supplied value first goes through EscapeSql and is spliced
 * into a single-quoted literal, so all queries share that quoting rule. Defect lookups chain by
 * ID: group IDs from searchBigBad select types in searchSmallBad, and those type IDs go into
 * addBadnesss. holds and Release each change the module status and append a qc_visit row in one
 * batch.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Entity;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Inspection
{
    /// <summary>
    /// Holds no state of its own besides the logger and repository, so every method stands alone
    /// and sends its own SQL batch.
    /// </summary>
    public class QualityPDAService : IQualityPDAService
    {
        private ILogger<QualityPDAService> _logger;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;//车间组件条码申请和检索数据表

        public QualityPDAService(
            ILogger<QualityPDAService> logger,
            IUnitOfWork unitOfWork,
            IAssemblyStatusRepository assemblyStatusRepository
           )
        {
            _logger = logger;
            _assemblyStatusRepository = assemblyStatusRepository;
        }

        /// <summary>
        /// Converts any value, including dynamic members, to text and doubles each single quote so
        /// the text stays inside a quoted SQL literal: O'Brien becomes O''Brien. Because the object
        /// overload of Convert.ToString is used, a null value becomes an empty string, so the SQL
        /// receives '' rather than NULL.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return Convert.ToString(value)?.Replace("'", "''");
        }

        /// <summary>
        /// Returns the status label, customer, grades and work order for one serial; an unknown
        /// serial gives an empty list.
        /// </summary>
        public List<object> ModuleInfo(string serial)
        {
            serial = EscapeSql(serial);
            // The CASE maps the five status letters G, H, P, R and S to display labels; any other
            // code gives NULL in the descriptions column. The workorder join is a left join, so a
            // module without a matching wo_mfg row still returns with a NULL OEMcustomer.
            string sql = @"
                        select 
                        case
                        when a.serial_status = 'G' then '合格'
                        when a.serial_status = 'H' then '扣留'
                        when a.serial_status = 'P' then '待返'
                        when a.serial_status = 'R' then '已返'
                        when a.serial_status = 'S' then '报废'
                        end descriptions
                        ,c.OEMcustomer
                        ,a.exterior_grade,a.el_grade,a.final_grade
                        ,a.workorder,a.serial_nbr
                        from [mes_main].[dbo].[assembly_status] a
                        left join [mes_main].[dbo].[df_serial_status] b
                        on a.serial_status = b.serial_status
                        left join [mes_main].[dbo].[wo_mfg] c
                        on a.workorder = c.workorder
                        where serial_nbr = '" + serial + "'";
            return _assemblyStatusRepository.GetBySQL(sql);
        }
        /// <summary>
        /// Same lookup as ModuleInfo, but the result also holds area, sales order, pallet and
        /// current station. Its column names are the Chinese aliases, and callers read the row keys
        /// by those names.
        /// </summary>
        public List<object> ModuleInfoTwo(string serial)
        {
            serial = EscapeSql(serial);
            // ISNULL turns a missing pallet number into an empty string. Every join is a left
            // join, so missing area or process configuration yields NULL descriptions rather than
            // dropping the row.
            string sql = @"
                        select a.serial_nbr 组件序列号,c.descriptions 车间, b.sale_order 订单号,b.workorder 工单号
                        ,ISNULL(a.pallet_nbr,'') 托盘号
                        ,case
                        when a.serial_status = 'G' then '合格'
                        when a.serial_status = 'H' then '扣留'
                        when a.serial_status = 'P' then '待返'
                        when a.serial_status = 'R' then '已返'
                        when a.serial_status = 'S' then '报废'
                        end 组件状态
                        ,d.descriptions 当前站点
                        ,a.exterior_grade 组件等级
                        ,a.el_grade EL等级
                        ,a.final_grade 最终等级
                        FROM [mes_main].[dbo].[assembly_status] a
                        left join mes_main.dbo.wo_mfg b
                        on a.workorder = b.workorder
                        left join mes_main.dbo.df_areas c
                        on b.area_code = c.area_code
                        left join mes_main.dbo.df_processes d
                        on a.process_code = d.process_code
                        where serial_nbr = '" + serial + "'";
            return _assemblyStatusRepository.GetBySQL(sql);
        }
        /// <summary>
        /// Gathers the IV test record for a serial together with the latest visit at each
        /// inspection and process step, the defect lists per step and the HEL image location. It
        /// then adds an el_http_url key to each row.
        /// </summary>
        public List<object> IvElInfo(string serial)
        {
            serial = EscapeSql(serial);
            // Each derived table (QEL, HEL, CY, QJ, HJ, DC, ZK) keeps only the newest visit for
            // one process code, via TOP 1 with ORDER BY wks_visit_date DESC, and is pre-filtered
            // by serial, so each joins at most one row. Each defect subquery uses FOR XML PATH('')
            // to join that step's defects into one string: two defects A and B become "[A];[B];".
            // Rows come from the iv table, so a serial with no IV record returns an empty list.
            // Several iv rows give several result rows. The FTPSetting row or rows with Sort HEL
            // are attached to every row.
            string sql = @"select a.serial_nbr,a.wks_id as ivwks,CONVERT(varchar(100),a.wks_visit_date, 120) as ivtime,a.pmax,a.voc,a.isc,a.ff,a.vpm,a.ipm,a.operator as ivop
		                        ,ab.power_grade,ab.current_grade,ab.final_grade,ab.exterior_grade,ab.workorder
		                        ,QEL.wks_visit_date as QELtime,QEL.operator as QELoperator,QEL.wks_desc as QELwks
		                        ,HEL.wks_visit_date as eltime,ab.el_grade,HEL.el_path,HEL.operator as HELoperator,HEL.wks_desc as HELwks
		                        ,CY.wks_visit_date as CYtime,CY.operator as CYoperator,CY.wks_desc as CYwks
		                        ,QJ.wks_visit_date as QJtime,QJ.operator as QJoperator,QJ.wks_desc as QJwks,ps.Position as cyposition
		                        ,c.Address,c.Account,c.Password,c.Port,c.Sort,HJ.wks_desc as hjwks,HJ.wks_visit_date as hjtime,HJ.operator as hjop,
                                DC.wks_desc as dcwks,DC.wks_visit_date as dctime,DC.operator as dcop,ZK.wks_desc as zkwks,ZK.wks_visit_date as zktime,ZK.operator as zkop
                                ,(SELECT STUFF((SELECT  '[' + a.defect_type_desc + '];' 
					                    FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
						                left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id
						                left join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id
						                where t.defect_type_id is not null and  serial_nbr='" + serial + @"' and w.process_code='HEL') a  FOR  XML PATH('')  ), 1,0, '')) AS HELBad,
					            (SELECT STUFF((SELECT  '[' + a.defect_position + '];' 
							            FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
								        left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id
								        left join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id
						                 where t.defect_type_id is not null and  serial_nbr= '" + serial + @"' and w.process_code='HEL') a  FOR  XML PATH('')  ), 1,0, '')) AS HELBadPosition,
                                (SELECT STUFF((SELECT  '[' + a.defect_type_desc + '];' 
					                    FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
						                left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id
						                left join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id
						                where t.defect_type_id is not null and  serial_nbr='" + serial + @"' and w.process_code='QEL') a  FOR  XML PATH('')  ), 1,0, '')) AS QELBad,
					            (SELECT STUFF((SELECT  '[' + a.defect_position + '];' 
							            FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
								        left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id
								        left join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id
						                 where t.defect_type_id is not null and  serial_nbr= '" + serial + @"' and w.process_code='QEL') a  FOR  XML PATH('')  ), 1,0, '')) AS QELBadPosition,
					            (SELECT STUFF((SELECT  '[' + a.defect_type_desc + '];' 
					                    FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
						                left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id
						                left join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id
						                where t.defect_type_id is not null and  serial_nbr='" + serial + @"' and w.process_code='N60') a  FOR  XML PATH('')  ), 1,0, '')) AS QJBad,
					            (SELECT STUFF((SELECT  '[' + a.defect_position + '];' 
							            FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
								        left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id
								        left join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id
						                 where t.defect_type_id is not null and  serial_nbr= '" + serial + @"' and w.process_code='N60') a  FOR  XML PATH('')  ), 1,0, '')) AS QJBadPosition,
					            (SELECT STUFF((SELECT  '[' + a.defect_type_desc + '];' 
					                    FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
						                left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id
						                left join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id
						                where t.defect_type_id is not null and  serial_nbr='" + serial + @"' and w.process_code='N40') a  FOR  XML PATH('')  ), 1,0, '')) AS CYBad,
					            (SELECT STUFF((SELECT  '[' + a.defect_position + '];' 
							            FROM(select  def.defect_position,t.defect_type_desc from [mes_main].[dbo].defects def
								        left join [mes_main].[dbo].config_defect_type t on t.defect_type_id=def.defect_type_id
								        left join [mes_main].[dbo].config_workstation w on w.wks_id=def.wks_id
						                 where t.defect_type_id is not null and  serial_nbr= '" + serial + @"' and w.process_code='N40') a  FOR  XML PATH('')  ), 1,0, '')) AS CYBadPosition
                                from mes_level2_iface.dbo.iv a
				                left join mes_main.dbo.assembly_status ab on ab.serial_nbr = a.serial_nbr
				                left join mes_main.dbo.FTPSetting c on c.Sort = 'HEL'
				                LEFT JOIN
				                (
					                SELECT top 1 a.serial_nbr,CONVERT(varchar(100),a.wks_visit_date, 120) as wks_visit_date,a.wks_id,b.wks_desc,a.el_grade,wo.nickname as operator
					                FROM mes_level2_iface.dbo.el a
					                LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id
					                left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username
					                WHERE b.process_code='QEL' and a.serial_nbr='" + serial + @"'
					                ORDER BY a.wks_visit_date desc
				                ) QEL ON a.serial_nbr=QEL.serial_nbr
				                LEFT JOIN
				                (
					                SELECT top 1 a.serial_nbr,a.el_path,CONVERT(varchar(100),a.wks_visit_date, 120) as wks_visit_date,a.wks_id,b.wks_desc,a.el_grade,wo.nickname as operator
					                FROM mes_level2_iface.dbo.el a
					                LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id
					                left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username
					                WHERE b.process_code='HEL' and a.serial_nbr='" + serial + @"'
					                ORDER BY a.wks_visit_date desc
				                ) HEL ON a.serial_nbr=HEL.serial_nbr
				                LEFT JOIN 
				                (
					                SELECT top 1 a.serial_nbr,CONVERT(varchar(100),a.wks_visit_date, 120) as wks_visit_date,wo.nickname as operator,a.wks_id,b.wks_desc 
					                FROM mes_main.dbo.trace_workstation_visit a
					                LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id
					                left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username
					                WHERE b.process_code='N30'  AND a.serial_nbr='" + serial + @"'
					                ORDER BY a.wks_visit_date desc
				                ) CY ON A.serial_nbr=CY.serial_nbr
				                LEFT JOIN 
				                (
					                SELECT top 1 a.serial_nbr,CONVERT(varchar(100),a.wks_visit_date, 120) as wks_visit_date,wo.nickname as operator,a.wks_id,b.wks_desc 
					                FROM mes_main.dbo.trace_workstation_visit a
					                LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id
					                left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username
					                WHERE b.process_code='N60'  AND a.serial_nbr='" + serial + @"'
					                ORDER BY a.wks_visit_date desc
				                ) QJ ON A.serial_nbr=QJ.serial_nbr
                                 left join (
                          SELECT top 1 a.serial_nbr,CONVERT(varchar(100),a.wks_visit_date, 120) as wks_visit_date,wo.nickname as operator,a.wks_id,b.wks_desc 
					                FROM mes_main.dbo.trace_workstation_visit a
					                LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id
					                left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username
					                WHERE b.process_code='M10'  AND a.serial_nbr='" + serial + @"'
					                ORDER BY a.wks_visit_date desc
                           ) HJ
                         on HJ.serial_nbr = A.serial_nbr
                        left join (
                          SELECT top 1 a.serial_nbr,CONVERT(varchar(100),a.wks_visit_date, 120) as wks_visit_date,wo.nickname as operator,a.wks_id,b.wks_desc 
					                FROM mes_main.dbo.trace_workstation_visit a
					                LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id
					                left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username
					                WHERE b.process_code='M15'  AND a.serial_nbr='" + serial + @"'
					                ORDER BY a.wks_visit_date desc
                           ) DC
                         on DC.serial_nbr = A.serial_nbr
                         left join (
                          SELECT top 1 a.serial_nbr,CONVERT(varchar(100),a.wks_visit_date, 120) as wks_visit_date,wo.nickname as operator,a.wks_id,b.wks_desc 
					                FROM mes_main.dbo.trace_workstation_visit a
					                LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id=b.wks_id
					                left join [mes_auth].[dbo].[df_user] wo on a.operator=wo.username
					                WHERE b.process_code='M45'  AND a.serial_nbr='" + serial + @"'
					                ORDER BY a.wks_visit_date desc
                           ) ZK
                           on ZK.serial_nbr = A.serial_nbr
                         left join (
                          SELECT top 1 LotNumber,EquipmentCode,Position from mes_level2_iface.dbo.laminate where LotNumber='" + serial + @"'
                           ) ps
                           on ps.LotNumber = A.serial_nbr
                                where a.serial_nbr = '" + serial + @"' ";
            // Each row is expected to behave as a string-keyed dictionary, so it can be extended
            // with the computed URL below.
            List<object> info = _assemblyStatusRepository.GetBySQL(sql);

            foreach (var item in info)
            {
                // Rows that are not dictionaries are returned unchanged, without an el_http_url
                // key.
                IDictionary<string, object> dict = item as IDictionary<string, object>;
                if (dict != null)
                {
                    // A NULL el_path, for example when no HEL visit exists, converts to an empty
                    // string and takes the else branch.
                    var el_path = Convert.ToString(dict["el_path"]);
                    if (!string.IsNullOrEmpty(el_path))
                    {
                        try
                        {
                            // StorageService turns the stored HEL path into an HTTP address. Any
                            // exception it throws is caught, so one bad path cannot fail the whole
                            // lookup.
                            dict["el_http_url"] = StorageService.GetImageHttpUrl("HEL", el_path);
                        }
                        catch (Exception ex)
                        {
                            // 记录日志并回退到空字符串，避免前端报空/异常
                            _logger.LogError(ex, "GetImageHttpUrl 失败: process_code=HEL, el_path={0}", el_path);
                            dict["el_http_url"] = "";
                        }
                    }
                    else
                    {
                        // The key is always written, even when there is no path, so every
                        // dictionary row carries el_http_url.
                        dict["el_http_url"] = "";
                    }
                }
            }

            return info;
        }
        /// <summary>
        /// Puts a module on hold and logs the action. The serial argument selects the
        /// assembly_status row to update, while the qc_visit row takes its serial from info.module.
        /// The two should match, or the hold and its record describe different modules.
        /// </summary>
        public int holds(string serial, dynamic info)
        {
            serial = EscapeSql(serial);
            // Both statements go out as one batch. The status is set to H unconditionally,
            // whatever the current status. info must expose module, workorder, serial_status,
            // create_time, visit_type and wks_id; a missing member fails at runtime through
            // dynamic binding before any SQL is sent.
            string sql = @"
                        --生码表更新扣留状态
                        update [mes_main].[dbo].[assembly_status] set serial_status = 'H' where serial_nbr = '" + serial + @"';
                        --qc表插入扣留记录
                        insert into [mes_main].[dbo].[qc_visit] (serial_nbr,schedule_nbr,serial_status,create_date,visit_type,wks_id) values ('" + EscapeSql(info.module) + @"','"
                        + EscapeSql(info.workorder) + @"','"
                        + EscapeSql(info.serial_status) + @"','"
                        + EscapeSql(info.create_time) + @"','"
                        + EscapeSql(info.visit_type) + @"','"
                        + EscapeSql(info.wks_id) + @"')";
            // Returns whatever ExecuteSql reports for the whole batch.
            return _assemblyStatusRepository.ExecuteSql(sql);
        }

        /// <summary>
        /// Lists active defect groups as value/text pairs. The value is the group ID that
        /// searchSmallBad filters on.
        /// </summary>
        public List<object> searchBigBad()
        {
            string sql = @"select defect_group_id value,defect_group_desc text
							from [mes_main].[dbo].[config_defect_group]
							where active_flag = '1'";
            return _assemblyStatusRepository.GetBySQL(sql);
        }
        /// <summary>
        /// Lists active defect types in one group as value/text pairs. An unknown or empty group ID
        /// gives an empty list.
        /// </summary>
        public List<object> searchSmallBad(string BigBad)
        {
            BigBad = EscapeSql(BigBad);
            string sql = @"
                SELECT [defect_type_id] value
                ,[defect_type_desc] text
                FROM [mes_main].[dbo].[config_defect_type]
                where active_flag = '1' and defect_group_id = '" + BigBad + @"'";
            return _assemblyStatusRepository.GetBySQL(sql);
        }

        /// <summary>
        /// Records one defect against a module. defect_type_id is expected to be a value returned
        /// by searchSmallBad, and each of the eleven dynamic members is required and sent as quoted
        /// text.
        /// </summary>
        public int addBadnesss(dynamic defectInfo)
        {
            // All values, including defect_cell_qty, are written as quoted strings, so SQL Server
            // converts them to the column types. Text that cannot convert fails the insert.
            string sql = @"insert into [mes_main].[dbo].[defects] (serial_nbr,wks_id,create_date,defect_type_id,remark,defect_position,according_std,operator,
                           process_code,process_code_desc,defect_cell_qty) values ('" + EscapeSql(defectInfo.module) + @"','"
                        + EscapeSql(defectInfo.wks_id) + @"','"
                        + EscapeSql(defectInfo.create_time) + @"','"
                        + EscapeSql(defectInfo.defect_type_id) + @"','"
                        + EscapeSql(defectInfo.remark) + @"','"
                        + EscapeSql(defectInfo.position) + @"','"
                        + EscapeSql(defectInfo.accordstd) + @"','"
                        + EscapeSql(defectInfo.operators) + @"','"
                        + EscapeSql(defectInfo.process_code) + @"','"
                        + EscapeSql(defectInfo.process_code_desc) + @"','"
                        + EscapeSql(defectInfo.defect_cell_qty) + @"')";
            return _assemblyStatusRepository.ExecuteSql(sql);
        }

        /// <summary>
        /// Returns the QC history of a serial. id is a 1-based sequence in create_date order, and
        /// rows with the same date get an arbitrary relative order.
        /// </summary>
        public List<object> QCrecord(string serial)
        {
            serial = EscapeSql(serial);
            string sql = @"
                          select ROW_NUMBER() OVER(ORDER BY create_date) id,create_date,serial_status,operator
                          from [mes_main].[dbo].[qc_visit]
                          where serial_nbr = '" + serial + @"'";
            return _assemblyStatusRepository.GetBySQL(sql);
        }
        /// <summary>
        /// Returns the defects logged for a serial, numbered by create_date. Left joins keep
        /// defects whose type or group configuration is missing, with NULL descriptions.
        /// </summary>
        public List<object> DefectRecord(string serial)
        {
            serial = EscapeSql(serial);
            // The group comes through the defect type, so a type with no group_id still appears
            // but with a NULL group description.
            string sql = @" select ROW_NUMBER() OVER(ORDER BY create_date) id,a.wks_id,c.defect_group_desc,b.defect_type_desc,a.defect_position
							from [mes_main].[dbo].[defects] a
							left join mes_main.dbo.config_defect_type b
							on a.defect_type_id = b.defect_type_id
							left join mes_main.dbo.config_defect_group c
							on b.defect_group_id = c.defect_group_id
							where serial_nbr = '" + serial + @"'";
            return _assemblyStatusRepository.GetBySQL(sql);
        }

        /// <summary>
        /// Offers the exterior grades configured for the customer of the serial's work order, as
        /// value/text pairs. DISTINCT removes duplicates, because config_finalgrade holds one row
        /// per combination of grades. A serial with no matching configuration returns a single row
        /// with NULL grades.
        /// </summary>
        public List<object> ExteriorGrade(string serial)
        {
            serial = EscapeSql(serial);
            string sql = @"
                  select distinct c.exterior_grade text,c.exterior_grade value
                  from [mes_main].[dbo].[assembly_status] a
                  left join mes_main.dbo.wo_mfg b
                  on a.workorder = b.workorder
                  left join mes_main.dbo.config_finalgrade c
                  on b.customer = c.customer
                  where a.serial_nbr = '" + serial + @"'";
            return _assemblyStatusRepository.GetBySQL(sql);
        }

        /// <summary>
        /// Looks up the final grade for a module given a chosen exterior grade. The exterior grades
        /// offered by ExteriorGrade are the candidates for this parameter.
        /// </summary>
        public List<object> JudgeFinalGrade(string serial, string exteriorGrade)
        {
            serial = EscapeSql(serial);
            exteriorGrade = EscapeSql(exteriorGrade);
            // The configuration row must match the module's stored el_grade, its work order's
            // customer and the given exterior grade. Because the WHERE clause tests
            // c.exterior_grade, an unmatched left join drops the row, so no match returns an empty
            // list.
            string sql = @"
                      select c.final_grade
                      from [mes_main].[dbo].[assembly_status] a
                      left join mes_main.dbo.wo_mfg b
                      on a.workorder = b.workorder
                      left join mes_main.dbo.config_finalgrade c
					  on c.el_grade = a.el_grade and c.customer = b.customer
					  where a.serial_nbr = '" + serial + @"' and c.exterior_grade = '" + exteriorGrade + "'";
            return _assemblyStatusRepository.GetBySQL(sql);
        }

        /// <summary>
        /// Releases a held module: it sets the status to G, stores the chosen exterior and final
        /// grades and appends a qc_visit record. The final grade would normally come from
        /// JudgeFinalGrade.
        /// </summary>
        public int Release(string serial, dynamic info)
        {
            serial = EscapeSql(serial);
            // The status update uses the serial argument, but the grade update and the insert use
            // info.module. Both must name the same module, or the status and grades change on
            // different rows. info needs exteriorGrade, finalGrade, module, workorder,
            // serial_status, create_time, visit_type and wks_id.
            string sql = @"
                        --更新生码表
                        update [mes_main].[dbo].[assembly_status] set serial_status = 'G'
                        where serial_nbr = '" + serial + @"';
                        --更新外观等级和最终等级
                        update [mes_main].[dbo].[assembly_status] set exterior_grade = '" + EscapeSql(info.exteriorGrade) + @"', final_grade = '" + EscapeSql(info.finalGrade) + @"'
                        where serial_nbr = '" + EscapeSql(info.module) + @"';
                        --qc表插入释放数据
                        insert into [mes_main].[dbo].[qc_visit] (serial_nbr,schedule_nbr,serial_status,create_date,visit_type,wks_id,exterior_grade) values ('" + EscapeSql(info.module) + @"','"
                        + EscapeSql(info.workorder) + @"','"
                        + EscapeSql(info.serial_status) + @"','"
                        + EscapeSql(info.create_time) + @"','"
                        + EscapeSql(info.visit_type) + @"','"
                        + EscapeSql(info.wks_id) + @"','" + EscapeSql(info.exteriorGrade) + "')";
            // All three statements run as one batch through ExecuteSql, and its result is returned
            // unchanged.
            return _assemblyStatusRepository.ExecuteSql(sql);
        }
    }

}
