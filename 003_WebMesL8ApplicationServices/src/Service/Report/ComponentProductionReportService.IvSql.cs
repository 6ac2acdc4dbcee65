/*
 * Builds SQL Server query text that returns module test measurements (pmax, voc, isc, ff, vpm, ipm
 * and temperatures) with grades, pallet, container, check number and sale order. It also serves a
 * plant list and a plant's assembly control records through repositories. Each Get…IV builder
 * takes the same flags. isDelegate picks the oem_assembly_2 and oem_pallets tables instead of
 * assembly_status, wo_mfg and pack_pallets, isList switches from one value to a comma-separated
 * list, and isIVMore swaps the iv table for iv_hist. Single values are quote-escaped up front by
 * EscapeSqlLiteral, while lists are split, escaped and OR-joined by BuildOrCondition; the builders
 * only return text and execute nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using Newtonsoft.Json.Linq;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity;

namespace WebMes_L8.Application.Services.Service.Report {
    public partial class ComponentProductionReportService : IComponentProductionReportService {
        #region ==SQL==

        /// <summary>
        /// Turns a comma-separated list into an OR chain of equality tests on column. Each item is
        /// trimmed of spaces, then of surrounding single quotes, then escaped, so " A1,'B2'" on
        /// a.serial_nbr gives a.serial_nbr ='A1' or a.serial_nbr ='B2'. An empty item, as in
        /// "A1,,B2", still yields a test against ''. A null list throws from Split. Callers wrap
        /// the result in "and ( ... )" so the chain stays grouped against the rest of the where
        /// clause.
        /// </summary>
        private static string BuildOrCondition(string column, string inputList) {
            var items = inputList.Split(',').Select(s => EscapeSqlLiteral(s.Trim().Trim('\'')));
            return string.Join(" or ", items.Select(s => $"{column} ='{s}'"));
        }

        /// <summary>
        /// Serial lookup, one row per test visit of each module. Delegate queries read
        /// oem_assembly_2 with iv and oem_pallets, fill sale_order with '' and omit power_grade and
        /// current_grade; they are ordered oldest visit first. Non-delegate queries add grades and
        /// sale_order from assembly_status and wo_mfg and are unordered.
        /// </summary>
        public static string GetSerialIV(bool isDelegate, string inputPallet, bool isList, bool isIVMore) {
            // Only the single-value path escapes here. List input must reach BuildOrCondition
            // unescaped, because that method escapes each item itself, and escaping twice would
            // turn O'K into O''''K.
            if (!isList) inputPallet = EscapeSqlLiteral(inputPallet);
            string strSQL = string.Empty;
            if (isDelegate) {
                if (isList == false) {
                    // Starting from oem_assembly_2 with left joins means a serial known there but
                    // lacking any iv row still comes back once, with null measurement columns.
                    strSQL = $@"select c.pallet_nbr,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,b.pmax,b.voc,b.isc,
                               b.ff,b.vpm,b.ipm,b.env_temp,b.surf_temp,a.el_grade,a.final_grade,'' sale_order
                               from dbo.oem_assembly_2 a
                               left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                               left join dbo.oem_pallets c  on a.pallet_nbr=c.pallet_nbr
                               where a.serial_nbr='{inputPallet}' order by b.wks_visit_date asc";
                } else {
                    // The leading "and" depends on the "where 1=1" in the statement below, which
                    // gives the appended condition something to attach to.
                    string secondCondition = $"and ( {BuildOrCondition("a.serial_nbr", inputPallet)})";
                    strSQL = $@"select c.pallet_nbr,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,b.pmax,b.voc,b.isc,
                             b.ff,b.vpm,b.ipm,b.env_temp,b.surf_temp,a.el_grade,a.final_grade,'' sale_order
                             from dbo.oem_assembly_2 a
                             left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                             left join dbo.oem_pallets c  on a.pallet_nbr=c.pallet_nbr
                             where 1=1 {secondCondition} order by b.wks_visit_date asc";
                }
            } else {
                if (isList == false) {
                    // Starts from iv and left-joins assembly_status but filters on a.serial_nbr,
                    // so only serials that have an iv row are returned. These tables carry the
                    // mes_main database name explicitly.
                    strSQL = $@"select a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                               ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                               from  mes_level2_iface.dbo.iv b
							   left join  mes_main.dbo.assembly_status a on a.serial_nbr=b.serial_nbr
                               left join mes_main.dbo.wo_mfg d  on a.workorder=d.workorder
							   left join mes_main.dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                where a.serial_nbr='{inputPallet}'";

                    // isIVMore replaces the whole statement rather than editing it. It starts from
                    // assembly_status and joins iv_hist, so a known serial with no iv_hist row
                    // still returns one row with null test columns. These tables resolve against
                    // dbo of the connection's current database.
                    if (isIVMore) {
                        strSQL = $@"select a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                    ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                    from dbo.assembly_status a
                                    left join dbo.wo_mfg d on a.workorder=d.workorder
                                    left join mes_level2_iface.dbo.iv_hist b on a.serial_nbr=b.serial_nbr
                                    left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                    where a.serial_nbr='{inputPallet}'";
                    }
                } else {
                    // The list variants name dbo tables without a database prefix, unlike the
                    // single-value query above.
                    string secondCondition = $" and ( {BuildOrCondition("a.serial_nbr", inputPallet)})";
                    strSQL = $@"select a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                               ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                              from  mes_level2_iface.dbo.iv b
							   left join  dbo.assembly_status a on a.serial_nbr=b.serial_nbr
                               left join dbo.wo_mfg d  on a.workorder=d.workorder
							   left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                               where  1=1 {secondCondition}";
                    // This list version keeps iv_hist as the driving table, so serials without
                    // history rows are left out of the result.
                    if (isIVMore) {
                        strSQL = $@"select a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                    ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                  from  mes_level2_iface.dbo.iv_hist b
								 left join  dbo.assembly_status a on a.serial_nbr=b.serial_nbr
                                 left join dbo.wo_mfg d  on a.workorder=d.workorder
								 left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                 where  1=1 {secondCondition}";
                    }
                }
            }
            return strSQL;
        }

        /// <summary>
        /// Pallet lookup returning every module on the given pallets. It uses the same query shapes
        /// as GetSerialIV, with matching on pallet_nbr instead. matchPrefix only affects the
        /// non-delegate single-value case.
        /// </summary>
        public static string GetPalletIV(bool isDelegate, string inputPallet, bool isList, string barcodeType, bool isIVMore, bool matchPrefix) {
            if (!isList) inputPallet = EscapeSqlLiteral(inputPallet);
            string strSQL = string.Empty;
            if (isDelegate) {
                if (isList == false) {
                    strSQL = $@"select c.pallet_nbr,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,b.pmax,b.voc,b.isc,
                               b.ff,b.vpm,b.ipm,b.env_temp,b.surf_temp,a.el_grade,a.final_grade,'' sale_order
                               from dbo.oem_assembly_2 a
                               left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                               left join dbo.oem_pallets c  on a.pallet_nbr=c.pallet_nbr
                               where a.pallet_nbr = '{inputPallet}' order by b.wks_visit_date asc";
                } else {
                    string secondCondition = $"and ( {BuildOrCondition("a.pallet_nbr", inputPallet)})";
                    strSQL = $@"select c.pallet_nbr,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,b.pmax,b.voc,b.isc,
                             b.ff,b.vpm,b.ipm,b.env_temp,b.surf_temp,a.el_grade,a.final_grade,'' sale_order
                             from dbo.oem_assembly_2 a
                             left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                             left join dbo.oem_pallets c  on a.pallet_nbr=c.pallet_nbr
                             where 1=1 {secondCondition} order by b.wks_visit_date asc";
                }
            } else {
                if (isList == false) {
                    //单条pallet可按前缀模糊查询
                    var pallet_id_where = matchPrefix ? $"a.pallet_nbr like '{inputPallet}%'" : $"a.pallet_nbr = '{inputPallet}'";
                    // With matchPrefix, P123 becomes a.pallet_nbr like 'P123%' and also matches
                    // P1230001. A % or _ in the input acts as a wildcard as well, since escaping
                    // only doubles quotes. The same where text is reused by the isIVMore statement
                    // below.
                    strSQL = $@"select a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                               ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                               from  mes_level2_iface.dbo.iv b
							   left join  mes_main.dbo.assembly_status a on a.serial_nbr=b.serial_nbr
                               left join mes_main.dbo.wo_mfg d  on a.workorder=d.workorder
							   left join mes_main.dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                where {pallet_id_where}";

                    if (isIVMore) {
                        strSQL = $@"select a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                    ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                    from dbo.assembly_status a
                                    left join dbo.wo_mfg d on a.workorder=d.workorder
                                    left join mes_level2_iface.dbo.iv_hist b on a.serial_nbr=b.serial_nbr
                                    left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                    where {pallet_id_where}";
                    }
                } else {
                    // Pallets in a list are always matched exactly; prefix matching is not applied
                    // here.
                    string secondCondition = $" and ( {BuildOrCondition("a.pallet_nbr", inputPallet)})";
                    strSQL = $@"select a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                               ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                              from  mes_level2_iface.dbo.iv b
							   left join  dbo.assembly_status a on a.serial_nbr=b.serial_nbr
                               left join dbo.wo_mfg d  on a.workorder=d.workorder
							   left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                               where  1=1 {secondCondition}";
                    if (isIVMore) {
                        strSQL = $@"select a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                    ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                  from  mes_level2_iface.dbo.iv_hist b
								 left join  dbo.assembly_status a on a.serial_nbr=b.serial_nbr
                                 left join dbo.wo_mfg d  on a.workorder=d.workorder
								 left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                 where  1=1 {secondCondition}";
                    }
                }
            }
            return strSQL;
        }

        /// <summary>
        /// Work order lookup. The delegate variants read measurements straight from oem_assembly_2
        /// without joining iv. They expose plant_id as wks_id and create_date as wks_visit_date so
        /// the column names line up with the iv-based queries.
        /// </summary>
        public static string GetWorkorderIV(bool isDelegate, string inputPallet, bool isList, string barcodeType, bool isIVMore) {
            if (!isList) inputPallet = EscapeSqlLiteral(inputPallet);
            string strSQL = string.Empty;
            if (isDelegate) {
                if (isList == false) {
                    strSQL = $@"select c.pallet_nbr,c.container_nbr,c.check_nbr,a.serial_nbr,a.plant_id wks_id,a.create_date wks_visit_date,a.pmax,a.voc,a.isc,
                                a.ff,a.vpm,a.ipm,a.env_temp,a.surf_temp,a.el_grade,a.final_grade,'' sale_order
                                from dbo.oem_assembly_2 a
                                left join dbo.oem_pallets c on a.pallet_nbr=c.pallet_nbr
                                where a.workorder = '{inputPallet}'";
                } else {
                    string secondCondition = $"and ( {BuildOrCondition("a.workorder", inputPallet)})";

                    strSQL = $@"select c.pallet_nbr,c.container_nbr,c.check_nbr,a.serial_nbr,a.plant_id wks_id,a.create_date wks_visit_date,a.pmax,a.voc,a.isc,
                                a.ff,a.vpm,a.ipm,a.env_temp,a.surf_temp,a.el_grade,a.final_grade,'' sale_order
                                from dbo.oem_assembly_2 a
                                left join dbo.oem_pallets c  on a.pallet_nbr=c.pallet_nbr
                                where 1=1 {secondCondition}";
                }
            } else {
                if (isList == false) {
                    // top(1000000) caps a large work order at one million rows. There is no order
                    // by, so which rows remain under the cap is left to the server.
                    strSQL = $@"select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                 ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                 from dbo.assembly_status a
                                 left join dbo.wo_mfg d  on a.workorder=d.workorder
                                 left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                                 left join dbo.pack_pallets c on a.pallet_nbr=c.pallet_nbr
                                 where a.workorder ='{inputPallet}'";

                    // Same filter over iv_hist, so a module appears once for each of its iv_hist
                    // rows.
                    if (isIVMore) {
                        strSQL = $@"select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                 ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                 from dbo.assembly_status a
                                 left join dbo.wo_mfg d on a.workorder=d.workorder
                                 left join mes_level2_iface.dbo.iv_hist b on a.serial_nbr=b.serial_nbr
                                 left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                 where a.workorder ='{inputPallet}'";
                    }
                } else {
                    // For list input the non-delegate result depends on barcodeType. The exact,
                    // case-sensitive strings "SERIAL" and "PALLET" each build their own OR
                    // condition. Any other value, including null, leaves strSQL empty.
                    if (barcodeType == "SERIAL") {
                        string secondCondition = $"and ( {BuildOrCondition("a.serial_nbr", inputPallet)})";
                        strSQL = $@"select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                from dbo.assembly_status a
                                left join dbo.wo_mfg d on a.workorder=d.workorder
                                left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                                left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                where 1=1 {secondCondition} order by b.wks_visit_date asc";
                        if (isIVMore) {
                            strSQL = $@"select top(1000000) c.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                   ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order 
                                   from dbo.assembly_status a
                                   left join dbo.wo_mfg d  on a.workorder=d.workorder
                                   left join mes_level2_iface.dbo.iv_hist b on a.serial_nbr=b.serial_nbr
                                   left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                   where 1=1 {secondCondition} order by b.wks_visit_date asc";
                        }
                    }
                    // This is a separate if rather than else-if. Because one string cannot equal
                    // both constants, at most one of the two branches runs.
                    if (barcodeType == "PALLET") {
                        string secondCondition = $"and ( {BuildOrCondition("a.pallet_nbr", inputPallet)})";
                        strSQL = $@"select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                from dbo.assembly_status a
                                left join dbo.wo_mfg d on a.workorder=d.workorder
                                left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                                left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                where 1=1 {secondCondition} order by b.wks_visit_date asc";
                        if (isIVMore) {
                            strSQL = $@"select top(1000000) c.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                   ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                   from dbo.assembly_status a
                                   left join dbo.wo_mfg d  on a.workorder=d.workorder
                                   left join mes_level2_iface.dbo.iv_hist b on a.serial_nbr=b.serial_nbr
                                   left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                   where 1=1 {secondCondition} order by b.wks_visit_date asc";
                        }
                    }
                }
            }
            return strSQL;
        }

        /// <summary>
        /// Container lookup. Only the non-delegate single-value query is built, so any delegate or
        /// list request returns the empty string. Filtering on a column of the left-joined
        /// pack_pallets means only modules whose pallet carries that container come back. Rows are
        /// sorted by pallet, then by visit date.
        /// </summary>
        public static string GetContainerIV(bool isDelegate, string inputPallet, bool isList, bool isIVMore) {
            if (!isList) inputPallet = EscapeSqlLiteral(inputPallet);
            string strSQL = string.Empty;
            if (isDelegate == false && isList == false) {
                strSQL = $@"select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                 ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                 from dbo.assembly_status a
                                 left join dbo.wo_mfg d on a.workorder=d.workorder
                                 left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                                 left join dbo.pack_pallets c on a.pallet_nbr=c.pallet_nbr
                                 where c.container_nbr='{inputPallet}'order by c.pallet_nbr, b.wks_visit_date asc ";
                // The iv_hist variant keeps the same filter and sort, with one row per iv_hist
                // record.
                if (isIVMore) {
                    strSQL = $@"select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                   ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                   from dbo.assembly_status a
                                   left join dbo.wo_mfg d on a.workorder=d.workorder
                                   left join mes_level2_iface.dbo.iv_hist b on a.serial_nbr=b.serial_nbr
                                   left join dbo.pack_pallets c on a.pallet_nbr=c.pallet_nbr
                                   where c.container_nbr='{inputPallet}'order by c.pallet_nbr, b.wks_visit_date asc ";
                }
            }
            return strSQL;

        }

        /// <summary>
        /// Same rules as GetContainerIV, but container membership comes from
        /// [WH].[dbo].[tcontainerpallet], joined on palletno. containerno is aliased to
        /// container_nbr and check_nbr is returned as '' so the column names match
        /// GetContainerIV's.
        /// </summary>
        public static string GetWMSContainerIV(bool isDelegate, string inputPallet, bool isList, bool isIVMore) {
            if (!isList) inputPallet = EscapeSqlLiteral(inputPallet);
            string strSQL = string.Empty;
            if (isDelegate == false && isList == false) {
                strSQL = $@" select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.containerno container_nbr,'' check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                             ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                             from dbo.assembly_status a
                             left join dbo.wo_mfg d  on a.workorder=d.workorder
                             left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                             left join [WH].[dbo].[tcontainerpallet] c  on a.pallet_nbr=c.palletno
                              where c.containerno='{inputPallet}'order by c.palletno, b.wks_visit_date asc ";
                if (isIVMore) {
                    strSQL = $@"
                             select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.containerno container_nbr,'' check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                             ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                             from dbo.assembly_status a
                             left join dbo.wo_mfg d  on a.workorder=d.workorder
                             left join mes_level2_iface.dbo.iv_hist b on a.serial_nbr=b.serial_nbr
                             left join [WH].[dbo].[tcontainerpallet] c on a.pallet_nbr=c.palletno
                             where c.containerno='{inputPallet}'order by c.palletno, b.wks_visit_date asc ";
                }
            }
            return strSQL;

        }

        /// <summary>
        /// Check number lookup following the same rules as GetContainerIV. Only non-delegate single
        /// values produce SQL, and the filter is on pack_pallets.check_nbr, sorted by pallet, then
        /// visit date.
        /// </summary>
        public static string GetChknberIV(bool isDelegate, string inputPallet, bool isList, bool isIVMore) {
            if (!isList) inputPallet = EscapeSqlLiteral(inputPallet);
            string strSQL = string.Empty;
            if (isDelegate == false && isList == false) {
                strSQL = $@"select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                 ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                 from dbo.assembly_status a
                                 left join dbo.wo_mfg d  on a.workorder=d.workorder
                                 left join mes_level2_iface.dbo.iv b on a.serial_nbr=b.serial_nbr
                                 left join dbo.pack_pallets c  on a.pallet_nbr=c.pallet_nbr
                                 where c.check_nbr='{inputPallet}'order by c.pallet_nbr, b.wks_visit_date asc ";
                // Swapping iv for iv_hist here changes only the measurement source; filter and
                // order stay the same.
                if (isIVMore) {
                    strSQL = $@"select top(1000000) a.pallet_nbr,a.power_grade,a.current_grade,c.container_nbr,c.check_nbr,a.serial_nbr,b.wks_id,b.wks_visit_date,pmax,voc,isc,
                                   ff,vpm,ipm,env_temp,surf_temp,a.el_grade,a.final_grade,d.sale_order
                                   from dbo.assembly_status a
                                   left join dbo.wo_mfg d  on a.workorder=d.workorder
                                   left join mes_level2_iface.dbo.iv_hist b on a.serial_nbr=b.serial_nbr
                                   left join dbo.pack_pallets c on a.pallet_nbr=c.pallet_nbr
                                   where c.check_nbr='{inputPallet}'order by c.pallet_nbr, b.wks_visit_date asc ";
                }
            }
            return strSQL;
        }
        #endregion

        /// <summary>
        /// Selects plant_id and plant_desc from valid_plant. The shape of each returned object is
        /// whatever the repository's GetBySQL yields.
        /// </summary>
        public List<object> GetList() {
            string strSQL = $@"select plant_id,plant_desc from dbo.valid_plant";
            return _validPlantRepository.GetBySQL(strSQL);
        }

        /// <summary>
        /// Returns the assembly control records whose plant_id equals the argument, newest
        /// create_date first. The list is materialized before returning.
        /// </summary>
        public bool SaveData(List<oem_assembly_control> list)
        {
            return _unitOfWork.InTran(() => 
            {
                return _oemAssemblyControlRepository.ListAdd(list);
            });
        }

        public List<oem_assembly_control> DataList(string plant_id) {
            return _oemAssemblyControlRepository.QueryList(s => s.plant_id == plant_id).OrderByDescending(s => s.create_date).ToList();
        }
    }
}
