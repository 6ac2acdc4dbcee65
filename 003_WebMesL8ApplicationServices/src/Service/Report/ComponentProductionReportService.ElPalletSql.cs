/*
 * Builds SQL Server query text that looks up EL test records (grade, image path, station, visit
 * time, process code) for assemblies, chosen by a workorder list, a pallet list, one serial or one
 * pallet. Each public method follows the same path. It returns an empty string when no filter is
 * given, appends filter fragments to a condition that follows a 'where 1=1', then picks one
 * template by isDelegate, elSource and the process code. Delegate templates read oem_assemblies;
 * the others read assembly_status and pack_pallets joined to el or el_hist. The Multiple variants
 * accept several process codes and match them with an IN list. The methods keep no shared state,
 * and an empty result means either no filter or an unrecognised elSource.
 */
using System;
using System.Linq;
using WebMes_L8.Application.Services.IService.IReport;

namespace WebMes_L8.Application.Services.Service.Report
{
    public partial class ComponentProductionReportService : IComponentProductionReportService
    {
        /// <summary>
        /// 根据工单去拼接sql条件
        /// </summary>
        /// <param name="inputSerials"></param>
        /// <param name="elSource"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public static string GetWorkorder(bool isDelegate, string inputSerials, string elSource, string startTime, string endTime, string wksId, ref string elType)
        {
            // Collects filter fragments. Each fragment starts with 'and', so the whole string can
            // be dropped straight after the 'where 1=1' in every template below.
            string condition = string.Empty;
            string sql = string.Empty;

            // With no workorder, no times and no station there is nothing to filter on, so an
            // empty string is returned and elType is left untouched. Giving only one of startTime
            // or endTime still passes this check, but no time filter is added below.
            if (string.IsNullOrEmpty(inputSerials) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputSerials))
            {
                // Turns a comma list into OR-ed equality tests. For example, "W1, W2" becomes
                // b.workorder ='W1' or b.workorder ='W2', with each value passed through
                // EscapeSqlLiteral.
                condition = BuildOrEquals("b.workorder", inputSerials);
                // The parentheses keep the OR terms from binding with the 'and' terms appended
                // after them. Without them, a later time or station filter would only apply to the
                // last workorder.
                condition = $"and ( {condition})";
            }
            // The time range is added only when both ends are present. It is half-open: rows at
            // startTime are included and rows at endTime are not. Both values go in as quoted
            // literals, so their format is left to SQL Server's conversion.
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                condition = condition + $" and a.wks_visit_date >='{EscapeSqlLiteral(startTime)}' and a.wks_visit_date < '{EscapeSqlLiteral(endTime)}'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                // The station filter refers to alias a, the EL row. On paths where el is
                // left-joined, setting it also removes assemblies that have no EL data.
                condition = condition + $"and a.wks_id = '{EscapeSqlLiteral(wksId)}'";
            }
            // Always appended, so the condition is never empty from here on. The test b.serial_nbr
            // <> '' is not true for NULL, so EL rows with no matching assembly record are dropped
            // as well as blank serials.
            condition += $"and b.serial_nbr <> ''";
            // Branch order matters: isDelegate wins over elSource. elSource is compared after
            // ToLower, so it must not be null when isDelegate is false. An elSource other than el
            // or el_hist leaves sql empty.
            if (isDelegate)
            {
                // The delegate path starts from oem_assemblies, so an assembly can appear even
                // without EL data. The process code sits in the join condition and container_nbr
                // is a literal empty string. ROW_NUMBER per serial, ordered by visit date
                // descending, keeps one row per serial, the latest visit.
                sql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                                        FROM(
                                        	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,b.workorder,
                                        	ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                        	FROM mes_main.dbo.oem_assemblies b 
                                        	left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code='{EscapeSqlLiteral(elType)}'
                                        	left join mes_main.dbo.oem_pallets c on b.pallet_nbr=c.pallet_nbr where  1=1  {condition}  )A WHERE A.rownums=1";
            }
            else if (elSource.ToLower() == "el" && elType != "BZHEL")
            {
                // Reads the current el table for one process code. Partitioning by serial with
                // newest visit first and keeping rownums=1 returns only each serial's most recent
                // EL record. Because the query is driven from el, serials without EL data never
                // appear.
                sql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                                     FROM(
                                     	SELECT a.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder,
                                     	ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                     	FROM mes_level2_iface.dbo.el a 
                                     	left join mes_main.dbo.assembly_status b  on a.serial_nbr=b.serial_nbr
                                     	left join mes_main.dbo.pack_pallets c on b.pallet_nbr=c.pallet_nbr where 1=1  {condition}  and a.process_code='{EscapeSqlLiteral(elType)}'
                                     )A  WHERE A.rownums=1";
            }
            else if (elSource.ToLower() == "el" && elType == "BZHEL")
            {
                // BZHEL reads el_hist instead of el, with the same newest-per-serial rule. It
                // matches process_code against the value still held in elType, which is BZHEL at
                // this point.
                sql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                                      FROM(
	                                      SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder,
	                                      ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
	                                      FROM mes_level2_iface.dbo.el_hist a
	                                      left join  mes_main.dbo.assembly_status b  on a.serial_nbr=b.serial_nbr	                   
	                                      left join  mes_main.dbo.pack_pallets c  on b.pallet_nbr=c.pallet_nbr
	                                      where 1=1  {condition}  and a.process_code='{EscapeSqlLiteral(elType)}'
                                      )A
                                      WHERE A.rownums=1";
                // This value goes back to the caller through ref only after the SQL text has been
                // built. The caller therefore sees HEL, while the query still filters on BZHEL.
                // The other branches leave elType as it was passed.
                elType = "HEL";
            }
            else if (elSource.ToLower() == "el_hist")
            {
                // The history source has no rownums filter. Every matching el_hist row is
                // returned, so a serial appears once per recorded visit for that process.
                sql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                                    FROM(
                                    	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder,
                                    	ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                    	FROM  mes_level2_iface.dbo.el_hist a 
                                    	left join mes_main.dbo.assembly_status b  on a.serial_nbr=b.serial_nbr
                                    	left join mes_main.dbo.pack_pallets c on b.pallet_nbr=c.pallet_nbr
                                    	where  1=1  {condition}  and a.process_code='{EscapeSqlLiteral(elType)}'  )A";
            }
            // Empty when no branch matched.
            return sql;

        }

        /// <summary>
        /// 支持多工序
        /// </summary>
        /// <param name="inputSerials"></param>
        /// <param name="elSource"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public static string GetWorkorderMultiple(bool isDelegate, string inputSerials, string elSource, string startTime, string endTime, string wksId, ref string[] elType)
        {
            string condition = string.Empty;
            string sql = string.Empty;
            // Joins the escaped codes with ',' so the quotes in the template complete the list.
            // For example, {"AEL","BEL"} gives AEL','BEL, which becomes in ('AEL','BEL'). This
            // runs before the empty-filter check, so a null array throws even when "" would
            // otherwise be returned. An empty array produces in ('').
            string elTypeImplode = string.Join("','", elType.Select(t => EscapeSqlLiteral(t))); //将elType数组转换为以逗号隔开的字符串
            // Same early exit and the same condition building as GetWorkorder.
            if (string.IsNullOrEmpty(inputSerials) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputSerials))
            {
                condition = BuildOrEquals("b.workorder", inputSerials);
                condition = $"and ( {condition})";
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                condition = condition + $" and a.wks_visit_date >='{EscapeSqlLiteral(startTime)}' and a.wks_visit_date < '{EscapeSqlLiteral(endTime)}'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                condition = condition + $"and a.wks_id = '{EscapeSqlLiteral(wksId)}'";
            }
            condition += $"and b.serial_nbr <> ''";
            if (isDelegate)
            {
                // The partition is still by serial alone. With several codes, one row per serial
                // is kept, taken from whichever listed process was visited most recently.
                sql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                                        FROM(
                                        	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,b.workorder,
                                        	ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                        	FROM mes_main.dbo.oem_assemblies b 
                                        	left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code in ('{elTypeImplode}')
                                        	left join mes_main.dbo.oem_pallets c on b.pallet_nbr=c.pallet_nbr where  1=1  {condition}  )A WHERE A.rownums=1";
            }
            else if (elSource.ToLower() == "el")
            {
                // Partitioning by process_code and serial keeps the newest record of each listed
                // process for each serial. One serial can therefore yield as many rows as it has
                // matching codes.
                sql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                                     FROM(
                                     	SELECT a.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder,
                                     	ROW_NUMBER() OVER(PARTITION BY a.process_code,a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                     	FROM mes_level2_iface.dbo.el a 
                                     	left join mes_main.dbo.assembly_status b  on a.serial_nbr=b.serial_nbr
                                     	left join mes_main.dbo.pack_pallets c on b.pallet_nbr=c.pallet_nbr where 1=1  {condition}  and a.process_code in ('{elTypeImplode}')
                                     )A  WHERE A.rownums=1";
            }
            else if (elSource.ToLower() == "el_hist")
            {
                // All matching history rows for all listed codes are returned. There is no BZHEL
                // special case here, and the ref array is never reassigned.
                sql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                                    FROM(
                                    	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder,
                                    	ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                    	FROM  mes_level2_iface.dbo.el_hist a 
                                    	left join mes_main.dbo.assembly_status b  on a.serial_nbr=b.serial_nbr
                                    	left join mes_main.dbo.pack_pallets c on b.pallet_nbr=c.pallet_nbr
                                    	where  1=1  {condition}  and a.process_code in ('{elTypeImplode}')  )A";
            }
            return sql;
        }



        /// <summary>
        /// 根据托盘去拼接条件
        /// </summary>
        /// <param name="inputPallet"></param>
        /// <param name="elSource"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public static string GetPallet(bool isDelegate, string inputPallet, string elSource, string startTime, string endTime, string wksId, ref string elType)
        {
            //拼接条件
            string condition = string.Empty;
            // Unlike the workorder builders, no b.serial_nbr <> '' term is added anywhere in this
            // method.
            string sql = string.Empty;
            // Same early exit as the workorder builder, keyed on the pallet list instead of
            // workorders.
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputPallet))
            {
                // The pallet list is split like workorders. For example, "P1,P2" gives
                // b.pallet_nbr ='P1' or b.pallet_nbr ='P2' inside the parentheses added next.
                condition = BuildOrEquals("b.pallet_nbr", inputPallet);
                condition = $"and ( {condition})";
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                condition = condition + $" and a.wks_visit_date >='{EscapeSqlLiteral(startTime)}' and a.wks_visit_date < '{EscapeSqlLiteral(endTime)}'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                condition = condition + $"and a.wks_id = '{EscapeSqlLiteral(wksId)}'";
            }
            // Only the delegate branch ignores elType. The other branches use it in the el or
            // el_hist join.
            if (isDelegate)
            {
                // The delegate pallet query joins el on serial only, so the newest EL record of
                // any process wins per serial. The inner join to oem_pallets drops assemblies
                // whose pallet has no pallet row. That table is named by schema only, so it
                // resolves in the connection's current database.
                sql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                         FROM (
                         	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,
                         	ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                         	FROM mes_main.dbo.oem_assemblies b
                         	inner join dbo.oem_pallets c on b.pallet_nbr=c.pallet_nbr
                         	left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                         	where  1=1 {condition}  )A WHERE rownums=1";
            }
            else if (elSource.ToLower() == "el" && elType != "BZHEL")
            {
                // Starts from assembly_status inner-joined to pack_pallets, so only assemblies on
                // a known pallet are listed. The process code is in the left-join condition, so
                // assemblies without EL data stay in with null EL columns, unless a time or
                // station filter removes them.
                sql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                            FROM (
                            	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,
                            	ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                            	FROM assembly_status b
                            	inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                            	left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code='{EscapeSqlLiteral(elType)}'
                            	where   1=1 {condition}   )A WHERE rownums=1";
            }
            else if (elSource.ToLower() == "el" && elType == "BZHEL")
            {
                // BZHEL pallet lookups read el_hist with no ROW_NUMBER step, so a serial can
                // appear once per history row. Unlike GetWorkorder, elType is not rewritten to HEL
                // here.
                sql = @$"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                FROM assembly_status b
                inner join pack_pallets c  on b.pallet_nbr=c.pallet_nbr
                left join mes_level2_iface.dbo.el_hist a  on a.serial_nbr=b.serial_nbr and a.process_code='{EscapeSqlLiteral(elType)}'
                where 1=1 {condition}";
            }
            else if (elSource.ToLower() == "el_hist")
            {
                // Same shape as the BZHEL branch: all el_hist rows for the passed process code,
                // joined to pallets and containers.
                sql = @$"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                    FROM assembly_status b
                    inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                    left join mes_level2_iface.dbo.el_hist a  on a.serial_nbr=b.serial_nbr and a.process_code='{EscapeSqlLiteral(elType)}'
                    where 1=1 {condition}";
            }
            return sql;
        }
        /// <summary>
        /// 支持多工序
        /// </summary>
        /// <param name="inputPallet"></param>
        /// <param name="elSource"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public static string GetPalletMultiple(bool isDelegate, string inputPallet, string elSource, string startTime, string endTime, string wksId, ref string[] elType)
        {
            //拼接条件
            string condition = string.Empty;
            // The ref array is read for the IN list but never reassigned.
            string sql = string.Empty;
            // Same IN-list construction as in GetWorkorderMultiple. A null array throws here
            // before the early exit.
            string elTypeImplode = string.Join("','", elType.Select(t => EscapeSqlLiteral(t))); //将elType数组转换为以逗号隔开的字符串
            // Early exit and pallet condition are the same as in GetPallet.
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputPallet))
            {
                condition = BuildOrEquals("b.pallet_nbr", inputPallet);
                condition = $"and ( {condition})";
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                condition = condition + $" and a.wks_visit_date >='{EscapeSqlLiteral(startTime)}' and a.wks_visit_date < '{EscapeSqlLiteral(endTime)}'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                condition = condition + $"and a.wks_id = '{EscapeSqlLiteral(wksId)}'";
            }
            if (isDelegate)
            {
                // Identical to the single-code delegate query. The process codes play no part on
                // this path.
                sql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                         FROM (
                         	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,
                         	ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                         	FROM mes_main.dbo.oem_assemblies b
                         	inner join dbo.oem_pallets c on b.pallet_nbr=c.pallet_nbr
                         	left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                         	where  1=1 {condition}  )A WHERE rownums=1";
            }
            else if (elSource.ToLower() == "el")
            {
                // Partitioned by process_code and serial. Each assembly on the pallet gives one
                // row per listed process it has data for. An assembly with no EL data gives a
                // single row, since its null process code forms one partition.
                sql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                            FROM (
                            	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,
                            	ROW_NUMBER() OVER(PARTITION BY a.process_code,b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                            	FROM assembly_status b
                            	inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                            	left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code in ('{elTypeImplode}')
                            	where   1=1 {condition}   )A WHERE rownums=1";
            }
            else if (elSource.ToLower() == "el_hist")
            {
                // Every el_hist row for the listed codes is returned, with no deduplication and no
                // ordering.
                sql = @$"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                    FROM assembly_status b
                    inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                    left join mes_level2_iface.dbo.el_hist a  on a.serial_nbr=b.serial_nbr and a.process_code in ('{elTypeImplode}')
                    where 1=1 {condition}";
            }
            return sql;
        }


        /// <summary>
        /// 根据单个条码去拼接条件
        /// </summary>
        /// <param name="inputPallet"></param>
        /// <param name="elSource"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public static string GetSerialAlone(bool isDelegate, string inputPallet, string elSource, string elType, string startTime, string endTime, string wksId)
        {
            //拼接条件
            string condition = string.Empty;
            // The serial arrives in the parameter named inputPallet and is matched exactly. It is
            // not split on commas.
            string sql = string.Empty;
            // Same early exit rule, with the single serial standing in for the list.
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputPallet))
            {
                // The filter is on a.serial_nbr, the EL side. Even though the query starts from
                // the assembly table, a serial with no EL row that passes the join conditions is
                // not returned.
                condition = condition + $" and a.serial_nbr='{EscapeSqlLiteral(inputPallet)}'";
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                condition = condition + $" and a.wks_visit_date >='{EscapeSqlLiteral(startTime)}' and a.wks_visit_date < '{EscapeSqlLiteral(endTime)}'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                condition = condition + $" and a.wks_id = '{EscapeSqlLiteral(wksId)}'";
            }
            // Excludes assembly rows whose serial is blank.
            condition += $"and b.serial_nbr <> ''";
            if (isDelegate)
            {
                // top 1 with visit date descending returns only the newest EL row of any process.
                // elType is not used on the delegate path.
                sql = @$"SELECT top 1 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr
                               FROM dbo.oem_assemblies b 
                               left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                               where 1=1 {condition} order by a.wks_visit_date desc";
            }
            else if (elSource.ToLower() == "el" && elType != "BZHEL")
            {
                // Returns the newest EL row of the given process for this serial. Pallet and
                // container come from pack_pallets when they exist, since that join is a left join
                // here.
                sql = @$"SELECT top 1 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr
                             FROM assembly_status b
                             left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr  and a.process_code='{EscapeSqlLiteral(elType)}'
                             left join pack_pallets c  on b.pallet_nbr=c.pallet_nbr
                             where 1=1 {condition} order by a.wks_visit_date desc";
            }
            else if (elSource.ToLower() == "el" && elType == "BZHEL")
            {
                // Same single-newest-row rule, taken from el_hist for BZHEL.
                sql = @$"SELECT TOP(1) b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr
                              FROM assembly_status b 
                              left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code='{EscapeSqlLiteral(elType)}'
                              left join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                              where 1=1 {condition} ORDER BY a.wks_visit_date DESC";
            }
            else if (elSource.ToLower() == "el_hist")
            {
                // There is no top here. Every history row for the process is returned, oldest
                // visit first.
                sql = @$"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr
                              FROM assembly_status b 
                              left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code='{EscapeSqlLiteral(elType)}'
                              left join pack_pallets c  on b.pallet_nbr=c.pallet_nbr where 1=1 {condition} order by a.wks_visit_date";
            }
            return sql;
        }
        /// <summary>
        /// 支持多工序
        /// </summary>
        /// <param name="inputPallet"></param>
        /// <param name="elSource"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public static string GetSerialAloneMultiple(bool isDelegate, string inputPallet, string elSource, string[] elType, string startTime, string endTime, string wksId)
        {
            //拼接条件
            string condition = string.Empty;
            string sql = string.Empty;
            // Same IN-list build. A null array throws before the early-exit check.
            string elTypeImplode = string.Join("','", elType.Select(t => EscapeSqlLiteral(t))); //将elType数组转换为以逗号隔开的字符串
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputPallet))
            {
                condition = condition + $" and a.serial_nbr='{EscapeSqlLiteral(inputPallet)}'";
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                condition = condition + $" and a.wks_visit_date >='{EscapeSqlLiteral(startTime)}' and a.wks_visit_date < '{EscapeSqlLiteral(endTime)}'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                condition = condition + $" and a.wks_id = '{EscapeSqlLiteral(wksId)}'";
            }
            condition += $"and b.serial_nbr <> ''";
            if (isDelegate)
            {
                // Same as the delegate query in GetSerialAlone; the process codes are ignored.
                sql = @$"SELECT top 1 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr
                               FROM dbo.oem_assemblies b 
                               left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                               where 1=1 {condition} order by a.wks_visit_date desc";
            }
            else if (elSource.ToLower() == "el")
            {
                // Partitioning by process_code alone keeps the newest row per listed process. With
                // a serial filter, that gives at most one row per code for that serial. Without
                // one, for example with only a time or station filter, it gives one row per code
                // across all serials.
                sql = @$"SELECT
    t.serial_nbr,
    t.wks_id,
    t.wks_visit_date,
    t.el_grade,
    t.process_code,
    t.el_path,
    t.pallet_nbr,
    t.container_nbr
FROM
    (
        SELECT
            b.serial_nbr,
            a.wks_id,
            a.wks_visit_date,
            a.el_grade,
            a.process_code,
            a.el_path,
            b.pallet_nbr,
            c.container_nbr,
            ROW_NUMBER() OVER (
                PARTITION BY a.process_code
                ORDER BY
                    a.wks_visit_date desc
            ) as rn
        FROM
            assembly_status b
            left join mes_level2_iface.dbo.el a on a.serial_nbr = b.serial_nbr
            and a.process_code in ('{elTypeImplode}')
            left join pack_pallets c on b.pallet_nbr = c.pallet_nbr
        where
            1 = 1
            {condition}
    ) t
WHERE
    t.rn = 1";
            }
            else if (elSource.ToLower() == "el_hist")
            {
                // All history rows for the listed codes, oldest visit first.
                sql = @$"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr
                              FROM assembly_status b 
                              left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code in ('{elTypeImplode}')
                              left join pack_pallets c  on b.pallet_nbr=c.pallet_nbr where 1=1 {condition} order by a.wks_visit_date";
            }
            return sql;
        }


        /// <summary>
        /// 根据单个托盘去拼接条件
        /// </summary>
        /// <param name="inputPallet"></param>
        /// <param name="elSource"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public static string GetPalletAlone(bool isDelegate, string inputPallet, string elSource, string elType, string startTime, string endTime, string wksId)
        {
            //拼接条件
            string condition = string.Empty;
            // The pallet is given as one value and matched exactly, without comma splitting.
            string sql = string.Empty;
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputPallet))
            {
                condition = condition + $" and b.pallet_nbr='{EscapeSqlLiteral(inputPallet)}'";
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                condition = condition + $" and a.wks_visit_date >='{EscapeSqlLiteral(startTime)}' and a.wks_visit_date < '{EscapeSqlLiteral(endTime)}'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                condition = condition + $" and a.wks_id = '{EscapeSqlLiteral(wksId)}'";
            }
            if (isDelegate)
            {
                // The delegate single-pallet query joins no pallet table. Assemblies whose
                // pallet_nbr equals the input are found even without a pallet record. It keeps the
                // newest EL row of any process per serial.
                sql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                        FROM (
                            SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,
                            ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                            FROM dbo.oem_assemblies b
                            left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                            where 1=1 {condition}
                        )A WHERE rownums=1";
            }
            else if (elSource.ToLower() == "el" && elType != "BZHEL")
            {
                // Same as the el branch of GetPallet, but with one exact pallet instead of an OR
                // list. There is still one newest row per serial for the given process.
                sql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                              FROM (
                                  SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,
                                  ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                                  FROM assembly_status b
                                  inner join pack_pallets c  on b.pallet_nbr=c.pallet_nbr
                                  left join mes_level2_iface.dbo.el a  on a.serial_nbr=b.serial_nbr  and a.process_code='{EscapeSqlLiteral(elType)}'
                                  where 1=1 {condition}
                              )A WHERE rownums=1";
            }
            else if (elSource.ToLower() == "el" && elType == "BZHEL")
            {
                // BZHEL reads every el_hist row for the pallet's serials, without deduplication.
                sql = @$"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                             FROM assembly_status b
                             inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                             left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr  and a.process_code='{EscapeSqlLiteral(elType)}'
                             where 1=1 {condition}";
            }
            else if (elSource.ToLower() == "el_hist")
            {
                // Every el_hist row for the pallet's serials is returned, without ROW_NUMBER
                // deduplication.
                sql = @$"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                            FROM assembly_status b
                            inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                            left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code='{EscapeSqlLiteral(elType)} '
                            where 1=1 {condition}";
            }
            return sql;
        }

        /// <summary>
        /// 支持多工序
        /// </summary>
        /// <param name="inputPallet"></param>
        /// <param name="elSource"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public static string GetPalletAloneMultiple(bool isDelegate, string inputPallet, string elSource, string[] elType, string startTime, string endTime, string wksId, bool matchPrefix)
        {
            //拼接条件
            string condition = string.Empty;
            string sql = string.Empty;
            // Same IN-list construction. Here the template leaves a space between the last code
            // and its closing quote.
            string elTypeImplode = string.Join("','", elType.Select(t => EscapeSqlLiteral(t))); //将elType数组转换为以逗号隔开的字符串
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputPallet))
            {
                // matchPrefix turns the exact test into LIKE 'value%'. For example, P1 also
                // matches P10 and P1A. The value goes through EscapeSqlLiteral before the % is
                // appended.
                if (matchPrefix)
                {
                    condition = condition + $" and b.pallet_nbr like '{EscapeSqlLiteral(inputPallet)}%'";
                }
                else
                {
                    condition = condition + $" and b.pallet_nbr='{EscapeSqlLiteral(inputPallet)}'";
                }
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                condition = condition + $" and a.wks_visit_date >='{EscapeSqlLiteral(startTime)}' and a.wks_visit_date < '{EscapeSqlLiteral(endTime)}'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                condition = condition + $" and a.wks_id = '{EscapeSqlLiteral(wksId)}'";
            }
            if (isDelegate)
            {
                // Same delegate query as GetPalletAlone. The process codes are ignored, and one
                // newest row of any process is kept per serial.
                sql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                        FROM (
                            SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,
                            ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                            FROM dbo.oem_assemblies b
                            left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                            where 1=1 {condition}
                        )A WHERE rownums=1";
            }
            else if (elSource.ToLower() == "el")
            {
                // One row per listed process per serial on the matched pallets. An assembly with
                // no EL data keeps a single row with null EL columns.
                sql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                              FROM (
                                  SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,
                                  ROW_NUMBER() OVER(PARTITION BY a.process_code,b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                                  FROM assembly_status b
                                  inner join pack_pallets c  on b.pallet_nbr=c.pallet_nbr
                                  left join mes_level2_iface.dbo.el a  on a.serial_nbr=b.serial_nbr  and a.process_code in ('{elTypeImplode}')
                                  where 1=1 {condition}
                              )A WHERE rownums=1";
            }
            else if (elSource.ToLower() == "el_hist")
            {
                // Every el_hist row for the listed codes on the matched pallets is returned, with
                // no deduplication or ordering.
                sql = @$"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                            FROM assembly_status b
                            inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                            left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code in ('{elTypeImplode} ')
                            where 1=1 {condition}";
            }
            return sql;
        }

        /// <summary>
        /// Used by the workorder and pallet builders, which wrap its result in parentheses after an
        /// 'and'. values must not be null, since Split is called on it directly.
        /// </summary>
        private static string BuildOrEquals(string column, string values)
        {
            // Each item is trimmed of whitespace and then of single quotes before escaping, so "
            // 'P1' " becomes P1. An empty item, for example from a trailing comma, still produces
            // a test of its own, and duplicates produce repeated tests.
            var items = values.Split(',').Select(v => EscapeSqlLiteral(v.Trim().Trim('\'')));
            // For column b.pallet_nbr and items P1 and P2, this yields b.pallet_nbr ='P1' or
            // b.pallet_nbr ='P2'.
            return string.Join(" or ", items.Select(v => $"{column} ='{v}'"));
        }
    }
}
