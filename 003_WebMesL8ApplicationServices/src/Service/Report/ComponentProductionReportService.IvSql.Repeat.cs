/*
 * Static builders turn a serial, pallet, work order, container or check number, or a
 * comma-separated list of them, into one complete SQL select string that joins module records to
 * their iv or iv_hist rows, pallet data and sales order; none of them executes the text. Each
 * builder first doubles single quotes in the input, then picks a statement by three switches:
 * isDelegate selects the oem_assembly_2 and oem_pallets tables, isList turns commas into OR
 * clauses, and isIVMore replaces the whole statement with one that reads iv_hist instead of iv.
 * Switch combinations with no branch return an empty string. The remaining instance methods read
 * the plant list and read or insert oem_assembly_control rows through the repositories and unit of
 * work held by the partial class.
 */
using WebMes_L8.Application.Services.IService.IReport;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Repositories.WorkOrder;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Report
{
    public partial class ComponentProductionReportService: IComponentProductionReportService
    {
        /// <summary>
        /// Builds the lookup by serial number; in the delegate path the rows are ordered by
        /// b.wks_visit_date, while the non-delegate statements carry no order by, so their row
        /// order is left to the database.
        /// </summary>
        public static string GetSerialIV(bool isDelegate, string inputPallet, bool isList, bool isIVMore)
        {
            var sql = string.Empty;
            // Doubling quotes keeps an input such as O'1 inside the SQL literal as O''1. A null
            // input stays null; the single-value branches then concatenate it as an empty string,
            // while the list branches call Replace on it and throw NullReferenceException.
            inputPallet = inputPallet?.Replace("'", "''");
            // Delegate rows come from oem_assembly_2 and oem_pallets; sale_order is a constant
            // empty column and power_grade and current_grade are not selected, so callers get a
            // different column layout than from the non-delegate path.
            if(isDelegate)
            {
                if(!isList)
                {
                    sql = @"select c.pallet_nbr,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,b.pmax,b.voc,b.isc,
                               b.ff,b.vpm,b.ipm,b.env_temp,b.surf_temp,a.el_grade,a.final_grade,'' sale_order
                               from dbo.oem_assembly_2 a
                               left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                               left join dbo.oem_pallets c  on a.pallet_nbr=c.pallet_nbr
                               where a.serial_nbr='"+ inputPallet + @"' order by b.wks_visit_date asc";
                }
                else
                {
                    // Each comma becomes a closing quote plus a new OR term, so "S1,S2" ends up as
                    // "and ( a.serial_nbr ='S1' or a.serial_nbr ='S2')"; a trailing comma adds a
                    // term that matches an empty serial.
                    var plantIDFilter = inputPallet.Replace(",", "' or a.serial_nbr ='");
                    plantIDFilter = @"and ( a.serial_nbr ='" + plantIDFilter + "')";

                    // The "where 1=1" lets the filter be appended as-is, because it always starts
                    // with "and".
                    sql = @"select c.pallet_nbr,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,b.pmax,b.voc,b.isc,
                             b.ff,b.vpm,b.ipm,b.env_temp,b.surf_temp,a.el_grade,a.final_grade,'' sale_order
                             from dbo.oem_assembly_2 a
                             left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                             left join dbo.oem_pallets c  on a.pallet_nbr=c.pallet_nbr
                             where 1=1 "+ plantIDFilter + @" order by b.wks_visit_date asc";
                }
            }
            else
            {
                if (!isList)
                {
                    // This statement is driven from iv b, but the where clause on a.serial_nbr
                    // discards iv rows with no assembly_status match, so a serial with no iv row
                    // returns no rows at all. Tables here carry the explicit mes_main database
                    // prefix.
                    sql = @"select a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                               ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                               from  mes_level2_iface.dbo.iv b
							   left join  mes_main.dbo.assembly_status a on a.serial_nbr=b.serial_nbr
                               left join mes_main.dbo.wo_mfg d  on a.workorder=d.workorder
							   left join mes_main.dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                where a.serial_nbr='"+ inputPallet + "'";
                    // The IvMore statement replaces the one above entirely rather than adding to
                    // it.
                    if (isIVMore)
                    {
                        // Driven from assembly_status with iv_hist left joined, so a serial with
                        // no history still returns one row with null measurement columns, and one
                        // row per history entry otherwise; the unprefixed dbo tables resolve in
                        // the connection's current database.
                        sql = @"select a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                    ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                    from dbo.assembly_status a
                                    left join dbo.wo_mfg d on a.workorder=d.workorder
                                    left join mes_level2_iface.dbo.iv_hist b on a.serial_nbr=b.serial_nbr
                                    left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                    where a.serial_nbr='"+ inputPallet + @"'";
                    }
                }
                else
                {
                    // Same comma-to-OR expansion as the delegate list branch, with a leading space
                    // because the where clause here ends in "1=1 ".
                    var plantIDFilter = inputPallet.Replace(",", "' or a.serial_nbr ='");
                    plantIDFilter = " and ( a.serial_nbr ='" + plantIDFilter + "')";

                    // Like the single-value iv query, this one is driven from iv b, so listed
                    // serials that have no iv row are absent from the result.
                    sql = @"select a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                               ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                              from  mes_level2_iface.dbo.iv b
							   left join  dbo.assembly_status a on a.serial_nbr=b.serial_nbr
                               left join dbo.wo_mfg d  on a.workorder=d.workorder
							   left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                               where  1=1 " + plantIDFilter ;
                    // Swaps the source to iv_hist while keeping the iv-driven join order, so
                    // serials with no history row are dropped rather than returned with nulls.
                    if (isIVMore)
                    {
                        sql = @"select a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                    ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                  from  mes_level2_iface.dbo.iv_hist b
								 left join  dbo.assembly_status a on a.serial_nbr=b.serial_nbr
                                 left join dbo.wo_mfg d  on a.workorder=d.workorder
								 left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                 where  1=1 " + plantIDFilter;
                    }
                }
            }

            return sql;
        }

        /// <summary>
        /// Builds the lookup by pallet number; the structure mirrors GetSerialIV, with an
        /// additional matchPrefix switch that only affects the non-delegate single-value path.
        /// </summary>
        public static string GetPalletIV(bool isDelegate, string inputPallet, bool isList, string barcodeType, bool isIVMore, bool matchPrefix)
        {
            var sql = string.Empty;
            // Quote doubling happens before any branch, so both the equality and the LIKE filters
            // receive the escaped text; the null behaviour matches GetSerialIV.
            inputPallet = inputPallet?.Replace("'", "''");
            if (isDelegate)
            {
                // The delegate single-pallet query returns every oem_assembly_2 module on that
                // pallet, one row per matching iv row, ordered by visit date.
                if (!isList)
                {
                    sql = @"select c.pallet_nbr,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,b.pmax,b.voc,b.isc,
                               b.ff,b.vpm,b.ipm,b.env_temp,b.surf_temp,a.el_grade,a.final_grade,'' sale_order
                               from dbo.oem_assembly_2 a
                               left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                               left join dbo.oem_pallets c  on a.pallet_nbr=c.pallet_nbr
                               where a.pallet_nbr = '" + inputPallet + "' order by b.wks_visit_date asc";
                }
                else
                {
                    // "P1,P2" becomes "and ( a.pallet_nbr ='P1' or a.pallet_nbr ='P2')", so
                    // matching stays exact for every listed pallet.
                    var plantIDFilter = inputPallet.Replace(",", "' or a.pallet_nbr ='");
                    plantIDFilter = @"and ( a.pallet_nbr ='" + plantIDFilter + "')";

                    sql = @"select c.pallet_nbr,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,b.pmax,b.voc,b.isc,
                             b.ff,b.vpm,b.ipm,b.env_temp,b.surf_temp,a.el_grade,a.final_grade,'' sale_order
                             from dbo.oem_assembly_2 a
                             left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                             left join dbo.oem_pallets c  on a.pallet_nbr=c.pallet_nbr
                             where 1=1 "+plantIDFilter + " order by b.wks_visit_date asc";
                }

            }
            else
            {
                if (!isList)
                {
                    // With matchPrefix, "P12" gives "a.pallet_nbr like 'P12%'", which also matches
                    // P123 and P12-A; only quotes are escaped, so a % or _ typed in the input also
                    // acts as a LIKE wildcard. Without it, only the exact pallet matches.
                    string palletFilter = matchPrefix? "a.pallet_nbr like '" + inputPallet + "%'": "a.pallet_nbr = '" + inputPallet + "'";
                    // The shared palletFilter is appended directly after "where", so both this
                    // statement and its iv_hist replacement apply the same exact or prefix match.
                    sql = @"select a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                               ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                               from  mes_level2_iface.dbo.iv b
							   left join  mes_main.dbo.assembly_status a on a.serial_nbr=b.serial_nbr
                               left join mes_main.dbo.wo_mfg d  on a.workorder=d.workorder
							   left join mes_main.dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                where "+ palletFilter;
                    // The history variant is driven from assembly_status, so modules on the pallet
                    // with no iv_hist row still appear with null measurements, unlike the
                    // iv-driven query above.
                    if (isIVMore)
                    {
                        sql = @"select a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                    ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                    from dbo.assembly_status a
                                    left join dbo.wo_mfg d on a.workorder=d.workorder
                                    left join mes_level2_iface.dbo.iv_hist b on a.serial_nbr=b.serial_nbr
                                    left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                    where " + palletFilter;
                    }
                }
                else
                {
                    // The list branch builds exact OR terms only; a list with matchPrefix set
                    // still matches whole pallet numbers.
                    var plantIDFilter = inputPallet.Replace(",", "' or a.pallet_nbr ='");
                    plantIDFilter = " and ( a.pallet_nbr ='" + plantIDFilter + "')";

                    sql = @"select a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                               ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                              from  mes_level2_iface.dbo.iv b
							   left join  dbo.assembly_status a on a.serial_nbr=b.serial_nbr
                               left join dbo.wo_mfg d  on a.workorder=d.workorder
							   left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                               where  1=1 " + plantIDFilter ;
                    // As in GetSerialIV, the list history query keeps iv_hist as the driving
                    // table, so pallets whose modules have no history return no rows.
                    if (isIVMore)
                    {
                        sql = @"select a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                    ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                  from  mes_level2_iface.dbo.iv_hist b
								 left join  dbo.assembly_status a on a.serial_nbr=b.serial_nbr
                                 left join dbo.wo_mfg d  on a.workorder=d.workorder
								 left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                 where  1=1 " + plantIDFilter ;
                    }
                }
            }

            return sql;
        }

        /// <summary>
        /// Builds the lookup by work order, but in the non-delegate list path the input is read as
        /// serials or pallets according to barcodeType; any barcodeType other than SERIAL or PALLET
        /// leaves that path returning an empty string.
        /// </summary>
        public static string GetWorkorderIV(bool isDelegate, string inputPallet, bool isList, string barcodeType, bool isIVMore)
        {
            var sql = string.Empty;
            inputPallet = inputPallet?.Replace("'", "''");
            if (isDelegate)
            {
                if(!isList)
                {
                    // No iv join here: measurements are read from oem_assembly_2 itself, with
                    // plant_id returned as wks_id and create_date as wks_visit_date, so each
                    // module yields exactly one row and the column names still line up with the
                    // other queries.
                    sql = @"select c.pallet_nbr,c.container_nbr,c.check_nbr,a.serial_nbr,a.plant_id wks_id,a.create_date wks_visit_date,a.pmax,a.voc,a.isc,
                                a.ff,a.vpm,a.ipm,a.env_temp,a.surf_temp,a.el_grade,a.final_grade,'' sale_order
                                from dbo.oem_assembly_2 a
                                left join dbo.oem_pallets c on a.pallet_nbr=c.pallet_nbr
                                where a.workorder = '"+ inputPallet +"'";
                }
                else
                {
                    // "W1,W2" becomes "and ( a.workorder ='W1' or a.workorder ='W2')", giving one
                    // row per module across all listed work orders.
                    var plantIDFilter = inputPallet.Replace(",", "' or a.workorder ='");
                    plantIDFilter = @"and ( a.workorder ='" + plantIDFilter + "')";

                    sql = @"select c.pallet_nbr,c.container_nbr,c.check_nbr,a.serial_nbr,a.plant_id wks_id,a.create_date wks_visit_date,a.pmax,a.voc,a.isc,
                                a.ff,a.vpm,a.ipm,a.env_temp,a.surf_temp,a.el_grade,a.final_grade,'' sale_order
                                from dbo.oem_assembly_2 a
                                left join dbo.oem_pallets c  on a.pallet_nbr=c.pallet_nbr
                                where 1=1 "+ plantIDFilter;
                }

            }
            else
            {
                if (!isList)
                {
                    // top(1000000) caps the result at one million rows; driving from
                    // assembly_status keeps modules without iv rows, shown with null measurements,
                    // and a module with several iv rows appears once per row.
                    sql = @"select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                 ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                 from dbo.assembly_status a
                                 left join dbo.wo_mfg d  on a.workorder=d.workorder
                                 left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                                 left join dbo.pack_pallets c on a.pallet_nbr=c.pallet_nbr
                                 where a.workorder ='"+ inputPallet + "'";
                    // The history statement keeps the same driving table, filter and cap, changing
                    // only iv to iv_hist.
                    if (isIVMore)
                    {
                        sql = @"select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                 ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                 from dbo.assembly_status a
                                 left join dbo.wo_mfg d on a.workorder=d.workorder
                                 left join mes_level2_iface.dbo.iv_hist b on a.serial_nbr=b.serial_nbr
                                 left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                 where a.workorder ='" +inputPallet+ "'";
                    }
                }
                else
                {
                    // In this branch the input is matched against serial numbers, not work orders,
                    // and the result is ordered by visit date.
                    if (barcodeType == "SERIAL")
                    {
                        var plantIDFilter = inputPallet.Replace(",", "' or a.serial_nbr ='");
                        plantIDFilter = "and ( a.serial_nbr ='" + plantIDFilter + "')";

                        sql = @"select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                from dbo.assembly_status a
                                left join dbo.wo_mfg d on a.workorder=d.workorder
                                left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                                left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                where 1=1 " + plantIDFilter + " order by b.wks_visit_date asc";
                        if (isIVMore)
                        {
                            // This history variant selects c.pallet_nbr rather than a.pallet_nbr,
                            // so pallet_nbr comes back null for modules whose pallet has no
                            // pack_pallets row.
                            sql = @"select top(1000000) c.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                   ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order 
                                   from dbo.assembly_status a
                                   left join dbo.wo_mfg d  on a.workorder=d.workorder
                                   left join mes_level2_iface.dbo.iv_hist b on a.serial_nbr=b.serial_nbr
                                   left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                   where 1=1 " + plantIDFilter + " order by b.wks_visit_date asc";
                        }
                    }
                    // This is a separate if rather than else-if; because barcodeType cannot equal
                    // both strings, at most one of the two blocks assigns sql.
                    if (barcodeType == "PALLET")
                    {
                        var plantIDFilter = inputPallet.Replace(",", "' or a.pallet_nbr ='");
                        // Pallet list expansion: "P1,P2" gives "and ( a.pallet_nbr ='P1' or
                        // a.pallet_nbr ='P2')", returning every module on those pallets.
                        plantIDFilter = "and ( a.pallet_nbr ='" + plantIDFilter + "')";

                        sql = @"select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                from dbo.assembly_status a
                                left join dbo.wo_mfg d on a.workorder=d.workorder
                                left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                                left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                where 1=1 " + plantIDFilter + " order by b.wks_visit_date asc";

                        if (isIVMore)
                        {
                            // As in the serial branch, the history variant takes pallet_nbr from
                            // pack_pallets (c) rather than from assembly_status.
                            sql = @"select top(1000000) c.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                   ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                   from dbo.assembly_status a
                                   left join dbo.wo_mfg d  on a.workorder=d.workorder
                                   left join mes_level2_iface.dbo.iv_hist b on a.serial_nbr=b.serial_nbr
                                   left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                   where 1=1 " + plantIDFilter + " order by b.wks_visit_date asc";
                        }
                    }
                }
            }

            return sql;
        }

        /// <summary>
        /// Only the non-delegate single-value combination produces a statement; delegate or list
        /// calls get an empty string back.
        /// </summary>
        public static string GetContainerIV(bool isDelegate, string inputPallet, bool isList, bool isIVMore)
        {
            var sql = string.Empty;
            inputPallet = inputPallet?.Replace("'", "''");
            if (!isDelegate)
            {
                if (!isList)
                {
                    // The filter is on c.container_nbr from the left-joined pack_pallets, so only
                    // modules whose pallet has a pack_pallets row in that container are returned;
                    // rows are grouped by pallet, then by visit date. The closing quote runs
                    // straight into "order by", which T-SQL accepts.
                    sql = @"select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                 ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                 from dbo.assembly_status a
                                 left join dbo.wo_mfg d on a.workorder=d.workorder
                                 left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                                 left join dbo.pack_pallets c on a.pallet_nbr=c.pallet_nbr
                                 where c.container_nbr='"+ inputPallet + "'order by c.pallet_nbr, b.wks_visit_date asc ";
                    // Same container filter and ordering, reading iv_hist so every historical iv
                    // row of each module is listed.
                    if (isIVMore)
                    {
                        sql = @"select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                   ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                   from dbo.assembly_status a
                                   left join dbo.wo_mfg d on a.workorder=d.workorder
                                   left join mes_level2_iface.dbo.iv_hist b on a.serial_nbr=b.serial_nbr
                                   left join dbo.pack_pallets c on a.pallet_nbr=c.pallet_nbr
                                   where c.container_nbr='" + inputPallet + "'order by c.pallet_nbr, b.wks_visit_date asc ";
                    }
                }
                 
            }
            return sql;
        }

        /// <summary>
        /// Same container lookup as GetContainerIV, but pallets are matched through the WH
        /// database's tcontainerpallet table instead of pack_pallets; only non-delegate
        /// single-value calls produce SQL.
        /// </summary>
        public static string GetWMSContainerIV(bool isDelegate, string inputPallet, bool isList, bool isIVMore)
        {
            var sql = string.Empty;
            inputPallet = inputPallet?.Replace("'", "''");
            if (!isDelegate)
            {
                if (!isList)
                {
                    // containerno is aliased to container_nbr and check_nbr is returned as an
                    // empty constant, so the column layout matches GetContainerIV; the filter on
                    // c.containerno keeps only modules whose pallet appears in tcontainerpallet.
                    sql = @" select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.containerno container_nbr,'' check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                             ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                             from dbo.assembly_status a
                             left join dbo.wo_mfg d  on a.workorder=d.workorder
                             left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                             left join [WH].[dbo].[tcontainerpallet] c  on a.pallet_nbr=c.palletno
                              where c.containerno='" + inputPallet + "'order by c.palletno, b.wks_visit_date asc ";
                    // The history variant changes only iv to iv_hist; the leading line break
                    // inside the literal does not affect the statement.
                    if (isIVMore)
                    {
                        sql = @"
                             select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.containerno container_nbr,'' check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                             ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                             from dbo.assembly_status a
                             left join dbo.wo_mfg d  on a.workorder=d.workorder
                             left join mes_level2_iface.dbo.iv_hist b on a.serial_nbr=b.serial_nbr
                             left join [WH].[dbo].[tcontainerpallet] c on a.pallet_nbr=c.palletno
                             where c.containerno='" + inputPallet + "'order by c.palletno, b.wks_visit_date asc ";
                    }
                }

            }
            return sql;
        }

        /// <summary>
        /// Looks up modules by the check number stored on pack_pallets; like the container
        /// builders, only non-delegate single-value calls yield SQL and all other combinations
        /// return an empty string.
        /// </summary>
        public static string GetChknberIV(bool isDelegate, string inputPallet, bool isList, bool isIVMore)
        {
            var sql = string.Empty;
            inputPallet = inputPallet?.Replace("'", "''");
            if (!isDelegate)
            {
                if (!isList)
                {
                    // Filtering on c.check_nbr drops modules whose pallet has no pack_pallets row;
                    // results are ordered by pallet, then by visit date.
                    sql = @"select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                 ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                 from dbo.assembly_status a
                                 left join dbo.wo_mfg d  on a.workorder=d.workorder
                                 left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                                 left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                 where c.check_nbr='" + inputPallet + "'order by c.pallet_nbr, b.wks_visit_date asc ";
                    // Same filter and ordering against iv_hist, so a module appears once per
                    // history row.
                    if (isIVMore)
                    {
                        sql = @"select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                   ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                   from dbo.assembly_status a
                                   left join dbo.wo_mfg d  on a.workorder=d.workorder
                                   left join mes_level2_iface.dbo.iv_hist b on a.serial_nbr=b.serial_nbr
                                   left join dbo.pack_pallets c on a.pallet_nbr=c.pallet_nbr
                                   where c.check_nbr='" + inputPallet + "'order by c.pallet_nbr, b.wks_visit_date asc ";
                    }
                }

            }
            return sql;

        }

        /// <summary>
        /// Returns plant_id and plant_desc for every row of valid_plant through the repository's
        /// raw-SQL call, as untyped objects.
        /// </summary>
        public List<object> GetList()
        {
            var sql = @"select plant_id,plant_desc" +
                " from dbo.valid_plant" ;
            return _validPlantRepository.GetBySQL(sql);
        }

        /// <summary>
        /// Inserts the whole list through one ListAdd call made inside _unitOfWork.InTran, and
        /// returns the bool that InTran produces from that call.
        /// </summary>
        public bool SaveData(List<oem_assembly_control> list)
        {
            return _unitOfWork.InTran(() => 
            {
                return _oemAssemblyControlRepository.ListAdd(list);
            });
        }

        /// <summary>
        /// Returns only rows whose plant_id equals the argument, newest create_date first; ToList
        /// materialises the query before it is returned.
        /// </summary>
        public List<oem_assembly_control> DataList(string plant_id)
        {
            var query = _oemAssemblyControlRepository.QueryList(s => s.plant_id == plant_id).OrderByDescending(s => s.create_date).ToList();
            return query;
        }
    }
}
