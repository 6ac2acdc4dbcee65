/*
 * Records an OEM assembly's EL image and electrical test values and copies them into the IV,
 * assembly and pallet tables, all inside one unit-of-work transaction. AddOEMAssemblyElInfo first
 * writes an el_hist row and stops if the assembly already has a final grade. It then inserts one
 * oem_assembly_2 row tagged with a fresh UUID. Each later statement reads that row back by UUID
 * and updates or inserts depending on whether a target row already exists. Failure rolls back and
 * returns a message, success commits and returns an empty string, and SqlText escapes text spliced
 * into the SQL.
 */
using System;
using System.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using System.Linq;
using System.Transactions;
using Apewer;
using AutoMapper;
using WebMes_L8.Application.Services.IService.Busniess;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.Page;
using WebMes_L8.Infrastructure.Interfaces.IRepository;
using WebMes_L8.Infrastructure.Repositories;
using WebMes_L8.Infrastructure.unitOfWork;
using static WebMes_L8.Application.Services.Service.Busniess.ProductionSchedule.FrontProductionScheduleService;
using static WebMes_L8.Application.Services.Service.Report.ProductionReportService;
using Exception = System.Exception;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Repositories.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Report
{
    public partial class ComponentProductionReportService:IComponentProductionReportService
    {
        /// <summary>
        /// Returns an empty string on success; every other return value is a message and means
        /// nothing was committed.
        /// </summary>
        public String AddOEMAssemblyElInfo(String panltId, String elPicPath,
            string UserName,oem_assembly asm)
        {
            // Every exit path below must either commit or roll back this transaction, including
            // the catch block.
            _unitOfWork.BeginTran();
            try
            {
                el_hist el = new el_hist();
                el.wks_visit_date = DateTime.Now;
                el.el_grade = "A";
                el.process_code = "OEL";
                el.el_path = elPicPath;
                el.serial_nbr = asm.serial_nbr;
                el.wks_id = panltId;
                // The final-grade check runs only when this insert reports success; if it returns
                // false, the method carries on without checking.
                if (_elHistControlRepository.AddSingleBool(el))
                {
                    var elHist = _oemAssemblyStatusRepository.QueryList(S => S.serial_nbr == asm.serial_nbr).FirstOrDefault();
                    if (elHist != null) {
                        // An assembly that already has a final grade is refused, and the rollback
                        // discards the el_hist row just added in this transaction.
                        if (!string.IsNullOrEmpty(elHist.final_grade)) {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(20406, "组件等级为") + elHist.final_grade;
                        }
                            
                    }
                }

                // The "N" format gives 32 hex digits with no dashes. Later statements use this
                // value to select exactly the row inserted here, even when oem_assembly_2 already
                // holds other rows for the same serial.
                string sUUID = Guid.NewGuid().ToString("N");
                string sql = "  insert into oem_assembly_2(plant_id,machine_name,create_user,create_date,"
                        +"                                        uuid,serial_nbr,pallet_nbr,workorder,product_code,"
	                    +"                                        schedule_nbr,serial_status,exterior_grade,el_grade,final_grade,"
                        + "                                        power_grade,current_grade,pmax,voc,isc,"
	                    +"                                        ff,vpm,ipm,rs,rsh,"
	                    +"                                        eff,env_temp,surf_temp)"
                        +"                                        values('{0}','{1}','{2}',getdate(),'{3}','{4}',"
		                +"                                        '{5}','{6}','{7}','{8}','{9}',"
		                +"                                        '{10}','{11}','{12}','{13}','{14}',"
		                +"                                        '{15}','{16}','{17}','{18}','{19}',"
		                + "                                        '{20}','{21}','{22}','{23}','{24}','{25}');";
                // Values are truncated, not rounded, to four decimals: "312.456789" becomes
                // 3124567.89, then 3124567, then 312.4567. An empty string gives 0, and
                // non-numeric text throws, which the catch block turns into a rollback.
                double v1 = asm.pmax == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.pmax) * 10000) / 10000;
                double v2 = asm.voc == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.voc) * 10000) / 10000;
                double v3 = asm.isc == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.isc) * 10000) / 10000;
                double v4 = asm.vpm == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.vpm) * 10000) / 10000;
                double v5 = asm.ipm == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.ipm) * 10000) / 10000;
                double v6 = 0;
                // A fill factor below 1 is taken as a fraction, and anything else as a percentage
                // that is scaled down.
                if (asm.ff == "")
                {
                    v6 = 0;
                }
                else if (Convert.ToDouble(asm.ff) < 1)
                {
                    v6 = Math.Truncate(Convert.ToDouble(asm.ff) * 10000) / 10000;
                }
                else {
                    // For example, "78.123" becomes 7812.3, then 7812, then 0.7812. The fraction
                    // "0.781234" reaches the same 0.7812 through the branch above.
                    v6 = Math.Truncate(Convert.ToDouble(asm.ff) * 100) / 10000;
                }
                double v9 = asm.eff == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.eff) * 10000) / 10000;
                double v7 = asm.rs == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.rs) * 10000) / 10000;
                double v8 = asm.rsh == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.rsh) * 10000) / 10000;
                double v10= asm.env_temp == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.env_temp) * 10000) / 10000;
                double v11= asm.surf_temp == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.surf_temp) * 10000) / 10000;
                // Argument order must match the placeholders, not the variable numbering. Slot
                // {18} (ff) takes v6, slots {19}–{20} take v4–v5, and machine_name ({1}) is always
                // empty. A null text value formats as empty.
                sql = string.Format(sql, SqlText(panltId), "", SqlText(UserName), sUUID, SqlText(asm.serial_nbr), SqlText(asm.pallet_nbr),
                    SqlText(asm.workorder), SqlText(asm.product_code), SqlText(asm.schedule_nbr), SqlText(asm.serial_status), SqlText(asm.exterior_grade),
                    SqlText(asm.el_grade), SqlText(asm.final_grade), SqlText(asm.power_grade), SqlText(asm.current_grade), v1, v2, v3, v6,
                    v4, v5, v7, v8,v9, v10, v11);
                // This is the only statement where zero affected rows counts as failure; the
                // statements below fail only on a negative count.
                if (_oemAssembly2Repository.ExecuteSql(sql) < 1)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131691, "数据保存失败");
                }
                // Whether the serial already has an IV row decides between updating it and
                // inserting one, so each serial keeps a single IV row.
                var ivList = _ivRepository.QueryList(S => S.serial_nbr == asm.serial_nbr);
                string sqlIV = string.Empty;
                if (ivList.Count > 0)
                {
                    // Joins on serial_nbr but filters on the new UUID, so the IV row takes this
                    // submission's values and plant_id becomes its wks_id.
                    sqlIV = @"update a set a.wks_id=b.plant_id,a.wks_visit_date=@m_now,a.pmax=b.pmax, a.voc=b.voc,a.isc=b.isc,
			                     a.ff=b.ff,a.vpm=b.vpm,a.ipm=b.ipm,a.rs=b.rs,a.rsh=b.rsh,a.eff=b.eff,a.env_temp=b.env_temp,a.surf_temp=b.surf_temp
		                 from mes_level2_iface.dbo.iv a
		                 inner join dbo.oem_assembly_2 b on a.serial_nbr=b.serial_nbr
		                 where b.uuid='"+sUUID+"'";

                }
                else
                {
                    sqlIV = @"insert into mes_level2_iface.dbo.iv(serial_nbr,wks_id,wks_visit_date,pmax,voc,isc,ff,vpm,ipm,rs,rsh,eff,env_temp,surf_temp)
		                  select serial_nbr,plant_id,@m_now,pmax,voc,isc,ff,vpm,ipm,rs,rsh,eff,env_temp,surf_temp
		                  from dbo.oem_assembly_2 where uuid='" + sUUID+"'";
                }
                // A count of zero passes, so an update that matched no row still lets the method
                // continue.
                if (_ivRepository.ExecuteSql(sqlIV)<0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131692, "IV数据录入失败");
                }
                // oem_assemblies is handled the same way as IV: the existing row for the serial is
                // overwritten, otherwise a new one is copied from the UUID row.
                var oemList = _ioemAssembliesRepository.QueryList(s => s.serial_nbr == asm.serial_nbr);
                string sqlOEM=string.Empty;
                if (oemList.Count > 0)
                {
                    sqlOEM = @"update a set a.pallet_nbr=b.pallet_nbr,a.plant_id=b.plant_id,a.machine_name=b.machine_name,a.create_user=b.create_user,a.create_date=b.create_date,a.workorder=b.workorder,
		                                	a.product_code=b.product_code,a.schedule_nbr=b.schedule_nbr,a.serial_status=b.serial_status,a.exterior_grade=b.exterior_grade,a.el_grade=b.el_grade,
		                                	a.final_grade=b.final_grade,a.power_grade=b.power_grade,a.current_grade=b.current_grade,a.pmax=b.pmax,a.voc=b.voc,a.isc=b.isc,a.ff=b.ff,a.vpm=b.vpm,a.ipm=b.ipm,
		                                	a.rs=b.rs,a.rsh=b.rsh,a.eff=b.eff,a.env_temp=b.env_temp,a.surf_temp=b.surf_temp
		                                from dbo.oem_assemblies a
		                                inner join dbo.oem_assembly_2 b on a.serial_nbr=b.serial_nbr where b.uuid='"+sUUID+"'";
                }
                else
                {
                    sqlOEM = @" insert into dbo.oem_assemblies(serial_nbr,pallet_nbr,plant_id,machine_name,create_user,
	                                         create_date,workorder,product_code,schedule_nbr,serial_status,exterior_grade,el_grade,
	                                         final_grade,power_grade,current_grade,pmax,voc,isc,ff,vpm,ipm,rs,rsh,eff,env_temp,surf_temp)
		                                     select serial_nbr,pallet_nbr,plant_id,machine_name,create_user,
	                                         create_date,workorder,product_code,schedule_nbr,serial_status,exterior_grade,el_grade,
	                                         final_grade,power_grade,current_grade,pmax,voc,isc,ff,vpm,ipm,rs,rsh,eff,env_temp,surf_temp
		                                        from dbo.oem_assembly_2  where uuid='"+sUUID+"'";
                }
                if (_ioemAssembliesRepository.ExecuteSql(sqlOEM) < 0)
                {
                    _unitOfWork.RollBackTran();
                    // The same message key as the IV failure above is returned here.
                    return Lang.KH2(131692, "IV数据录入失败");
                }
                // The pallet row is created on first use and updated on later submissions.
                var palList = _oemPalletsRepository.QueryList(s => s.pallet_nbr == asm.pallet_nbr);
                string sqlpaASM = string.Empty;
                if (palList.Count > 0)
                {
                    // An older oem_assembly_2 row with the same pallet and serial means this
                    // serial was already counted. Only last_update changes then, so resubmitting a
                    // serial does not raise pallet_qty twice.
                    var asms=_oemAssembly2Repository.QueryList(s => s.pallet_nbr == asm.pallet_nbr && s.serial_nbr==asm.serial_nbr && s.uuid != sUUID);
                    if (asms.Count>0)
                        sqlpaASM ="UPDATE dbo.oem_pallets SET last_update = GETDATE() WHERE pallet_nbr='" + SqlText(asm.pallet_nbr) + "'";
                    else
                        sqlpaASM = "UPDATE dbo.oem_pallets SET pallet_qty = pallet_qty + 1, last_update = GETDATE() WHERE pallet_nbr='" + SqlText(asm.pallet_nbr) + "'";
                }
                else
                {
                    // A new pallet starts at quantity 1 and uses create_date as its first
                    // last_update. Its grades and order details come from the assembly just
                    // inserted.
                    sqlpaASM = @"INSERT INTO dbo.oem_pallets(pallet_nbr,pallet_qty,plant_id,machine_name,create_user,create_date,last_update,workorder,product_code,schedule_nbr,serial_status,exterior_grade,
		                               	          el_grade,final_grade,power_grade,current_grade )
		                               SELECT pallet_nbr,1,plant_id,machine_name,create_user, create_date,create_date,workorder,product_code,schedule_nbr,serial_status,exterior_grade, el_grade,final_grade,power_grade,current_grade
		                               FROM dbo.oem_assembly_2 WHERE uuid='" + sUUID+"'";
                }
                if (_oemPalletsRepository.ExecuteSql(sqlpaASM) < 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131691, "数据保存失败");
                }
                // The transaction is committed only after all five writes have gone through.
                _unitOfWork.CommitTran();
                return "";
            }
            catch (System.Exception ep)
            {
                // Rolling back here also covers conversion errors from the numeric parsing above,
                // and the exception is logged before its message is returned.
                _unitOfWork.RollBackTran();
                _logger.LogError(ep, ep.Message + "--" + ep.StackTrace);
                return global::Extensions.Message(ep);
            }
            
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal: "O'Brien"
        /// becomes "O''Brien". A null input stays null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
