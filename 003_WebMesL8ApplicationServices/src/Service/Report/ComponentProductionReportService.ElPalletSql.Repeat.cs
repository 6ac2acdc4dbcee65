/*
 * Builds SQL Server query text for report lookups of EL inspection records by work order, by
 * pallet or by a single serial, joined to assembly and pallet status tables. Each public method
 * escapes its inputs with EscapeSqlLiteral and concatenates the optional filters into one fragment
 * that starts with "and". It then picks a query template from isDelegate and the EL source name.
 * It returns an empty string when no filter is given or no source branch matches. The single-code
 * methods take one process code, and two of them rewrite a by-ref elType. The Multiple methods
 * take an array and turn it into an IN list. All methods are static and share no state.
 */
using System;
using System.Linq;
using System.Data;
using AutoMapper;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Application.Utils;
using WebMes_L8.Core.Datas.Command;
using WebMes_L8.Core.Datas.Query;
using WebMes_L8.Core.Models;
using WebMes_L8.Core.Models.SqlParameters;
using WebMes_L8.Core.Models.ViewModels;
using WebMes_L8.Infrastructure.Models.ConditionModels.API;
using WebMes_L8.Infrastructure.Models.ConditionModels.Report;
using WebMes_L8.Infrastructure.Models.ResolveModels.Report;
using WebMes_L8.Infrastructure.Utils;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Serialization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Caching.Memory;
using RestSharp;
using OfficeOpenXml;
using System.Security.Cryptography.X509Certificates;
using WebMes_L8.Infrastructure.Models;
using WebMes_L8.Application.Services.Core.Generic;
using static OfficeOpenXml.ExcelErrorValue;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Hosting;
using WebMes_L8.Infrastructure.Context;
using Microsoft.Extensions.Configuration;

namespace WebMes_L8.Application.Services.Service.Report
{
    public partial class ComponentProductionReportService : IComponentProductionReportService
    {
        /// <summary>
        /// 序號投入產出查詢
        /// </summary>
        /// <param name="inputSerials">傳入wos</param>
        /// <param name="startTime">開始時間</param>
        /// <param name="endTime">結束或者時間</param>
        /// <param name="wksId">刷入站別</param>
        /// <param name="elType">組件流程</param>
        /// <returns>查詢final sql</returns>
        public static string GetWorkorder(bool isDelegate, string inputSerials, string elSource, string startTime, string endTime, string wksId, ref string elType)
        {
            // filterWhere collects the optional conditions, each introduced by "and", so the
            // fragment can follow the fixed "where 1=1" in every template.
            string filterWhere = string.Empty;
            string productionSql = string.Empty;


            // SQL is skipped only when all four filters are empty; elSource and elType are not
            // checked here. A call with only startTime passes this guard, gets no time range
            // because that needs both ends, and ends up filtered only by the non-empty serial
            // check below.
            if (string.IsNullOrEmpty(inputSerials) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            //where 条件拼接
            if (!string.IsNullOrEmpty(inputSerials))
            {
                // Quotes are doubled first, then a comma list becomes an OR chain: "W1,W2" gives
                // and ( b.workorder ='W1' or b.workorder ='W2'). Spaces around commas are kept, so
                // "W1, W2" compares against ' W2'. The parentheses keep the ORs from swallowing
                // the AND conditions that follow.
                filterWhere = EscapeSqlLiteral(inputSerials).Replace(",", "' or b.workorder ='");
                filterWhere = "and ( b.workorder ='" + filterWhere + "')";
            }
            // The time range applies only when both ends are set, as a half-open interval, so a
            // visit stamped exactly at endTime is excluded. A single bound on its own is ignored.
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                filterWhere = filterWhere + " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                filterWhere = filterWhere + "and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            // This condition tests b. In the queries where b is left-joined, a row whose assembly
            // side is missing is therefore dropped, because a comparison with NULL is never true.
            filterWhere = filterWhere + "and b.serial_nbr <> ''";

            // Delegate mode drives from oem_assemblies and puts the process code in the join
            // condition, so an assembly with no visit of that code still yields a row with NULL EL
            // columns. A time or station filter in WHERE tests a and removes such rows. Numbering
            // per serial by newest visit keeps one row per serial, and container_nbr is an empty
            // literal.
            if (isDelegate)
            {
                productionSql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                                        FROM(
                                        	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,b.workorder,
                                        	ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                        	FROM mes_main.dbo.oem_assemblies b 
                                        	left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code='{EscapeSqlLiteral(elType)}'
                                        	left join mes_main.dbo.oem_pallets c on b.pallet_nbr=c.pallet_nbr where  1=1  {filterWhere}  )A WHERE A.rownums=1";
            }
            else
            {
                // eltype为bzhel，source为el 和elhist
                if (elSource.ToLower() == "el" && elType != "BZHEL")
                {
                    // The non-delegate el source drives from the current el table and keeps the
                    // latest visit per serial for the requested code. Work order and pallet come
                    // from assembly_status, and the container comes from pack_pallets.
                    productionSql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                                     FROM(
                                     	SELECT a.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder,
                                     	ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                     	FROM mes_level2_iface.dbo.el a 
                                     	left join mes_main.dbo.assembly_status b  on a.serial_nbr=b.serial_nbr
                                     	left join mes_main.dbo.pack_pallets c on b.pallet_nbr=c.pallet_nbr where 1=1  {filterWhere}  and a.process_code='{EscapeSqlLiteral(elType)}'
                                     )A  WHERE A.rownums=1";
                }
                else if (elSource.ToLower() == "el" && elType == "BZHEL")
                {
                    // A BZHEL request on the el source reads el_hist instead of el and still keeps
                    // only the newest visit per serial. The process code written into this text is
                    // BZHEL, because the string is built before elType is changed below.
                    productionSql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                                      FROM(
	                                      SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder,
	                                      ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
	                                      FROM mes_level2_iface.dbo.el_hist a
	                                      left join  mes_main.dbo.assembly_status b  on a.serial_nbr=b.serial_nbr	                   
	                                      left join  mes_main.dbo.pack_pallets c  on b.pallet_nbr=c.pallet_nbr
	                                      where 1=1  {filterWhere}  and a.process_code='{EscapeSqlLiteral(elType)}'
                                      )A
                                      WHERE A.rownums=1";
                    // Only after the query text exists does the caller's elType become HEL; the
                    // returned SQL keeps BZHEL.
                    elType = "HEL";
                }
                else if (elSource.ToLower() == "el_hist")
                {
                    // The el_hist query computes rownums, but the outer query does not filter or
                    // order on it, so every matching history visit is returned.
                    productionSql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                                    FROM(
                                    	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder,
                                    	ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                    	FROM  mes_level2_iface.dbo.el_hist a 
                                    	left join mes_main.dbo.assembly_status b  on a.serial_nbr=b.serial_nbr
                                    	left join mes_main.dbo.pack_pallets c on b.pallet_nbr=c.pallet_nbr
                                    	where  1=1  {filterWhere}  and a.process_code='{EscapeSqlLiteral(elType)}'  )A";
                }
            }
            // On the non-delegate path, an elSource that matches no branch leaves the empty
            // string. elSource is lower-cased there, so a null elSource throws
            // NullReferenceException unless isDelegate is true.
            return productionSql;
        }

        /// <summary>
        /// Takes the same filters as GetWorkorder but several process codes at once, written as an
        /// IN list. The elType array is never replaced, and there is no BZHEL special case.
        /// </summary>
        public static string GetWorkorderMultiple(bool isDelegate, string inputSerials, string elSource, string startTime, string endTime, string wksId, ref string[] elType)
        {
            string filterWhere = string.Empty;
            string productionSql = string.Empty;
            // Each code is quote-escaped and joined so the template's single pair of quotes wraps
            // the whole list: {"A","B"} gives A','B and then in ('A','B'). This runs before the
            // empty-filter guard. A null array therefore throws ArgumentNullException even when no
            // SQL would be built, and an empty array yields in ('').
            string elTypeparam = string.Join("','", elType.Select(EscapeSqlLiteral));

            if (string.IsNullOrEmpty(inputSerials) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }

            //where 条件拼接
            if (!string.IsNullOrEmpty(inputSerials))
            {
                filterWhere = EscapeSqlLiteral(inputSerials).Replace(",", "' or b.workorder ='");
                filterWhere = "and ( b.workorder ='" + filterWhere + "')";
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                filterWhere = filterWhere + " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                filterWhere = filterWhere + "and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            filterWhere = filterWhere + "and b.serial_nbr <> ''";


            // The delegate query still keeps one row per serial, which is the latest visit among
            // all listed codes, not one row per code.
            if (isDelegate)
            {
                productionSql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                                        FROM(
                                        	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,b.workorder,
                                        	ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                        	FROM mes_main.dbo.oem_assemblies b 
                                        	left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code in ('{elTypeparam}')
                                        	left join mes_main.dbo.oem_pallets c on b.pallet_nbr=c.pallet_nbr where  1=1  {filterWhere}  )A WHERE A.rownums=1";
            }
            else
            {
                // The el source handles every code list here, including one that contains BZHEL.
                // Only el and el_hist produce SQL; any other source leaves the empty string.
                if (elSource.ToLower() == "el")
                {
                    // Numbering per process code and serial keeps the latest visit of each code
                    // for each serial. For example, a serial with two A visits and one B visit
                    // gives two rows: its newer A visit and its B visit.
                    productionSql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                                     FROM(
                                     	SELECT a.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder,
                                     	ROW_NUMBER() OVER(PARTITION BY a.process_code,a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                     	FROM mes_level2_iface.dbo.el a 
                                     	left join mes_main.dbo.assembly_status b  on a.serial_nbr=b.serial_nbr
                                     	left join mes_main.dbo.pack_pallets c on b.pallet_nbr=c.pallet_nbr where 1=1  {filterWhere}  and a.process_code in ('{elTypeparam}')
                                     )A  WHERE A.rownums=1";
                }
                else if (elSource.ToLower() == "el_hist")
                {
                    // As in GetWorkorder, the el_hist query computes rownums without filtering on
                    // it, so all matching history rows for the listed codes come back.
                    productionSql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr,workorder
                                    FROM(
                                    	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,b.workorder,
                                    	ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                    	FROM  mes_level2_iface.dbo.el_hist a 
                                    	left join mes_main.dbo.assembly_status b  on a.serial_nbr=b.serial_nbr
                                    	left join mes_main.dbo.pack_pallets c on b.pallet_nbr=c.pallet_nbr
                                    	where  1=1  {filterWhere}  and a.process_code in ('{elTypeparam}')  )A";
                }
            }
            return productionSql;
        }

        /// <summary>
        /// 传入pallet查询
        /// </summary>
        /// <param name="inputPallet">pallet</param>
        /// <param name="startTime">开始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <param name="wksId">刷入站别</param>
        /// <param name="elType">组件流程</param>
        /// <returns></returns>
        public static string GetPallet(bool isDelegate, string inputPallet, string elSource, string startTime, string endTime, string wksId, ref string elType)
        {
            string filterWhere = string.Empty;
            string productionSql = string.Empty;

            // Uses the same empty-input rule as the work order queries, keyed on inputPallet.
            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputPallet))
            {
                // Pallet numbers are split on commas into an OR chain over b.pallet_nbr: "P1,P2"
                // gives and ( b.pallet_nbr ='P1' or b.pallet_nbr ='P2'). Unlike the work order
                // methods, no non-empty serial condition is appended afterwards.
                filterWhere = EscapeSqlLiteral(inputPallet).Replace(",", "' or b.pallet_nbr ='");
                filterWhere = "and ( b.pallet_nbr ='" + filterWhere + "')";
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                filterWhere = filterWhere + " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                filterWhere = filterWhere + "and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            // The delegate pallet query inner-joins oem_pallets, so only assemblies whose pallet
            // exists there are listed. Its EL join has no process-code condition, so the newest
            // visit of any code is kept per serial.
            if (isDelegate)
            {
                // dbo.oem_pallets and the unqualified tables in the later branches resolve against
                // the connection's current database, while the el tables carry their database
                // name. This column list has no workorder.
                productionSql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                         FROM (
                         	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,
                         	ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                         	FROM mes_main.dbo.oem_assemblies b
                         	inner join dbo.oem_pallets c on b.pallet_nbr=c.pallet_nbr
                         	left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                         	where  1=1 {filterWhere}  )A WHERE rownums=1";
            }
            else
            {
                // For el without BZHEL, the process code sits in the left join, so every assembly
                // on a matching pallet is listed once. It has NULL EL columns when it has no visit
                // of that code, unless a time or station filter removes it.
                if (elSource.ToLower() == "el" && elType != "BZHEL")
                {
                    productionSql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                            FROM (
                            	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,
                            	ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                            	FROM assembly_status b
                            	inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                            	left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code='{EscapeSqlLiteral(elType)}'
                            	where   1=1 {filterWhere}   )A WHERE rownums=1";
                }
                else if (elSource.ToLower() == "el" && elType == "BZHEL")
                {
                    // BZHEL on the el source reads el_hist with no row numbering, so a serial
                    // appears once per matching history visit. The query text still holds BZHEL.
                    productionSql = @$"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                FROM assembly_status b
                inner join pack_pallets c  on b.pallet_nbr=c.pallet_nbr
                left join mes_level2_iface.dbo.el_hist a  on a.serial_nbr=b.serial_nbr and a.process_code='{EscapeSqlLiteral(elType)}'
                where 1=1 {filterWhere}";
                    // The caller's elType becomes HEL only after the query text has been built.
                    elType = "HEL";
                }
                else if (elSource.ToLower() == "el_hist")
                {
                    // The el_hist source gives the same unnumbered shape as the BZHEL branch: one
                    // row per history visit per serial, or a single NULL-filled row when a serial
                    // has none.
                    productionSql = @$"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                    FROM assembly_status b
                    inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                    left join mes_level2_iface.dbo.el_hist a  on a.serial_nbr=b.serial_nbr and a.process_code='{EscapeSqlLiteral(elType)}'
                    where 1=1 {filterWhere}";
                }
            }
            
            // Empty when the non-delegate source matched no branch.
            return productionSql;
        }

        /// <summary>
        /// Pallet counterpart of GetWorkorderMultiple: the same comma-split pallet filter, an IN
        /// list of codes, no BZHEL case and no non-empty serial condition.
        /// </summary>
        public static string GetPalletMultiple(bool isDelegate, string inputPallet, string elSource, string startTime, string endTime, string wksId, ref string[] elType)
        {
            string filterWhere = string.Empty;
            string productionSql = string.Empty;
            // This is built before the guard, so a null elType array throws even for an otherwise
            // empty request.
            string elTypeparam = string.Join("','", elType.Select(EscapeSqlLiteral));

            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputPallet))
            {
                filterWhere = EscapeSqlLiteral(inputPallet).Replace(",", "' or b.pallet_nbr ='");
                filterWhere = "and ( b.pallet_nbr ='" + filterWhere + "')";
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                filterWhere = filterWhere + " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                filterWhere = filterWhere + "and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }

            // The delegate query does not use the code list: as in GetPallet, its EL join has no
            // process_code condition.
            if (isDelegate)
            {
                productionSql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                         FROM (
                         	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,
                         	ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                         	FROM mes_main.dbo.oem_assemblies b
                         	inner join dbo.oem_pallets c on b.pallet_nbr=c.pallet_nbr
                         	left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                         	where  1=1 {filterWhere}  )A WHERE rownums=1";
            }
            else
            {
                if (elSource.ToLower() == "el")
                {
                    // Gives one row per serial per listed code, holding the newest visit of each.
                    // A serial with no visit of any listed code still yields one row with NULL EL
                    // columns, because its unmatched row forms a partition with a NULL
                    // process_code.
                    productionSql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                            FROM (
                            	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,
                            	ROW_NUMBER() OVER(PARTITION BY a.process_code,b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                            	FROM assembly_status b
                            	inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                            	left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code in ('{elTypeparam}')
                            	where   1=1 {filterWhere}   )A WHERE rownums=1";
                }
                else if (elSource.ToLower() == "el_hist")
                {
                    // The el_hist query returns every matching history row for the listed codes,
                    // without numbering or ordering.
                    productionSql = @$"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                    FROM assembly_status b
                    inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                    left join mes_level2_iface.dbo.el_hist a  on a.serial_nbr=b.serial_nbr and a.process_code in ('{elTypeparam}')
                    where 1=1 {filterWhere}";
                }
            }

            return productionSql;
        }

        /// <summary>
        /// 单独查询序号投入产出
        /// </summary>
        /// <param name="isDelegate"></param>
        /// <param name="inputPallet"></param>
        /// <param name="elSource"></param>
        /// <param name="elType"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public static string GetSerialAlone(bool isDelegate, string inputPallet, string elSource, string elType, string startTime, string endTime, string wksId)
        {
            string filterWhere = string.Empty;
            string productionSql = string.Empty;

            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            // The value passed as inputPallet is compared with a.serial_nbr as one exact value,
            // without comma splitting.
            if (!string.IsNullOrEmpty(inputPallet))
            {
                filterWhere = filterWhere + " and a.serial_nbr='" + EscapeSqlLiteral(inputPallet) + "'";
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                filterWhere = filterWhere + " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                filterWhere = filterWhere + " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            // The serial, time and station conditions all test a, so when any of them is present a
            // row needs a matching EL record. The non-empty check on b is appended in every case.
            filterWhere = filterWhere + "and b.serial_nbr <> ''";

            if (isDelegate)
            {
                // TOP 1 with the visit date descending returns only the latest EL visit of any
                // process code, because this join has no code condition.
                productionSql = @$"SELECT top 1 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr
                               FROM dbo.oem_assemblies b 
                               left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                               where 1=1 {filterWhere} order by a.wks_visit_date desc";
            }
            else
            {
                if (elSource.ToLower() == "el" && elType != "BZHEL")
                {
                    // Returns at most one row, the latest visit of the requested code.
                    productionSql = @$"SELECT top 1 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr
                             FROM assembly_status b
                             left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr  and a.process_code='{EscapeSqlLiteral(elType)}'
                             left join pack_pallets c  on b.pallet_nbr=c.pallet_nbr
                             where 1=1 {filterWhere} order by a.wks_visit_date desc";
                }
                else if (elSource.ToLower() == "el" && elType == "BZHEL")
                {
                    // BZHEL reads el_hist and keeps BZHEL in the query. Here elType is passed by
                    // value, so nothing changes for the caller.
                    productionSql = @$"SELECT TOP(1) b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr
                              FROM assembly_status b 
                              left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code='{EscapeSqlLiteral(elType)}'
                              left join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                              where 1=1 {filterWhere} ORDER BY a.wks_visit_date DESC";
                    
                }
                else if (elSource.ToLower() == "el_hist")
                {
                    // The el_hist query has no TOP and sorts ascending, so the whole visit history
                    // for the filter and code comes back oldest first.
                    productionSql = @$"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr
                              FROM assembly_status b 
                              left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code='{EscapeSqlLiteral(elType)}'
                              left join pack_pallets c  on b.pallet_nbr=c.pallet_nbr where 1=1 {filterWhere} order by a.wks_visit_date";
                }
            }
            return productionSql;
        }

        /// <summary>
        /// Builds the same filters as GetSerialAlone, with several process codes joined into an IN
        /// list as in the other Multiple methods.
        /// </summary>
        public static string GetSerialAloneMultiple(bool isDelegate, string inputPallet, string elSource, string[] elType, string startTime, string endTime, string wksId)
        {
            string filterWhere = string.Empty;
            string productionSql = string.Empty;
            string elTypeparam = string.Join("','", elType.Select(EscapeSqlLiteral));

            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputPallet))
            {
                filterWhere = filterWhere + " and a.serial_nbr='" + EscapeSqlLiteral(inputPallet) + "'";
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                filterWhere = filterWhere + " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                filterWhere = filterWhere + " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }
            filterWhere = filterWhere + "and b.serial_nbr <> ''";

            if (isDelegate)
            {
                // The same delegate query as GetSerialAlone: the code array is not used, and only
                // the single newest visit is returned.
                productionSql = @$"SELECT top 1 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr
                               FROM dbo.oem_assemblies b 
                               left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                               where 1=1 {filterWhere} order by a.wks_visit_date desc";
            }
            else
            {
                if (elSource.ToLower() == "el")
                {
                    // Rows are numbered per process code only, not per serial, so the result holds
                    // the newest visit of each code among all rows that passed the filter. For
                    // example, visits A at 10:00, A at 11:00 and B at 09:00 give the 11:00 A row
                    // and the B row. Rows with equal visit dates tie, and ROW_NUMBER keeps one of
                    // them.
                    productionSql = @$"SELECT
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
            and a.process_code in ('{elTypeparam}')
            left join pack_pallets c on b.pallet_nbr = c.pallet_nbr
        where
            1 = 1
            {filterWhere}
    ) t
WHERE
    t.rn = 1";
                }
                else if (elSource.ToLower() == "el_hist")
                {
                    // The el_hist query returns every history visit of the listed codes that
                    // passes the filter, oldest first.
                    productionSql = @$"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr
                              FROM assembly_status b 
                              left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code in ('{elTypeparam}')
                              left join pack_pallets c  on b.pallet_nbr=c.pallet_nbr where 1=1 {filterWhere} order by a.wks_visit_date";
                }
            }
            return productionSql;
        }

        /// <summary>
        /// 栈板投入产出单独查询
        /// </summary>
        /// <param name="isDelegate"></param>
        /// <param name="inputPallet"></param>
        /// <param name="elSource"></param>
        /// <param name="elType"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public static string GetPalletAlone(bool isDelegate, string inputPallet, string elSource, string elType, string startTime, string endTime, string wksId)
        {
            string filterWhere = string.Empty;
            string productionSql = string.Empty;

            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            // Matches a single exact pallet; unlike GetPallet, commas are not treated as
            // separators. This method appends no non-empty serial condition.
            if (!string.IsNullOrEmpty(inputPallet))
            {
                filterWhere = filterWhere + " and b.pallet_nbr='" + EscapeSqlLiteral(inputPallet) + "'";
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                filterWhere = filterWhere + " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                filterWhere = filterWhere + " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }

            // The delegate query keeps the newest visit of any process code per serial and, unlike
            // GetPallet, joins no pallet table.
            if (isDelegate)
            {
                productionSql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                        FROM (
                            SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,
                            ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                            FROM dbo.oem_assemblies b
                            left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                            where 1=1 {filterWhere}
                        )A WHERE rownums=1";
            }
            else
            {
                if (elSource.ToLower() == "el" && elType != "BZHEL")
                {
                    // The inner join on pack_pallets lists only assemblies whose pallet exists
                    // there. The code condition in the left join keeps assemblies without a visit
                    // of that code, with NULL EL columns, one row per serial.
                    productionSql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                              FROM (
                                  SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,
                                  ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                                  FROM assembly_status b
                                  inner join pack_pallets c  on b.pallet_nbr=c.pallet_nbr
                                  left join mes_level2_iface.dbo.el a  on a.serial_nbr=b.serial_nbr  and a.process_code='{EscapeSqlLiteral(elType)}'
                                  where 1=1 {filterWhere}
                              )A WHERE rownums=1";
                }
                else if (elSource.ToLower() == "el" && elType == "BZHEL")
                {
                    // BZHEL reads el_hist without numbering and returns each matching history row.
                    // elType is passed by value, so the caller's value stays as it was.
                    productionSql = @$"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                             FROM assembly_status b
                             inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                             left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr  and a.process_code='{EscapeSqlLiteral(elType)}'
                             where 1=1 {filterWhere}";
                }
                else if(elSource.ToLower() == "el_hist")
                {
                    // The el_hist query has the same unnumbered shape as the BZHEL query, one row
                    // per history visit, with the caller's code in the join.
                    productionSql = @$"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                            FROM assembly_status b
                            inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                            left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code='{EscapeSqlLiteral(elType)} '
                            where 1=1 {filterWhere}";
                }
                
            }
                return productionSql;
        }


        /// <summary>
        /// Multi-code form of GetPalletAlone; matchPrefix chooses between a prefix match and an
        /// exact match on the pallet number.
        /// </summary>
        public static string GetPalletAloneMultiple(bool isDelegate, string inputPallet, string elSource, string[] elType, string startTime, string endTime, string wksId,bool matchPrefix)
        {
            string filterWhere = string.Empty;
            string productionSql = string.Empty;
            string elTypeparam = string.Join("','", elType.Select(EscapeSqlLiteral));

            if (string.IsNullOrEmpty(inputPallet) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputPallet))
            {
                if (matchPrefix)
                {
                    // With matchPrefix the pallet is matched by LIKE, so P1 becomes like 'P1%' and
                    // matches P1, P10 and P1A. Only quotes are escaped, so % or _ in the input
                    // also act as LIKE wildcards.
                    filterWhere = filterWhere + " and b.pallet_nbr like '" + EscapeSqlLiteral(inputPallet) + "%'";
                }
                else
                {
                    // Without matchPrefix it matches one exact pallet, as in GetPalletAlone.
                    filterWhere = filterWhere + " and b.pallet_nbr='" + EscapeSqlLiteral(inputPallet) + "'";
                }
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                filterWhere = filterWhere + " and a.wks_visit_date >='" + EscapeSqlLiteral(startTime) + "' and a.wks_visit_date < '" + EscapeSqlLiteral(endTime) + "'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                filterWhere = filterWhere + " and a.wks_id = '" + EscapeSqlLiteral(wksId) + "'";
            }

            if (isDelegate)
            {
                // The same delegate query as GetPalletAlone; the code list is not used.
                productionSql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                        FROM (
                            SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,
                            ROW_NUMBER() OVER(PARTITION BY b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                            FROM dbo.oem_assemblies b
                            left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr
                            where 1=1 {filterWhere}
                        )A WHERE rownums=1";

            }
            else
            {
                if (elSource.ToLower() == "el")
                {
                    // Gives one row per serial per listed code, holding the newest visit of each.
                    // An assembly lacking any listed visit is kept once with NULL EL columns.
                    productionSql = @$"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                              FROM (
                                  SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,
                                  ROW_NUMBER() OVER(PARTITION BY a.process_code,b.serial_nbr ORDER BY a.wks_visit_date desc) rownums 
                                  FROM assembly_status b
                                  inner join pack_pallets c  on b.pallet_nbr=c.pallet_nbr
                                  left join mes_level2_iface.dbo.el a  on a.serial_nbr=b.serial_nbr  and a.process_code in ('{elTypeparam}')
                                  where 1=1 {filterWhere}
                              )A WHERE rownums=1";
                }
                else if (elSource.ToLower() == "el_hist")
                {
                    // The el_hist query returns every matching history row for the listed codes,
                    // unnumbered.
                    productionSql = @$"SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr 
                            FROM assembly_status b
                            inner join pack_pallets c on b.pallet_nbr=c.pallet_nbr
                            left join mes_level2_iface.dbo.el_hist a on a.serial_nbr=b.serial_nbr and a.process_code in ('{elTypeparam} ')
                            where 1=1 {filterWhere}";
                }
            }
            return productionSql;
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a '...' literal: a'b becomes a''b.
        /// Null passes through as null. Nothing else is escaped, so commas and LIKE wildcards keep
        /// their meaning in the callers.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

    }

}
