/*
 * Builds SQL Server query text for component reports that pair assembly serial numbers with their
 * EL records (station, visit date, grade, process code, image path) and their pallet and
 * container. Rows can be looked up by work order, by container number prefix, by a WMS container
 * number prefix, or by package check number. Each lookup has one variant for a single process code
 * and one for an array of codes. Every method runs the same steps: reject a call with no filter,
 * append " and ..." fragments to a WHERE clause, pick a query template from isDelegate, elSource
 * and elType, and return the text. Nothing is executed here, and no state is shared beyond the
 * static quoting helper.
 */
using System;
using System.Linq;
using WebMes_L8.Application.Services.IService.IReport;

namespace WebMes_L8.Application.Services.Service.Report
{
    public partial class ComponentProductionReportService: IComponentProductionReportService
    {
        /// <summary>
        /// Quotes a value for use inside a single-quoted T-SQL literal. It only doubles
        /// apostrophes, so characters such as % and _ keep their meaning when the result is placed
        /// in a LIKE pattern.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            // Example: A'B becomes A''B, which SQL Server reads back as A'B. A null input returns
            // null, and C# string concatenation then treats that null as empty.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 按工单查询组件EL记录
        /// </summary>
        /// <param name="inputPallet"></param>
        /// <param name="elSource"></param>
        /// <param name="elType"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public static string GetWorkorderAlone(bool isDelegate, string inputPallet, string elSource, string elType, string startTime, string endTime, string wksId)
        {
            // Each fragment added below starts with " and ", and the templates place it after
            // "where 1=1 ". Any mix of filters therefore forms valid SQL, including the case where
            // no fragment was added.
            string wheresql = string.Empty;//查询条件
            string sql = string.Empty;//拼接出来的sql
            //必须走条件查询
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                // At least one filter must be given, or the method returns an empty string.
                // Passing only one of startTime and endTime clears this check but adds no time
                // condition, because the range below needs both bounds.
                return "";
            }
            //订单号查询
            if (!string.IsNullOrEmpty(inputPallet))
            {
                // This is an exact match on the workorder column of alias b. Alias b is
                // oem_assemblies in the isDelegate branch and assembly_status in the other
                // branches.
                wheresql += " and b.workorder ='" + EscapeSqlLiteral(inputPallet) + "'";
            }
            //时间查询
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                // This is a half-open range: the row must be at or after the start and strictly
                // before the end. For one whole day, pass that day's start and the next day's
                // start. The strings are sent as literals, so their format must be one SQL Server
                // can convert to the column's type.
                wheresql += " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            //站点查询
            if (!string.IsNullOrEmpty(wksId))
            {
                // Restricts rows to one station id taken from the EL table.
                wheresql += " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            // This condition is always added. Because it tests a column from the left-joined EL
            // table inside WHERE, assemblies with no matching EL row are dropped. The result
            // therefore holds only serials that have an EL record.
            wheresql += " and a.wks_id is not null";

            // The delegate query ignores elSource and elType. It reads oem_assemblies, places no
            // limit on process code, and returns an empty string literal as container_nbr.
            // ROW_NUMBER keeps only the newest EL visit per serial.
            if (isDelegate)
            {
                sql = @"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                        FROM (
                            SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,b.workorder,
                            ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                            FROM dbo.oem_assemblies b
                            left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                            where 1=1 " + wheresql + @"
                        )A WHERE rownums=1";
            }
            //bz需求 EL/EL_HIST区分表字段
            else if (elSource.ToLower() == "el" && elType != "BZHEL")
            {
                // The join is limited to rows whose process_code equals elType. Rows are numbered
                // per serial, newest visit first, and only number 1 is kept. Example: a serial
                // with visits at 08:00 and 10:00 yields only the 10:00 row.
                sql = @"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                              FROM (
                                  SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder,
                                  ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                                  FROM assembly_status b
                                  left join pack_pallets c  on b.pallet_nbr=c.pallet_nbr
                                  left join mes_level2_iface.dbo.el a  on a.serial_nbr=b.serial_nbr  and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                                  where 1=1 " + wheresql + @"
                              )A WHERE rownums=1";

            }
            else if (elSource.ToLower() == "el" && elType == "BZHEL")
            {
                // When elType is BZHEL, the current source "el" still reads the el_hist table.
                // This template has no ROW_NUMBER step, so every matching history row of a serial
                // is returned.
                sql = @"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder
                             FROM assembly_status b
                             left join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                             left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr  and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                             where 1=1 " + wheresql;

            }
            else if (elSource.ToLower() == "el_hist")
            {
                // Reads the history table with no deduplication, so a serial can appear once per
                // matching visit.
                sql = @"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder
                            FROM assembly_status b
                            left join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                            left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code='" + EscapeSqlLiteral(elType) + @" '
                            where 1=1 " + wheresql;
            }
            // An empty string comes back both when no filter was given and when elSource matches
            // none of the branches. When isDelegate is false, a null elSource throws
            // NullReferenceException at ToLower.
            return sql;
        }

        /// <summary>
        /// Works like GetWorkorderAlone but matches any of several process codes. It has no BZHEL
        /// case, so source "el" always reads the el table.
        /// </summary>
        public static string GetWorkorderAloneMultiple(bool isDelegate, string inputPallet, string elSource, string[] elType, string startTime, string endTime, string wksId)
        {
            string wheresql = string.Empty;//查询条件
            string sql = string.Empty;//拼接出来的sql
            // Each code is quoted and then joined with ',' between codes, and the template wraps
            // the result in (' and '). Example: ["P1","P2"] becomes 'P1','P2'. An empty array
            // gives in (''). This line runs before the filter check, so a null array throws
            // ArgumentNullException even when the method would otherwise return an empty string.
            string procodes = string.Join("','", elType.Select(EscapeSqlLiteral));
            //必须走条件查询
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            //订单号查询
            if (!string.IsNullOrEmpty(inputPallet))
            {
                wheresql += " and b.workorder ='" + EscapeSqlLiteral(inputPallet) + "'";
            }
            //时间查询
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                wheresql += " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            //站点查询
            if (!string.IsNullOrEmpty(wksId))
            {
                wheresql += " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            // As in the single-code variant, this drops assemblies that have no matching EL row.
            wheresql += " and a.wks_id is not null";

            // This is the same delegate query as the single-code variant. The array of codes is
            // not used here.
            if (isDelegate)
            {
                sql = @"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                        FROM (
                            SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,b.workorder,
                            ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                            FROM dbo.oem_assemblies b
                            left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                            where 1=1 " + wheresql + @"
                        )A WHERE rownums=1";
            }
            //bz需求 EL/EL_HIST区分表字段
            else if (elSource.ToLower() == "el")
            {
                // Numbering is partitioned by both process code and serial, so each serial keeps
                // its newest row for every code. Example: P1 visited twice and P2 visited once
                // gives two rows, the later P1 row and the P2 row.
                sql = @"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                              FROM (
                                  SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder,
                                  ROW_NUMBER() OVER(PARTITION BY a.process_code,b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                                  FROM assembly_status b
                                  left join pack_pallets c  on b.pallet_nbr=c.pallet_nbr
                                  left join mes_level2_iface.dbo.el a  on a.serial_nbr=b.serial_nbr  and a.process_code in ('" + procodes + @"')
                                  where 1=1 " + wheresql + @"
                              )A WHERE rownums=1";

            }
            else if (elSource.ToLower() == "el_hist")
            {
                // Returns every history row whose code is in the list, with no deduplication.
                sql = @"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder
                            FROM assembly_status b
                            left join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                            left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code in ('" + procodes + @" ')
                            where 1=1 " + wheresql;
            }
            // Returns an empty string when elSource is neither "el" nor "el_hist", compared
            // without regard to case.
            return sql;
        }
        /// <summary>
        /// WT组件查询组件绑容器
        /// </summary>
        /// <param name="inputPallet"></param>
        /// <param name="elSource"></param>
        /// <param name="elType"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public static string GetContainerAlone(string inputPallet, string elSource, string elType, string startTime, string endTime, string wksId)
        {
            // The container lookups never add the "wks_id is not null" condition. When only a
            // container number is given, assemblies with no EL row still appear, with null EL
            // columns. Any time or station filter tests EL columns in WHERE and so removes those
            // rows again.
            string wheresql = string.Empty;//查询条件
            string sql = string.Empty;//拼接出来的sql
            //必须走条件查询
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                // Same rule as the other lookups: at least one filter is required.
                return "";
            }
            //容器号查询
            if (!string.IsNullOrEmpty(inputPallet))
            {
                // This is a prefix match. The input ABC matches every container_nbr that starts
                // with ABC.
                wheresql += " and c.container_nbr like '" + EscapeSqlLiteral(inputPallet) + "%'";
            }
            //时间查询
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                wheresql += " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            //站点查询
            if (!string.IsNullOrEmpty(wksId))
            {
                // There is no isDelegate parameter, so every branch below reads assembly_status
                // and pack_pallets.
                wheresql += " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            //bz需求 EL/EL_HIST区分表字段
            if (elSource.ToLower() == "el" && elType != "BZHEL")
            {
                // The inner join keeps only assemblies whose pallet has a pack_pallets row. The
                // newest EL visit per serial is kept, at most 999999 rows are returned, and the
                // outer ORDER BY sorts them by pallet.
                sql = @"SELECT top 999999 serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr 
                          FROM( SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                                  FROM (
                                        SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,
                                        ROW_NUMBER() OVER(PARTITION BY serial_nbr ORDER BY wks_visit_date desc) rownums
                                        FROM (
                                        SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                                        FROM assembly_status b 
                                        inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                                        left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                                        where 1=1 " + wheresql + @"
                                        )A
                               )B WHERE rownums=1
                         )C ORDER BY pallet_nbr";

            }
            else if (elSource.ToLower() == "el" && elType == "BZHEL")
            {
                // For BZHEL, this reads el_hist with no per-serial deduplication. Rows are sorted
                // by pallet and capped at 999999.
                sql = @" SELECT top 999999 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                           FROM assembly_status b 
                           inner join pack_pallets c  on b.pallet_nbr=c.pallet_nbr
                           left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                           where 1=1 " + wheresql + " order by b.pallet_nbr";

            }
            else if (elSource.ToLower() == "el_hist")
            {
                // This is the same shape as the BZHEL branch: every matching history row, sorted
                // by pallet.
                sql = @"SELECT top 999999 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                          FROM assembly_status b 
                          inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                          left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                          where 1=1 " + wheresql + " order by b.pallet_nbr";
            }
            // Returns an empty string when elSource is unrecognized. A null elSource throws at
            // ToLower.
            return sql;
        }
        /// <summary>
        /// This is the multi-code form of GetContainerAlone. It has no BZHEL case, and it uses the
        /// same container-prefix, time and station filters.
        /// </summary>
        public static string GetContainerAloneMultiple(string inputPallet, string elSource, string[] elType, string startTime, string endTime, string wksId)
        {
            string wheresql = string.Empty;//查询条件
            string sql = string.Empty;//拼接出来的sql
            // Builds the quoted code list for the IN clause, for example 'P1','P2'. A null array
            // throws here, before the filter check.
            string procodes = string.Join("','", elType.Select(EscapeSqlLiteral));
            //必须走条件查询
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            //容器号查询
            if (!string.IsNullOrEmpty(inputPallet))
            {
                // Prefix match on the container number. The method adds no "wks_id is not null"
                // condition.
                wheresql += " and c.container_nbr like '" + EscapeSqlLiteral(inputPallet) + "%'";
            }
            //时间查询
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                wheresql += " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            //站点查询
            if (!string.IsNullOrEmpty(wksId))
            {
                wheresql += " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            //bz需求 EL/EL_HIST区分表字段
            if (elSource.ToLower() == "el")
            {
                // Keeps the newest row per process code and serial. One serial can therefore yield
                // one row for each listed code that it has.
                sql = @"SELECT top 999999 serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr 
                          FROM( SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                                  FROM (
                                        SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,
                                        ROW_NUMBER() OVER(PARTITION BY process_code,serial_nbr ORDER BY wks_visit_date desc) rownums
                                        FROM (
                                        SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                                        FROM assembly_status b 
                                        inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                                        left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code in ('" + procodes + @"')
                                        where 1=1 " + wheresql + @"
                                        )A
                               )B WHERE rownums=1
                         )C ORDER BY pallet_nbr";

            }
            else if (elSource.ToLower() == "el_hist")
            {
                // Returns every matching history row for the listed codes, sorted by pallet and
                // capped at 999999.
                sql = @"SELECT top 999999 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                          FROM assembly_status b 
                          inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                          left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code in ('" + procodes + @"')
                          where 1=1 " + wheresql + " order by b.pallet_nbr";
            }
            // Returns an empty string when no filter was given or elSource matches no branch.
            return sql;
        }

        /// <summary>
        /// WMS 组件产能组件包装容器绑定
        /// </summary>
        /// <param name="inputPallet"></param>
        /// <param name="elSource"></param>
        /// <param name="elType"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public static string GetWMSContainerAlone(string inputPallet, string elSource, string elType, string startTime, string endTime, string wksId)
        {
            // This mirrors GetContainerAlone but takes containers from the [wh] database's
            // tcontainerpallet table, using its palletno and containerno columns.
            string wheresql = string.Empty;//查询条件
            string sql = string.Empty;//拼接出来的sql
            //必须走条件查询
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            //容器号查询
            if (!string.IsNullOrEmpty(inputPallet))
            {
                // This prefix match tests containerno on the warehouse table rather than
                // pack_pallets.
                wheresql += " and c.containerno like '" + EscapeSqlLiteral(inputPallet) + "%'";
            }
            //时间查询
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                wheresql += " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            //站点查询
            if (!string.IsNullOrEmpty(wksId))
            {
                wheresql += " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            //bz需求 EL/EL_HIST区分表字段
            if (elSource.ToLower() == "el" && elType != "BZHEL")
            {
                // containerno is aliased as container_nbr, so the output columns match those of
                // GetContainerAlone. The inner join keeps only pallets present in the warehouse
                // table, and the newest EL visit per serial is kept.
                sql = @"SELECT top 999999 serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr 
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
                                            where 1=1 " + wheresql + @"
                                      )A
                               )B WHERE rownums=1
                          )C ORDER BY pallet_nbr ";

            }
            else if (elSource.ToLower() == "el" && elType == "BZHEL")
            {
                // For BZHEL, this reads el_hist with the warehouse join and no deduplication,
                // sorted by pallet.
                sql = @"SELECT top 999999 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.containerno container_nbr 
                          FROM assembly_status b 
                          inner join [wh].[dbo].[tcontainerpallet] c  on b.pallet_nbr=c.palletno
                          left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                          where 1=1 " + wheresql + @"
                          order by b.pallet_nbr ";

            }
            else if (elSource.ToLower() == "el_hist")
            {
                // Returns every matching history row, with the warehouse container number aliased
                // to container_nbr.
                sql = @"SELECT top 999999 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.containerno container_nbr 
                         FROM assembly_status b 
                         inner join [wh].[dbo].[tcontainerpallet] c on b.pallet_nbr=c.palletno
                         left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                         where 1=1 " + wheresql + @"
                         order by b.pallet_nbr";
            }
            // Returns an empty string when no filter was given or elSource matches no branch.
            return sql;
        }
        /// <summary>
        /// This is the multi-code form of GetWMSContainerAlone, with the same warehouse join and
        /// column aliasing.
        /// </summary>
        public static string GetWMSContainerAloneMultiple(string inputPallet, string elSource, string[] elType, string startTime, string endTime, string wksId)
        {
            string wheresql = string.Empty;//查询条件
            string sql = string.Empty;//拼接出来的sql
            // Builds the quoted code list for the IN clause. The array must be non-null even when
            // the method would return an empty string.
            string procodes = string.Join("','", elType.Select(EscapeSqlLiteral));
            //必须走条件查询
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            //容器号查询
            if (!string.IsNullOrEmpty(inputPallet))
            {
                // Prefix match on the warehouse container number.
                wheresql += " and c.containerno like '" + EscapeSqlLiteral(inputPallet) + "%'";
            }
            //时间查询
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                wheresql += " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            //站点查询
            if (!string.IsNullOrEmpty(wksId))
            {
                wheresql += " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            //bz需求 EL/EL_HIST区分表字段
            if (elSource.ToLower() == "el")
            {
                // Numbering is partitioned by process code and serial, so the newest row for each
                // listed code is kept per serial. Results are sorted by pallet.
                sql = @"SELECT top 999999 serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr 
                          FROM(
                               SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                               FROM (
                                      SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,
                                      ROW_NUMBER() OVER(PARTITION BY process_code,serial_nbr ORDER BY wks_visit_date desc) rownums
                                      FROM (
                                            SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.containerno container_nbr 
                                            FROM assembly_status b 
                                            inner join [wh].[dbo].[tcontainerpallet] c on b.pallet_nbr=c.palletno
                                            left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code in ('" + procodes + @"')
                                            where 1=1 " + wheresql + @"
                                      )A
                               )B WHERE rownums=1
                          )C ORDER BY pallet_nbr ";

            }
            else if (elSource.ToLower() == "el_hist")
            {
                // Returns every matching history row for the listed codes, sorted by pallet.
                sql = @"SELECT top 999999 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.containerno container_nbr 
                         FROM assembly_status b 
                         inner join [wh].[dbo].[tcontainerpallet] c on b.pallet_nbr=c.palletno
                         left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code in ('" + procodes + @"')
                         where 1=1 " + wheresql + @"
                         order by b.pallet_nbr";
            }
            // Returns an empty string when no filter was given or elSource matches no branch.
            return sql;
        }

        /// <summary>
        /// pallet/BOX 包装箱号查询
        /// </summary>
        /// <param name="isDelegate">是否分委托</param>
        /// <param name="inputPallet"></param>
        /// <param name="elSource">获取数据是当前数据库还是历史数据库</param>
        /// <param name="elType">关心数据时哪种process_code</param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public static string GetChknbrAlone(bool isDelegate, string inputPallet, string elSource, string elType, string startTime, string endTime, string wksId)
        {
            // The check-number lookups share the filter steps of the other lookups. They never add
            // "wks_id is not null", and their WHERE is tested against alias c, whose table depends
            // on isDelegate.
            string wheresql = string.Empty;//查询条件
            string sql = string.Empty;//拼接出来的sql
            //必须走条件查询
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            //包装箱号查询
            if (!string.IsNullOrEmpty(inputPallet))
            {
                // This is an exact match on check_nbr of alias c. In the delegate branch, c is a
                // left join to oem_pallets, and this condition in WHERE drops assemblies that have
                // no pallet row.
                wheresql += " and c.check_nbr='" + EscapeSqlLiteral(inputPallet) + "'";
            }
            //时间查询
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                wheresql += " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            //站点查询
            if (!string.IsNullOrEmpty(wksId))
            {
                wheresql += " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            // The delegate query ignores elSource and elType. It left-joins EL and oem_pallets,
            // keeps the newest EL visit per serial, returns an empty container_nbr, and sorts by
            // pallet.
            if (isDelegate)
            {
                sql = @"SELECT top 999999 serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr 
                         FROM(
                             SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                             FROM (
                                 SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr, 
                                 ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                 FROM dbo.oem_assemblies b 
                                 left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                                 left join dbo.oem_pallets c on c.pallet_nbr=b.pallet_nbr
                                 where 1=1 " + wheresql + @"
                             )A
                             WHERE rownums=1
                         )B ORDER BY pallet_nbr";
            }
            //bz需求 EL/EL_HIST区分表字段
            else if (elSource.ToLower() == "el" && elType != "BZHEL")
            {
                // For a non-BZHEL code, the inner join to pack_pallets keeps only palletized
                // assemblies, and each serial keeps its newest EL row for that code.
                sql = @"SELECT top 999999 serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr 
                               FROM(
                                   SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                                   FROM (
                                       SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr, 
                                       ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                       FROM assembly_status b 
                                       inner join pack_pallets c  on b.pallet_nbr=c.pallet_nbr
                                       left join mes_level2_iface.dbo.el a  on a.serial_nbr=b.serial_nbr  and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                                       where 1=1 " + wheresql + @"
                                   )A
                                   WHERE rownums=1
                               )B ORDER BY pallet_nbr";

            }
            else if (elSource.ToLower() == "el" && elType == "BZHEL")
            {
                // For BZHEL, this reads el_hist with no deduplication, sorted by pallet and capped
                // at 999999 rows.
                sql = @"SELECT top 999999 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                              FROM assembly_status b 
                              inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                              left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                              where 1=1 " + wheresql + @"
                              order by b.pallet_nbr";

            }
            else if (elSource.ToLower() == "el_hist")
            {
                // Returns every matching history row for elType, sorted by pallet.
                sql = @"SELECT top 999999 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                              FROM assembly_status b 
                              inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                              left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr  and a.process_code='" + EscapeSqlLiteral(elType) + @"'
                              where 1=1 " + wheresql + @"
                              order by b.pallet_nbr";
            }
            // Returns an empty string when no filter was given or elSource matches no branch. With
            // isDelegate false, a null elSource throws.
            return sql;
        }
  
        /// <summary>
        /// This is the multi-code form of GetChknbrAlone. It has no BZHEL case, and its delegate
        /// branch ignores the code list.
        /// </summary>
        public static string GetChknbrAloneMultiple(bool isDelegate, string inputPallet, string elSource, string[] elType, string startTime, string endTime, string wksId)
        {
            string wheresql = string.Empty;//查询条件
            string sql = string.Empty;//拼接出来的sql
            // Builds the quoted code list for the IN clause, for example 'P1','P2'. It is computed
            // before the filter check, so a null array throws ArgumentNullException.
            string procodes = string.Join("','", elType.Select(EscapeSqlLiteral));
            //必须走条件查询
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            //包装箱号查询
            if (!string.IsNullOrEmpty(inputPallet))
            {
                wheresql += " and c.check_nbr='" + EscapeSqlLiteral(inputPallet) + "'";
            }
            //时间查询
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                wheresql += " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            //站点查询
            if (!string.IsNullOrEmpty(wksId))
            {
                wheresql += " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            // This is the same delegate query as the single-code variant: it gives the newest EL
            // visit per serial across all process codes.
            if (isDelegate)
            {
                sql = @"SELECT top 999999 serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr 
                         FROM(
                             SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                             FROM (
                                 SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr, 
                                 ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                 FROM dbo.oem_assemblies b 
                                 left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                                 left join dbo.oem_pallets c on c.pallet_nbr=b.pallet_nbr
                                 where 1=1 " + wheresql + @"
                             )A
                             WHERE rownums=1
                         )B ORDER BY pallet_nbr";
            }
            //bz需求 EL/EL_HIST区分表字段
            else if (elSource.ToLower() == "el")
            {
                // Numbering is partitioned by process code and serial, so each serial keeps its
                // newest row per listed code. Results are sorted by pallet.
                sql = @"SELECT top 999999 serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr 
                               FROM(
                                   SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                                   FROM (
                                       SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr, 
                                       ROW_NUMBER() OVER(PARTITION BY a.process_code,b.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                       FROM assembly_status b 
                                       inner join pack_pallets c  on b.pallet_nbr=c.pallet_nbr
                                       left join mes_level2_iface.dbo.el a  on a.serial_nbr=b.serial_nbr  and a.process_code in ('" + procodes + @"')
                                       where 1=1 " + wheresql + @"
                                   )A
                                   WHERE rownums=1
                               )B ORDER BY pallet_nbr";

            }
            else if (elSource.ToLower() == "el_hist")
            {
                // Returns every matching history row for the listed codes, sorted by pallet and
                // capped at 999999.
                sql = @"SELECT top 999999 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                              FROM assembly_status b 
                              inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                              left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr  and a.process_code in ('" + procodes + @"')
                              where 1=1 " + wheresql + @"
                              order by b.pallet_nbr";
            }
            // Returns an empty string when no filter was given or elSource is neither "el" nor
            // "el_hist".
            return sql;
        }
    }
}
