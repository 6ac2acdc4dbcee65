/*
 * Records one panel's finished EL test as a single transaction on the shared unit of work, with
 * every exit path either rolling back or committing. It writes an EL history row and stops if the
 * panel already has a final grade. It then stores the readings as a new oem_assembly_2 row tagged
 * with a fresh UUID. That row is the source that later statements copy from, selected by the UUID,
 * to update or insert the iv and oem_assemblies records and to update or create the pallet. The
 * method returns an empty string on success and a message on any failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using Microsoft.Extensions.Logging;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Application.Services.IService.IReport;

namespace WebMes_L8.Application.Services.Service.Report
{
    /// <summary>
    /// 组件生产报表服务
    /// </summary>
    public partial class ComponentProductionReportService :  IComponentProductionReportService
    {
        #region 方法
        /// <summary>
        /// EL测试完成录入组件信息
        /// </summary>
        /// <returns>返回空字符串表示录入成功；返回错误信息则表示录入失败</returns>
        public string AddOEMAssemblyElInfo(string panltId, string elPicPath, string UserName, oem_assembly asm)
        {
            // The transaction opens before the first write, so every later return must end it: the
            // early exits call RollBackTran and only the final success path calls CommitTran.
            _unitOfWork.BeginTran();
            try
            {
                ///EL测完，保存el_hist表信息
                el_hist eh = new el_hist();
                eh.wks_visit_date = DateTime.Now;
                eh.el_grade = "A";
                eh.process_code = "OEL";
                eh.el_path = elPicPath;
                eh.serial_nbr = asm.serial_nbr;
                // The wks_id of the history row takes the pallet-level id passed in, the same
                // value later stored as plant_id.
                eh.wks_id = panltId;
                /// 添加验证组件是否有类别信息，有的话返回类别信息
                if (_elHistControlRepository.AddSingleBool(eh))
                {
                    // The grade lookup runs only when the history insert reports success. Rolling
                    // back here also discards the history row just added.
                    var os = _oemAssemblyStatusRepository.QueryList(S => S.serial_nbr == asm.serial_nbr).FirstOrDefault();
                    if (os != null && !string.IsNullOrEmpty(os.final_grade))
                    {
                        _unitOfWork.RollBackTran();
                        // The failure text is the Lang.KH2 message followed by the existing final
                        // grade, so callers can show which grade blocked the entry.
                        return Lang.KH2(20406, "组件等级为") + os.final_grade;
                    }
                }
                // The "N" format gives 32 hex digits with no hyphens. This value is the only key
                // the later statements use to pick out exactly this inserted row, which is why it
                // goes into the SQL without escaping.
                string sUUID = Guid.NewGuid().ToString("N");
                string strSql = @"  insert into oem_assembly_2(plant_id,machine_name,create_user,create_date,
                                        uuid,serial_nbr,pallet_nbr,workorder,product_code,
                                        schedule_nbr,serial_status,exterior_grade,el_grade,final_grade,
                                        power_grade,current_grade,pmax,voc,isc,
                                        ff,vpm,ipm,rs,rsh,
                                        eff,env_temp,surf_temp)
                                        values('{0}','{1}','{2}',getdate(),'{3}','{4}',
                                        '{5}','{6}','{7}','{8}','{9}',
                                        '{10}','{11}','{12}','{13}','{14}',
                                        '{15}','{16}','{17}','{18}','{19}',
                                        '{20}','{21}','{22}','{23}','{24}','{25}');";

                // Each reading becomes 0 when its text is empty; otherwise it is cut, not rounded,
                // to four decimals. For example, 345.67891 gives 3456789.1, truncated to 3456789,
                // then 345.6789. Non-numeric text throws and ends in the catch block.
                double dPmax = asm.pmax == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.pmax) * 10000) / 10000;
                double dVoc = asm.voc == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.voc) * 10000) / 10000;
                double dIsc = asm.isc == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.isc) * 10000) / 10000;
                double dVpm = asm.vpm == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.vpm) * 10000) / 10000;
                double dIpm = asm.ipm == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.ipm) * 10000) / 10000 ;
                double dFF = 0;
                // A fill factor below 1 is taken as a fraction and cut to four decimals. A value
                // of 1 or more is treated as a percentage: 78.456 gives 7845.6, truncated to 7845,
                // divided by 10000, so 0.7845.
                if (asm.ff == "")
                    dFF = 0;
                else if (Convert.ToDouble(asm.ff) < 1)
                    dFF = Math.Truncate(Convert.ToDouble(asm.ff) * 10000) / 10000;
                else
                    dFF = Math.Truncate(Convert.ToDouble(asm.ff) * 100) / 10000;
                double dEff = asm.eff == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.eff)*10000)/10000;
                double dRs = asm.rs == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.rs)*10000)/10000;
                double dRsh = asm.rsh == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.rsh) * 10000)/10000 ;
                double dEnvTemp = asm.env_temp == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.env_temp) * 10000)/10000 ;
                double dSurfTemp = asm.surf_temp == "" ? 0 : Math.Truncate(Convert.ToDouble(asm.surf_temp)*10000)/10000;
                
                // The arguments fill placeholders {0} to {25} in column order, with machine_name
                // always written as an empty string. Text values are quote-doubled because they
                // sit inside single-quoted literals. Numbers are written as formatted by
                // string.Format.
                strSql = string.Format(strSql, EscapeSqlValue(panltId), "", EscapeSqlValue(UserName),sUUID,//4
                     EscapeSqlValue(asm.serial_nbr), EscapeSqlValue(asm.pallet_nbr), EscapeSqlValue(asm.workorder), EscapeSqlValue(asm.product_code),//4
                     EscapeSqlValue(asm.schedule_nbr), EscapeSqlValue(asm.serial_status), EscapeSqlValue(asm.exterior_grade), EscapeSqlValue(asm.el_grade), EscapeSqlValue(asm.final_grade),//5
                     EscapeSqlValue(asm.power_grade), EscapeSqlValue(asm.current_grade), dPmax, dVoc, dIsc, //5
                     dFF, dVpm, dIpm, dRs, dRsh,//5
                     dEff, dEnvTemp, dSurfTemp);//3
                
                // This is the only write checked against a count below one: if the source row is
                // missing, every copy statement after it would select nothing.
                if(_oemAssembly2Repository.ExecuteSql(strSql) < 1)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131691, "数据保存失败");
                }
                List<iv> lstIv = _ivRepository.QueryList(S => S.serial_nbr == asm.serial_nbr);
                strSql = string.Empty;
                // The iv record is upserted: an existing row for the serial number is overwritten
                // from the new row, otherwise one is inserted. Either way, wks_id receives
                // plant_id.
                if (lstIv.Count > 0)
                {
                    strSql = @"update a set a.wks_id=b.plant_id,a.wks_visit_date=getdate(),a.pmax=b.pmax, a.voc=b.voc,a.isc=b.isc,
			                     a.ff=b.ff,a.vpm=b.vpm,a.ipm=b.ipm,a.rs=b.rs,a.rsh=b.rsh,a.eff=b.eff,a.env_temp=b.env_temp,a.surf_temp=b.surf_temp
		                 from mes_level2_iface.dbo.iv a
		                 inner join dbo.oem_assembly_2 b on a.serial_nbr=b.serial_nbr
		                 where b.uuid='" + sUUID + "'";
                }
                else
                {
                    strSql = @"insert into mes_level2_iface.dbo.iv(serial_nbr,wks_id,wks_visit_date,pmax,voc,isc,ff,vpm,ipm,rs,rsh,eff,env_temp,surf_temp)
		                  select serial_nbr,plant_id,getdate(),pmax,voc,isc,ff,vpm,ipm,rs,rsh,eff,env_temp,surf_temp
		                  from dbo.oem_assembly_2 where uuid='" + sUUID + "'";
                }
                // Here and in the later checks, only a negative result is treated as failure, so a
                // statement that touches zero rows still lets the method continue.
                if (_ivRepository.ExecuteSql(strSql) < 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131692, "IV数据录入失败");
                }
                List<oem_assemblies> existingAssemblies = _ioemAssembliesRepository.QueryList(s => s.serial_nbr == asm.serial_nbr);
                strSql = string.Empty;
                // The oem_assemblies record follows the same upsert pattern, copying every
                // descriptive and measured column from the row tagged with this UUID.
                if (existingAssemblies.Count > 0)
                {
                    strSql = @"update a set a.pallet_nbr=b.pallet_nbr,a.plant_id=b.plant_id,a.machine_name=b.machine_name,a.create_user=b.create_user,a.create_date=b.create_date,a.workorder=b.workorder,
		                                	a.product_code=b.product_code,a.schedule_nbr=b.schedule_nbr,a.serial_status=b.serial_status,a.exterior_grade=b.exterior_grade,a.el_grade=b.el_grade,
		                                	a.final_grade=b.final_grade,a.power_grade=b.power_grade,a.current_grade=b.current_grade,a.pmax=b.pmax,a.voc=b.voc,a.isc=b.isc,a.ff=b.ff,a.vpm=b.vpm,a.ipm=b.ipm,
		                                	a.rs=b.rs,a.rsh=b.rsh,a.eff=b.eff,a.env_temp=b.env_temp,a.surf_temp=b.surf_temp
                                from dbo.oem_assemblies a
                                inner join dbo.oem_assembly_2 b on a.serial_nbr=b.serial_nbr where b.uuid='" + sUUID + "'";
                }
                else
                {
                    strSql = @" insert into dbo.oem_assemblies(serial_nbr,pallet_nbr,plant_id,machine_name,create_user,
	                                         create_date,workorder,product_code,schedule_nbr,serial_status,exterior_grade,el_grade,
	                                         final_grade,power_grade,current_grade,pmax,voc,isc,ff,vpm,ipm,rs,rsh,eff,env_temp,surf_temp)
		                                     select serial_nbr,pallet_nbr,plant_id,machine_name,create_user,
	                                         create_date,workorder,product_code,schedule_nbr,serial_status,exterior_grade,el_grade,
	                                         final_grade,power_grade,current_grade,pmax,voc,isc,ff,vpm,ipm,rs,rsh,eff,env_temp,surf_temp
		                                        from dbo.oem_assembly_2  where uuid='" + sUUID + "'";
                }
                if (_ioemAssembliesRepository.ExecuteSql(strSql) < 0)
                {
                    _unitOfWork.RollBackTran();
                    // This path reuses the IV failure message even though the failed statement
                    // targets oem_assemblies.
                    return Lang.KH2(131692, "IV数据录入失败");
                }
                var oemLst = _oemPalletsRepository.QueryList(s => s.pallet_nbr == asm.pallet_nbr);
                strSql = string.Empty;
                // Pallet handling has three cases: a known pallet with this serial already
                // recorded, a known pallet without it, and a new pallet.
                if (oemLst.Count > 0)
                {
                    // Earlier oem_assembly_2 rows with the same pallet and serial, excluding the
                    // row just inserted, mean this panel was already counted. In that case only
                    // last_update is touched, so repeat tests do not inflate pallet_qty.
                    if(_oemAssembly2Repository.QueryList(s=>s.pallet_nbr==asm.pallet_nbr&&s.serial_nbr==asm.serial_nbr&&s.uuid!=sUUID).Count>0)
                    {
                        strSql = @"UPDATE dbo.oem_pallets SET last_update = GETDATE() WHERE pallet_nbr='" + EscapeSqlValue(asm.pallet_nbr) + "'";
                    }
                    else
                    {
                        strSql = @"UPDATE dbo.oem_pallets SET pallet_qty = pallet_qty + 1, last_update = GETDATE() WHERE pallet_nbr='" + EscapeSqlValue(asm.pallet_nbr) + "'";
                    }
                   
                }
                else {
                    // A new pallet starts with pallet_qty 1 and a last_update equal to the new
                    // row's create_date.
                    strSql = @"INSERT INTO dbo.oem_pallets(pallet_nbr,pallet_qty,plant_id,machine_name,create_user,create_date,last_update,workorder,product_code,schedule_nbr,serial_status,exterior_grade,
                               	          el_grade,final_grade,power_grade,current_grade )
                               SELECT pallet_nbr,1,plant_id,machine_name,create_user, create_date,create_date,workorder,product_code,schedule_nbr,serial_status,exterior_grade, el_grade,final_grade,power_grade,current_grade
                               FROM dbo.oem_assembly_2 WHERE uuid='" + sUUID + "'";
                }
                if (_oemPalletsRepository.ExecuteSql(strSql) < 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131691, "数据保存失败");
                }
                _unitOfWork.CommitTran();
                return "";
            }
            catch (Exception ex)
            {
                // Any exception, including failed number conversion, rolls back all writes made so
                // far, including the history row. It is then logged with its stack trace, and its
                // message is returned.
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return global::Extensions.Message(ex);
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            // Doubling single quotes keeps a value inside its quoted SQL literal, so O'Brien
            // becomes O''Brien. A null input yields null, which string.Format renders as an empty
            // string.
            return value?.ToString()?.Replace("'", "''");
        }
        #endregion
    }
}
