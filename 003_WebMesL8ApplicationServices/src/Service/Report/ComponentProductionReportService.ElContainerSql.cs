/*
 * Builds SQL Server query text for a module production report, with one static method per lookup
 * key (work order, packing container, warehouse container or inspection number), each in a
 * single-code and a multi-code form. Each method gathers optional filters into a string of " and
 * ..." clauses and picks a SELECT template from the outsourced flag, the EL table name and the
 * process code. It then splices the filters after "where 1=1". Every caller value is passed
 * through EscapeSqlLiteral before it is placed in a quoted literal. An empty string is returned
 * when no filter is given or the EL table name matches no branch.
 */
using System;
using System.Data;
using System.Linq;
using WebMes_L8.Application.Services.IService.IReport;

namespace WebMes_L8.Application.Services.Service.Report
{
    public partial class ComponentProductionReportService : IComponentProductionReportService
    {
        /// <summary>
        /// 方法描述：手动输入工单查询SQL
        /// 设计日期：20210506 
        /// 方法参数及返回类型说明：
        /// 1.isDelegate：是否为代工组件
        /// 2.inputpallet：输入工单类型值
        /// 3.elSource：电池所在表	 EL
        /// 4.elType：电池表中的电池类型 ''
        /// 5.startTime：开始时间 ''
        /// 6.endTime：结束时间 ''
        /// 7.wksId：工站  ''
        /// 回车：查询组件生产统计报表SQL p(string)
        /// </summary>
        public static string GetWorkorderAlone(bool isDelegate, string inputPallet, string elSource, string elType, string startTime, string endTime, string wksId)
        {
            // strSql collects the WHERE conditions, each beginning with " and " so any combination
            // can follow "where 1=1". strSqls holds the finished statement and stays empty if no
            // template branch below matches.
            string strSql = string.Empty;
            string strSqls = string.Empty;
            // With no work order, no times and no workstation there is nothing to narrow the
            // query, so an empty string is returned in place of SQL. elSource and elType play no
            // part in this check.
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputPallet))
            {
                // The work order is matched exactly, not by prefix, against the module table b, so
                // the same condition serves both the current and the outsourced templates.
                strSql += " and b.workorder ='" + EscapeSqlLiteral(inputPallet) + "'";
            }
            // The time window is added only when both ends are present, so a start without an end,
            // or an end without a start, is silently ignored. The range is half-open: with start
            // T1 and end T2, a visit is kept when T1 <= wks_visit_date < T2, so a visit at exactly
            // T2 falls out. Because the condition tests the left-joined EL table a, it also drops
            // modules with no matching EL row.
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                strSql += " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                strSql += " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            // Requiring a non-null a.wks_id removes rows where the left join found no EL record,
            // so the work-order report lists only modules that have one. The container and
            // inspection-number methods do not add this clause.
            strSql += " and a.wks_id is not null";
            // Outsourced modules are read from oem_assemblies. They have no container, so an empty
            // literal fills container_nbr and the column list stays the same as in the other
            // templates. el is joined without a process-code condition, so the newest EL row of
            // any code is kept.
            if (isDelegate)
            {
                // ROW_NUMBER numbers each module's EL rows newest first, and the outer query keeps
                // rownums=1. For example, a module tested at 08:00 and 14:00 yields only the 14:00
                // row. When two rows share the same wks_visit_date, SQL Server decides which one
                // is kept.
                strSqls = @"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                        FROM (
                            SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,b.workorder,
                            ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                            FROM dbo.oem_assemblies b
                            left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                            where 1=1 " + strSql + @"
                        )A WHERE rownums=1";
            }
            else
            {
                // elSource is lower-cased before the comparison, so "EL" and "el" behave the same,
                // but elType is compared case-sensitively with "BZHEL". A null elSource throws
                // NullReferenceException here. If elSource is neither "el" nor "el_hist", no
                // branch is taken and the empty strSqls is returned.
                if (elSource.ToLower() == "el" && elType != "BZHEL")
                {
                    // Here the process code is a join condition rather than a WHERE condition, so
                    // it only limits which EL rows attach to a module. A module with no row for
                    // that code still survives the join but is then removed by the wks_id not-null
                    // clause. The container number comes from pack_pallets through the module's
                    // pallet.
                    strSqls = @"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                              FROM (
                                  SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder,
                                  ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                                  FROM assembly_status b
                                  left join pack_pallets c  on b.pallet_nbr=c.pallet_nbr
                                  left join mes_level2_iface.dbo.el a  on a.serial_nbr=b.serial_nbr  and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                                  where 1=1 " + strSql + @"
                              )A WHERE rownums=1";
                }
                else if (elSource.ToLower() == "el" && elType == "BZHEL")
                {
                    // When BZHEL is requested with elSource "el", the query reads el_hist instead
                    // of el. No ROW_NUMBER step is applied, so a module with several BZHEL history
                    // rows appears once per row.
                    strSqls = @"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder
                             FROM assembly_status b
                             left join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                             left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr  and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                             where 1=1 " + strSql;
                }
                else if (elSource.ToLower() == "el_hist")
                {
                    // This branch has the same shape as the BZHEL case but takes any elType. Every
                    // matching el_hist row is returned, with no newest-row selection and no ORDER
                    // BY.
                    strSqls = @"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder
                            FROM assembly_status b
                            left join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                            left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code='" + EscapeSqlLiteral(elType) + @" '
                            where 1=1 " + strSql;
                }
            }
            // Callers get an empty string both when no filter was given and when elSource matched
            // no branch, so the two cases cannot be told apart from the return value.
            return strSqls;
        }

        /// <summary>
        /// Multi-code form of GetWorkorderAlone: elType is a list of process codes matched with IN.
        /// There is no BZHEL special case, so "el" always reads the current table. The newest row
        /// is kept per process code and module, which means one module can return several rows, one
        /// for each requested code it was tested under.
        /// </summary>
        public static string GetWorkorderAloneMultiple(bool isDelegate, string inputPallet, string elSource, string[] elType, string startTime, string endTime, string wksId)
        {
            string strSql = string.Empty;
            string strSqls = string.Empty;
            // Each code is escaped and the codes are joined with "','", so wrapping the result in
            // ('...') forms an IN list; for example, [P1, P2] becomes P1','P2 and then
            // ('P1','P2'). An empty array gives (''), which matches only an empty process code.
            // This line runs before the empty-filter check, so a null array throws
            // ArgumentNullException even when the method would otherwise return "".
            string strElType = string.Join("','", elType.Select(EscapeSqlLiteral));
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputPallet))
            {
                strSql += " and b.workorder ='" + EscapeSqlLiteral(inputPallet) + "'";
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                strSql += " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                strSql += " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            strSql += " and a.wks_id is not null";
            // The outsourced template is the same as in GetWorkorderAlone and ignores the code
            // list entirely.
            if (isDelegate)
            {
                strSqls = @"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                        FROM (
                            SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,b.workorder,
                            ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                            FROM dbo.oem_assemblies b
                            left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                            where 1=1 " + strSql + @"
                        )A WHERE rownums=1";
            }
            else
            {
                if (elSource.ToLower() == "el")
                {
                    // Partitioning by process_code as well as serial_nbr keeps one newest row per
                    // module per code. For example, a module with two P1 tests and one P2 test
                    // returns the later P1 row and the single P2 row.
                    strSqls = @"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                              FROM (
                                  SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder,
                                  ROW_NUMBER() OVER(PARTITION BY a.process_code,b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                                  FROM assembly_status b
                                  left join pack_pallets c  on b.pallet_nbr=c.pallet_nbr
                                  left join mes_level2_iface.dbo.el a  on a.serial_nbr=b.serial_nbr  and a.process_code in ('" + strElType + @"')
                                  where 1=1 " + strSql + @"
                              )A WHERE rownums=1";
                }
                else if (elSource.ToLower() == "el_hist")
                {
                    // The history path joins el_hist with the same IN list and keeps every
                    // matching row, unordered.
                    strSqls = @"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder
                            FROM assembly_status b
                            left join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                            left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code in ('" + strElType + @" ')
                            where 1=1 " + strSql;
                }
            }
            return strSqls;
        }

        /// <summary>
        /// 方法描述：单包装下拉单选
        /// 设计日期：20210507 
        /// 方法参数及返回类型说明：
        /// 1.inputpallet：输入工单类型值
        /// 2.elSource：电池所在表	 EL
        /// 3.elType：电池表中的电池类型 ''
        /// 4.startTime：开始时间 ''
        /// 5.endTime：结束时间 ''
        /// 6.wksId：工站  ''
        /// 回车：查询组件生产统计报表SQL p(string)
        /// </summary>
        public static string GetContainerAlone(string inputPallet, string elSource, string elType, string startTime, string endTime, string wksId)
        {
            // Looks up non-outsourced modules by packing container. Unlike the work-order methods,
            // there is no outsourced branch, no "wks_id is not null" clause and no workorder
            // column. pack_pallets is inner-joined, so only modules whose pallet has a
            // pack_pallets row can appear.
            string strSql = string.Empty;
            string strSqls = string.Empty;
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputPallet))
            {
                // The container number is a prefix match, so C12 also matches C120 and C12A. The
                // condition is on c, the pack_pallets row reached through the module's pallet.
                strSql += " and c.container_nbr like '" + EscapeSqlLiteral(inputPallet) + "%'";
            }
            // The time and workstation conditions test columns of the left-joined EL table, so
            // using either one drops modules with no matching EL row. When only a container number
            // is given, modules without an EL record are still listed, with null EL columns.
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                strSql += " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                strSql += " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            if (elSource.ToLower() == "el" && elType != "BZHEL")
            {
                // The query has several nested levels. The innermost level joins and filters, the
                // next numbers each module's rows newest first, and the next keeps rownums=1. The
                // outermost level caps the result at 999999 rows and sorts it by pallet_nbr, so
                // modules come out grouped by pallet.
                strSqls = @"SELECT top 999999 serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr 
                          FROM( SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                                  FROM (
                                        SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,
                                        ROW_NUMBER() OVER(PARTITION BY serial_nbr ORDER BY wks_visit_date desc) rownums
                                        FROM (
                                        SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                                        FROM assembly_status b 
                                        inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                                        left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                                        where 1=1 " + strSql + @"
                                        )A
                               )B WHERE rownums=1
                         )C ORDER BY pallet_nbr";
            }
            else if (elSource.ToLower() == "el" && elType == "BZHEL")
            {
                // BZHEL with elSource "el" switches to el_hist again, keeps every matching row,
                // and sorts the result by pallet.
                strSqls = @" SELECT top 999999 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                           FROM assembly_status b 
                           inner join pack_pallets c  on b.pallet_nbr=c.pallet_nbr
                           left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                           where 1=1 " + strSql + " order by b.pallet_nbr";
            }
            else if (elSource.ToLower() == "el_hist")
            {
                // This branch has the same shape as the BZHEL case but takes the given elType: all
                // matching history rows, capped and sorted by pallet.
                strSqls = @"SELECT top 999999 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                          FROM assembly_status b 
                          inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                          left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                          where 1=1 " + strSql + " order by b.pallet_nbr";
            }
            return strSqls;
        }

        /// <summary>
        /// Multi-code form of GetContainerAlone. It uses the same prefix container filter and inner
        /// join to pack_pallets, matches the codes with IN, and has no BZHEL special case.
        /// </summary>
        public static string GetContainerAloneMultiple(string inputPallet, string elSource, string[] elType, string startTime, string endTime, string wksId)
        {
            string strSql = string.Empty;
            string strSqls = string.Empty;
            // As in the other multi-code methods, this runs before the empty-filter check, so a
            // null array throws before anything else is tested.
            string strElType = string.Join("','", elType.Select(EscapeSqlLiteral));
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputPallet))
            {
                strSql += " and c.container_nbr like '" + EscapeSqlLiteral(inputPallet) + "%'";
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                strSql += " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                strSql += " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            if (elSource.ToLower() == "el")
            {
                // The newest row is chosen per process code and module, so a module can appear
                // once for each requested code it has a test for. A module with no test for any
                // listed code gets one row with null EL columns, provided no time or workstation
                // filter is set.
                strSqls = @"SELECT top 999999 serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr 
                          FROM( SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                                  FROM (
                                        SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,
                                        ROW_NUMBER() OVER(PARTITION BY process_code,serial_nbr ORDER BY wks_visit_date desc) rownums
                                        FROM (
                                        SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                                        FROM assembly_status b 
                                        inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                                        left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code in ('" + strElType + @"')
                                        where 1=1 " + strSql + @"
                                        )A
                               )B WHERE rownums=1
                         )C ORDER BY pallet_nbr";
            }
            else if (elSource.ToLower() == "el_hist")
            {
                // Every history row for any listed code is kept, capped at 999999 rows and sorted
                // by pallet.
                strSqls = @"SELECT top 999999 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                          FROM assembly_status b 
                          inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                          left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code in ('" + strElType + @"')
                          where 1=1 " + strSql + " order by b.pallet_nbr";
            }
            return strSqls;
        }

        /// <summary>
        /// Same lookup as GetContainerAlone, but the container comes from the warehouse table
        /// [wh].[dbo].[tcontainerpallet], joined on its palletno. containerno is aliased to
        /// container_nbr so the result columns match the pack_pallets version.
        /// </summary>
        public static string GetWMSContainerAlone(string inputPallet, string elSource, string elType, string startTime, string endTime, string wksId)
        {
            string strSql = string.Empty;
            string strSqls = string.Empty;
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputPallet))
            {
                // Prefix match on the warehouse container number. Because the warehouse table is
                // inner-joined, modules whose pallet has no row there never appear.
                strSql += " and c.containerno like '" + EscapeSqlLiteral(inputPallet) + "%'";
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                strSql += " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                strSql += " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            if (elSource.ToLower() == "el" && elType != "BZHEL")
            {
                // The current-table path keeps each module's newest EL row for elType, as in
                // GetContainerAlone, then sorts by pallet.
                strSqls = @"SELECT top 999999 serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr 
                          FROM(
                               SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                               FROM (
                                      SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,
                                      ROW_NUMBER() OVER(PARTITION BY serial_nbr ORDER BY wks_visit_date desc) rownums
                                      FROM (
                                            SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.containerno container_nbr 
                                            FROM assembly_status b 
                                            inner join [wh].[dbo].[tcontainerpallet] c on b.pallet_nbr=c.palletno
                                            left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                                            where 1=1 " + strSql + @"
                                      )A
                               )B WHERE rownums=1
                          )C ORDER BY pallet_nbr ";
            }
            else if (elSource.ToLower() == "el" && elType == "BZHEL")
            {
                // BZHEL with elSource "el" reads el_hist and returns every matching history row,
                // sorted by pallet.
                strSqls = @"SELECT top 999999 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.containerno container_nbr 
                          FROM assembly_status b 
                          inner join [wh].[dbo].[tcontainerpallet] c  on b.pallet_nbr=c.palletno
                          left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                          where 1=1 " + strSql + @"
                          order by b.pallet_nbr ";
            }
            else if (elSource.ToLower() == "el_hist")
            {
                // Same as the BZHEL branch but for any elType.
                strSqls = @"SELECT top 999999 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.containerno container_nbr 
                         FROM assembly_status b 
                         inner join [wh].[dbo].[tcontainerpallet] c on b.pallet_nbr=c.palletno
                         left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                         where 1=1 " + strSql + @"
                         order by b.pallet_nbr";
            }
            return strSqls;
        }

        /// <summary>
        /// Multi-code form of GetWMSContainerAlone. It combines the warehouse-table join with the
        /// IN list and, for "el", keeps one newest row per process code and module.
        /// </summary>
        public static string GetWMSContainerAloneMultiple(string inputPallet, string elSource, string[] elType, string startTime, string endTime, string wksId)
        {
            string strSql = string.Empty;
            string strSqls = string.Empty;
            // This runs before the empty-filter check, so a null array throws even when no filter
            // is given.
            string strElType = string.Join("','", elType.Select(EscapeSqlLiteral));
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputPallet))
            {
                strSql += " and c.containerno like '" + EscapeSqlLiteral(inputPallet) + "%'";
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                strSql += " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                strSql += " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            if (elSource.ToLower() == "el")
            {
                // The layers are the same as in GetContainerAloneMultiple: filter, number per
                // process code and module, keep rownums=1, then cap and sort by pallet.
                strSqls = @"SELECT top 999999 serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr 
                          FROM(
                               SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                               FROM (
                                      SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,
                                      ROW_NUMBER() OVER(PARTITION BY process_code,serial_nbr ORDER BY wks_visit_date desc) rownums
                                      FROM (
                                            SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.containerno container_nbr 
                                            FROM assembly_status b 
                                            inner join [wh].[dbo].[tcontainerpallet] c on b.pallet_nbr=c.palletno
                                            left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code in ('" + strElType + @"')
                                            where 1=1 " + strSql + @"
                                      )A
                               )B WHERE rownums=1
                          )C ORDER BY pallet_nbr ";
            }
            else if (elSource.ToLower() == "el_hist")
            {
                // Every el_hist row for any listed code is kept and sorted by pallet.
                strSqls = @"SELECT top 999999 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.containerno container_nbr 
                         FROM assembly_status b 
                         inner join [wh].[dbo].[tcontainerpallet] c on b.pallet_nbr=c.palletno
                         left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code in ('" + strElType + @"')
                         where 1=1 " + strSql + @"
                         order by b.pallet_nbr";
            }
            return strSqls;
        }


        /// <summary>
        /// 方法描述：检分编号表
        ///  设计日期：20210512 
        /// 方法参数及返回类型说明：
        /// 1.isDelegate：是否为代工组件
        /// 2.inputpallet：输入工单类型值
        /// 3.elSource：电池所在表	 EL
        /// 4.elType：电池表中的电池类型 ''
        /// 5.startTime：开始时间 ''
        /// 6.endTime：结束时间 ''
        /// 7.wksId：工站  ''
        /// 回车：查询组件生产统计报表SQL p(string)
        /// </summary>
        public static string GetChknbrAlone(bool isDelegate, string inputPallet, string elSource, string elType, string startTime, string endTime, string wksId)
        {
            // Looks up modules by the check_nbr stored on their pallet row. For outsourced modules
            // the pallet table is oem_pallets, left-joined; for other modules it is pack_pallets,
            // inner-joined. Like the container methods, it adds no "wks_id is not null" clause, so
            // without time or workstation filters, modules with no EL record are listed with null
            // EL columns.
            string strSql = string.Empty;
            string strSqls = string.Empty;
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputPallet))
            {
                // Exact match on c.check_nbr. In the outsourced template c comes from a left join,
                // but this WHERE condition still drops modules whose pallet has no oem_pallets
                // row, because a null never equals the value.
                strSql += " and c.check_nbr='" + EscapeSqlLiteral(inputPallet) + "'";
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                strSql += " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                strSql += " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            // The outsourced template takes the newest EL row of any process code per module, puts
            // an empty literal in container_nbr, and sorts by pallet.
            if (isDelegate)
            {
                strSqls = @"SELECT top 999999 serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr 
                         FROM(
                             SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                             FROM (
                                 SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr, 
                                 ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                 FROM dbo.oem_assemblies b 
                                 left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                                 left join dbo.oem_pallets c on c.pallet_nbr=b.pallet_nbr
                                 where 1=1 " + strSql + @"
                             )A
                             WHERE rownums=1
                         )B ORDER BY pallet_nbr";
            }
            else
            {
                // Non-outsourced modules reach check_nbr through pack_pallets. The newest row for
                // elType is kept per module, and the result is sorted by pallet.
                if (elSource.ToLower() == "el" && elType != "BZHEL")
                {
                    strSqls = @"SELECT top 999999 serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr 
                               FROM(
                                   SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                                   FROM (
                                       SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr, 
                                       ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                       FROM assembly_status b 
                                       inner join pack_pallets c  on b.pallet_nbr=c.pallet_nbr
                                       left join mes_level2_iface.dbo.el a  on a.serial_nbr=b.serial_nbr  and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                                       where 1=1 " + strSql + @"
                                   )A
                                   WHERE rownums=1
                               )B ORDER BY pallet_nbr";
                }
                else if (elSource.ToLower() == "el" && elType == "BZHEL")
                {
                    // BZHEL with elSource "el" reads el_hist and keeps every matching row, as in
                    // the other methods.
                    strSqls = @"SELECT top 999999 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                              FROM assembly_status b 
                              inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                              left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                              where 1=1 " + strSql + @"
                              order by b.pallet_nbr";
                }
                else if (elSource.ToLower() == "el_hist")
                {
                    // Every matching el_hist row for elType is returned, sorted by pallet.
                    strSqls = @"SELECT top 999999 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                              FROM assembly_status b 
                              inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                              left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr  and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                              where 1=1 " + strSql + @"
                              order by b.pallet_nbr";
                }
            }
            return strSqls;
        }

        /// <summary>
        /// 方法描述：检分编号表
        ///  设计日期：20210512 
        /// 方法参数及返回类型说明：
        /// 1.isDelegate：是否为代工组件
        /// 2.inputpallet：输入工单类型值
        /// 3.elSource：电池所在表	 EL
        /// 4.elType：电池表中的电池类型 ''
        /// 5.startTime：开始时间 ''
        /// 6.endTime：结束时间 ''
        /// 7.wksId：工站  ''
        /// 回车：查询组件生产统计报表SQL p(string)
        /// </summary>
        public static string GetChknbrAloneMultiple(bool isDelegate, string inputPallet, string elSource, string[] elType, string startTime, string endTime, string wksId)
        {
            // Multi-code form of GetChknbrAlone. The outsourced branch ignores the code list. The
            // other branches use IN, and for "el" they keep one newest row per module and code.
            string strSql = string.Empty;
            string strSqls = string.Empty;
            // As in the other multi-code methods, this runs before any filter check, so a null
            // array throws.
            string strElType = string.Join("','", elType.Select(EscapeSqlLiteral));
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputPallet))
            {
                strSql += " and c.check_nbr='" + EscapeSqlLiteral(inputPallet) + "'";
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                strSql += " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                strSql += " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            if (isDelegate)
            {
                strSqls = @"SELECT top 999999 serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr 
                         FROM(
                             SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                             FROM (
                                 SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr, 
                                 ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                 FROM dbo.oem_assemblies b 
                                 left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                                 left join dbo.oem_pallets c on c.pallet_nbr=b.pallet_nbr
                                 where 1=1 " + strSql + @"
                             )A
                             WHERE rownums=1
                         )B ORDER BY pallet_nbr";
            }
            else
            {
                if (elSource.ToLower() == "el")
                {
                    // Partitioning by process_code and serial_nbr can give a module one row per
                    // requested code it was tested under. The rows are then capped and sorted by
                    // pallet.
                    strSqls = @"SELECT top 999999 serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr 
                               FROM(
                                   SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                                   FROM (
                                       SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr, 
                                       ROW_NUMBER() OVER(PARTITION BY a.process_code,b.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                       FROM assembly_status b 
                                       inner join pack_pallets c  on b.pallet_nbr=c.pallet_nbr
                                       left join mes_level2_iface.dbo.el a  on a.serial_nbr=b.serial_nbr  and a.process_code in ('" + strElType + @"')
                                       where 1=1 " + strSql + @"
                                   )A
                                   WHERE rownums=1
                               )B ORDER BY pallet_nbr";
                }
                else if (elSource.ToLower() == "el_hist")
                {
                    // Every el_hist row for any listed code is kept and sorted by pallet.
                    strSqls = @"SELECT top 999999 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                              FROM assembly_status b 
                              inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                              left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr  and a.process_code in ('" + strElType + @"')
                              where 1=1 " + strSql + @"
                              order by b.pallet_nbr";
                }
            }
            return strSqls;
        }
    }
}
