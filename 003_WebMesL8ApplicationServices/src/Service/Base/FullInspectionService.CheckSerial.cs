/*
 * Runs the packing-time check for one module serial. It reads the work order's current-gear and
 * power-gear settings, EL grade, customer flags and IV test data, and checks the measured current
 * against the gear ranges and the barrier parameter limits. Each failed check returns a localized
 * message at once. If every check passes, it writes final_grade, then power_grade, current_grade
 * and pack_workorder back to assembly_status. The grades come from config_transfer_wo when exactly
 * one row matches, and otherwise from ModelsInitializer.GetPower.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Model;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class FullInspectionService : IFullInspectionService
    {
        /// <summary>
        /// v_packtype picks which NormalGear Type rows are read. Every query below concatenates
        /// v_serial_sql, and the LINQ queries use the raw v_serial.
        /// </summary>
        public string CheckSerial(string v_serial, string v_packtype)
        {
            // These hold the NormalGear.Type names for the chosen pack type. They feed the
            // current-setting query, the grade-type query and the gear-range loop.
            string P_CURRENT_GEAR = string.Empty;
            string  P_GEAR  = string.Empty;
            // Only the exact strings "Normal" and "Fall" are accepted, and the match is
            // case-sensitive. Any other value, including null, returns the pack-type error before
            // any database access.
            if (v_packtype == "Normal")
            {
                P_CURRENT_GEAR = "NormalCurrentGear";
                P_GEAR = "NormalPowerGear";


            }
            else if (v_packtype == "Fall")
            {
                P_CURRENT_GEAR = "FallCurrentGear";
                P_GEAR = "FallPowerGear";
            }
            else
            {
                return Lang.KH2(131014L, "包装类型错误，请选择正常包装或降档包装!!!");
            }
            // Single quotes are doubled so the serial can sit inside a quoted SQL literal, for
            // example A'1 becomes A''1. A null serial becomes an empty string.
            string v_serial_sql = (v_serial ?? string.Empty).Replace("'", "''");
            // The left joins keep the assembly row even when the customer or gear setting is
            // missing. In that case v_current_var or v_customer is null rather than the row being
            // lost.
            string SQL = @"select  top 1 s.value v_current_var,
                                      h.customer v_customer,
                                      a.jbox_status v_jbox_status,
                                      a.ny_result v_ny_result, a.el_grade v_el_grade
                              from assembly_status a
                              left join wo_mfg h on h.workorder=a.ex_workorder
                              left join NormalGear n on a.ex_workorder=n.WorkOrder and n.Type ='"+P_CURRENT_GEAR+@"'
                              left join  WoSettingOption s on n.OptionId=s.Id where a.serial_nbr='"+v_serial_sql+@"'";
            // The dynamic rows are mapped onto CurrentInfoMode. Only the first row is used,
            // because the query already asks for top 1.
            var currentInfoRows =  this._assemblyStatusRepository.GetAssemblyStatusBySql(SQL);
            List<CurrentInfoMode> currentInfoList =new BaseService<CurrentInfoMode>().ConvertDynamicToDto(currentInfoRows);
            CurrentInfoMode v_current_info = currentInfoList.FirstOrDefault();
            // No row means the serial is not in assembly_status.
            if (v_current_info == null)
            {
                return Lang.KH2(131015L, "未获取到组件数据");
            }
            // An EL grade is required here, and it is also a join key for the final-grade lookup
            // later.
            if (string.IsNullOrEmpty(v_current_info.v_el_grade))
            {
                return Lang.KH2(131016L, "EL未测试!!!");
            }

            // This reads the work order's power-gear setting value (v_grade_type). Its content is
            // only checked for presence; nothing below reads it.
            string SQL1 = @"select  top 1 s.value  v_grade_type
                                    from assembly_status a
                                    left join NormalGear n on a.ex_workorder=n.WorkOrder and n.Type ='" + P_GEAR + @"'
                                    left join  WoSettingOption s on n.OptionId=s.Id  where a.serial_nbr='"+v_serial_sql+@"'";
            var gradeTypeRows = _assemblyStatusRepository.GetAssemblyStatusBySql(SQL1);
            GradeinfoMode gradeInfo = new BaseService<GradeinfoMode>().ConvertDynamicToDto(gradeTypeRows).FirstOrDefault();
            // Both a missing row and an empty setting value stop the check.
            if (gradeInfo == null || string.IsNullOrEmpty(gradeInfo.v_grade_type))
            {
                return Lang.KH2(131017L, "未找到工单包装档位设置!!!");
            }

            // The customer comes from the work order joined earlier. p_customers may be null, and
            // the ?. checks below then treat both control flags as off.
            customers p_customers = _customerRepository.QueryList(s => s.cust_id == v_current_info.v_customer).FirstOrDefault();
            // The junction-box image check is skipped only under the one profile named in this
            // comparison. The withstand-voltage check below runs under every profile.
            if (Config.Profile != "泉为")
            {
                if (p_customers?.jbox_control_flag == 1 && string.IsNullOrEmpty(v_current_info.v_jbox_status))
                {
                    return Lang.KH2(131018L, "没有上传接线盒图片!!!");
                }
            }
            // When the customer's ny_control_flag is 1, a withstand-voltage result must already be
            // recorded.
            if (p_customers?.ny_control_flag == 1 && string.IsNullOrEmpty(v_current_info.v_ny_result))
            {
                return Lang.KH2(131019L, "没有上传耐压数据!!!");
            }
            var v_sql = string.Empty;
            // The current-gear setting value decides which IV column is read as v_current. Any
            // listed ISC form reads isc, and everything else reads ipm, including IPM forms and a
            // null setting.
            switch (v_current_info.v_current_var)
            {
                case "ISC":
                case "≤ISC<":
                case "≤ISC＜":
                case "<=ISC<":
                case "<=ISC＜":
                case "≤ISC≤":
                case "<=ISC≤":
                case "≤ISC<=":
                case "<=ISC<=":
                case "<ISC≤":
                case "＜ISC≤":
                case "<ISC<=":
                case "＜ISC<=":
                case "<ISC<":
                case "＜ISC＜":

                    v_sql = "select isc v_current, surf_temp v_surf_temp, pmax v_pmax from mes_level2_iface.dbo.iv where serial_nbr='" + v_serial_sql + @"'";
                    break;
               
                // The default branch also covers serials whose work order has no current-gear
                // setting, since v_current_var is then null.
                default:
                    v_sql = @"	select  ipm v_current,surf_temp v_surf_temp,pmax v_pmax from mes_level2_iface.dbo.iv where serial_nbr='" + v_serial_sql + @"'";
                    break;
            }
            // Only the first IV row is used. The IV row must exist and have a current value before
            // any range checks run.
            var v_iv_data = _ivRepository.GetDataBySql(v_sql);
            serial_iv v_iv = new BaseService<serial_iv>().ConvertDynamicGetFirst(v_iv_data);
            if (v_iv == null || v_iv.v_current == null)
            {
                return Lang.KH2(131020L, "电性能未测试!!!");
            }
            // v_current_qadata stays 0 until a gear row accepts the measured current. The loop
            // below uses a non-zero value as its signal to stop.
            decimal v_current_qadata;
            v_current_qadata = 0;

            // 检查是否卡控

            var gearSql = @"SELECT a.WorkOrder,a.Gear,a.Max,a.Min,a.Type,b.Value
                            FROM NormalGear a
                            left join WoSettingOption b on a.OptionId = b.Id
                            left join assembly_status c on a.WorkOrder = c.ex_workorder
                            where c.serial_nbr = '" + v_serial_sql+@"' and a.Type = '"+ P_CURRENT_GEAR + "'";
            // This reads every gear row of the current-gear type for the serial's work order, with
            // its Min, Max and the setting text that names the bound style.
            var lst = _normalGearRepository.GetBySQL(gearSql);
            // With no gear rows, the range check is skipped entirely.
            if (lst.Any())
            {
                // This counts the gear rows whose range rejected the current. All rows rejecting
                // it is the failure condition.
                int v_out_count = 0;
                foreach (dynamic item in lst)
                {
                    // The setting text names both the measured quantity and which ends of [Min,
                    // Max] are inclusive. Full-width and ASCII symbol variants share one case.
                    switch (item.Value)
                    {
                        // A plain ISC or IPM setting has no bounds, so the current is accepted
                        // outright.
                        case "ISC":
                            v_current_qadata = Convert.ToDecimal(v_iv.v_current);
                            break;


                        case "IPM":
                            v_current_qadata = Convert.ToDecimal(v_iv.v_current);
                            break;
                        // Min is inclusive and Max exclusive. For example, with Min 9.5 and Max
                        // 10, a current of 10 counts as out and 9.8 is accepted.
                        case "≤IPM<":
                        case "≤IPM＜":
                        case "<=IPM＜":
                        case "<=IPM<":
                            if (v_iv.v_current != null
                            && (Convert.ToDecimal(v_iv.v_current) > item.Max ||
                            Convert.ToDecimal(v_iv.v_current) < item.Min ||
                            Convert.ToDecimal(v_iv.v_current) == item.Max))
                            {
                                v_out_count += 1;
                            }
                            else
                            {
                                v_current_qadata = Convert.ToDecimal(v_iv.v_current);
                            }
                            break;
                        // Both ends are inclusive here, so with Min 9.5 and Max 10, both 9.5 and
                        // 10 are accepted.
                        case "≤IPM≤":
                        case "<=IPM≤":
                        case "≤IPM<=":
                        case "<=IPM<=":
                            if (v_iv.v_current != null
                                && (Convert.ToDecimal(v_iv.v_current) > item.Max ||
                                Convert.ToDecimal(v_iv.v_current) < item.Min))
                            {
                                v_out_count += 1;
                            }
                            else
                            {
                                v_current_qadata = Convert.ToDecimal(v_iv.v_current);
                            }
                            break;
                        // Both ends are exclusive, so a current equal to Min or Max counts as out.
                        case "<IPM<":
                        case "＜IPM＜":
                            if (v_iv.v_current != null
                            && (item.Min >= Convert.ToDecimal(v_iv.v_current) ||
                            Convert.ToDecimal(v_iv.v_current) >= item.Max))
                            {
                                v_out_count += 1;
                            }
                            else
                            {
                                v_current_qadata = Convert.ToDecimal(v_iv.v_current);
                            }
                            break;
                        // This is the ISC form of the Min-inclusive, Max-exclusive check above.
                        case "≤ISC<":
                        case "≤ISC＜":
                        case "<=ISC＜":
                        case "<=ISC<":
                            if (v_iv.v_current != null
                               && (Convert.ToDecimal(v_iv.v_current) > item.Max ||
                               Convert.ToDecimal(v_iv.v_current) < item.Min ||
                               Convert.ToDecimal(v_iv.v_current) == item.Max))
                            {
                                v_out_count += 1;
                            }
                            else
                            {
                                v_current_qadata = Convert.ToDecimal(v_iv.v_current);
                            }
                            break;
                        // This is the ISC form of the check with both ends inclusive.
                        case "≤ISC≤":
                        case "<=ISC≤":
                        case "≤ISC<=":
                        case "<=ISC<=":
                            if (v_iv.v_current != null
                                && (Convert.ToDecimal(v_iv.v_current) > item.Max ||
                                Convert.ToDecimal(v_iv.v_current) < item.Min))
                            {
                                v_out_count += 1;
                            }
                            else
                            {
                                v_current_qadata = Convert.ToDecimal(v_iv.v_current);
                            }
                            break;
                        // Min is exclusive and Max inclusive. With Min 9.5 and Max 10, 9.5 counts
                        // as out and 10 is accepted.
                        case "<ISC≤":
                        case "＜ISC≤":
                        case "<ISC<=":
                        case "＜ISC<=":
                            if (v_iv.v_current != null
                               && (Convert.ToDecimal(v_iv.v_current) > item.Max ||
                               Convert.ToDecimal(v_iv.v_current) < item.Min || Convert.ToDecimal(v_iv.v_current) == item.Min))
                            {
                                v_out_count += 1;
                            }
                            else
                            {
                                v_current_qadata = Convert.ToDecimal(v_iv.v_current);
                            }
                            break;
                        // This is the ISC form of the check with both ends exclusive.
                        case "<ISC<":
                        case "＜ISC＜":
                            if (v_iv.v_current != null
                            && (item.Min >= Convert.ToDecimal(v_iv.v_current) ||
                            Convert.ToDecimal(v_iv.v_current) >= item.Max))
                            {
                                v_out_count = v_out_count + 1;
                            }
                            else
                            {
                                v_current_qadata = Convert.ToDecimal(v_iv.v_current);
                                break;
                            }
                            break;
                    }
                    // This runs after each row. It can only equal the row count once every row has
                    // rejected the current, which at the earliest is on the last row.
                    if (v_out_count == lst.Count())
                    {
                        return Lang.KH2(131021L, "当前电流档位的值不在设置的范围");
                    }
                    // The loop stops at the first row that accepted a non-zero current. A setting
                    // text that matches no case neither counts as out nor stops the loop.
                    if (v_current_qadata != 0)
                    {
                        break;
                    }
                }

            }

            // 检查单个功率是否卡控
            var barrierSql = @" select  n.Gear,n.Min,n.Max from assembly_status a
                               	left join NormalGear n  on a.ex_workorder=n.WorkOrder and n.Type ='ParameterBarrier'
                               	where a.serial_nbr='" + v_serial_sql+"'";
            // These are the ParameterBarrier rows for the work order. The left join returns one
            // all-null row when the serial exists but no barrier is configured.
            var barrierRows = _assemblyStatusRepository.GetAssemblyStatusBySql(barrierSql);
            var barrierList = new BaseService<BarrierCursor>().ConvertDynamicToDto(barrierRows);
            // The barrier checks run only when the first row has Gear, Max and Min. This is how
            // the all-null row from the left join is told apart from a real configuration.
            if (barrierList.FirstOrDefault().Gear != null && barrierList.FirstOrDefault().Max != null && barrierList.FirstOrDefault().Min != null)
            {
                foreach (var v_barrier in barrierList)
                {
                    // Gear names an IV column. It is wrapped in brackets with any ] doubled, so
                    // for example a name of p]x becomes [p]]x].
                    var v_sql_barrier = "select  [" + (v_barrier.Gear ?? string.Empty).Replace("]", "]]") + "] v_values   from  mes_level2_iface.dbo.iv f  where serial_nbr='" + v_serial_sql + "'";
                    var v_barrier_data = _ivRepository.GetDataBySql(v_sql_barrier);

                    // The selected column is read back as v_values through ContinueFlag. The
                    // comparisons below use only the first IV row.
                    var v_barrier_value =   new BaseService<ContinueFlag>().ConvertDynamicGetFirst(v_barrier_data);


                    if (v_barrier.Min == null || v_barrier.Max == null)
                    {
                        return Lang.KH2(131022L, "未获取到卡控信息最大值，最小值");
                    }
                    // Both limits are inclusive: a value equal to Min or Max passes. The first
                    // limit breached ends the whole check with the Gear name and both values in
                    // the message.
                    if (v_barrier_value.v_values < v_barrier.Min)
                    {
                        return Lang.KH2(131023L, "【{0}】:当前值为:【{1}】低于设置的最小值:【{2}】", v_barrier.Gear, v_barrier_value.v_values.ToString(), v_barrier.Min.ToString());

                    }
                    if (v_barrier_value.v_values > v_barrier.Max)
                    {
                        return Lang.KH2(131024L, "【{0}】:当前值为:【{1}】大于设置的最大值:【{2}】", v_barrier.Gear, v_barrier_value.v_values.ToString(), v_barrier.Max.Value.ToString());
                    }

                }

            }
            #region 获取最终等级字符串

            // The final grade is looked up in config_finalgrade by customer, exterior grade and EL
            // grade. Here the customer is joined through assembly_status.workorder, not
            // ex_workorder.
            var v_sql2 = @"SELECT  t2.final_grade v_final_grade
				FROM assembly_status t1
				left JOIN dbo.wo_mfg t3 on t1.workorder=t3.workorder
				LEFT JOIN dbo.config_finalgrade t2  ON ( t2.customer=t3.customer and t1.exterior_grade = t2.exterior_grade  and t1.el_grade = t2.el_grade)
				WHERE t1.serial_nbr='" + v_serial_sql + @"'";
            var v_grade_data = _assemblyStatusRepository.GetAssemblyStatusBySql(v_sql2);
         FinalGradeMode v_final_grade = new BaseService<FinalGradeMode>().ConvertDynamicGetFirst(v_grade_data);
            // An empty or null final grade means no mapping row matched the customer and grade
            // combination.
            if (string.IsNullOrEmpty(v_final_grade.v_final_grade))
            {
                return Lang.KH2(131025L, "找不到等级关系，请检查配置!!!");
            }
            // This writes the same mapping into assembly_status. It must run before the entity
            // reload below, which checks that final_grade was stored.
            var v_sql1 = @" UPDATE t1 SET t1.final_grade = t2.final_grade
					                    FROM assembly_status t1
					                    left JOIN dbo.wo_mfg t3 on t1.workorder=t3.workorder
					                    LEFT JOIN dbo.config_finalgrade t2   ON ( t2.customer=t3.customer  and t1.exterior_grade = t2.exterior_grade  and t1.el_grade = t2.el_grade)
					                    WHERE t1.serial_nbr='" + v_serial_sql + @"'";
            var v_row = _assemblyStatusRepository.ExecuteSql(v_sql1);
            // Zero affected rows is treated as a failed write.
            if (v_row < 1)
            {
                return Lang.KH2(131026L, "生码表修改最终等级失败");
            }
            #endregion



            #region 获取功率等级和电流
            //获取qc类型
            var v_qc_type = _qcVisitRepository.QueryList(s => s.serial_nbr == v_serial && s.visit_type == "H").Count > 0 ? "Y" : "N";

            //获取workorder
            var v_assembly = _assemblyStatusRepository.QueryList(S => S.serial_nbr == v_serial).FirstOrDefault();

            // The entity is reloaded so that the stored final_grade is checked, not the value read
            // earlier. The QC type above is "Y" when the serial has any qc_visit row with
            // visit_type "H", and "N" otherwise.
            if(string.IsNullOrEmpty(v_assembly.final_grade))
            {
                return Lang.KH2(131027L, "最终等级未更新成功!!!");
            }

            // For customer "JK" only, the current is rounded to two decimals before grade
            // matching. For example, 9.876 becomes 9.88.
            if (v_current_info.v_customer == "JK")
            {
                v_iv.v_current = Math.Round(Convert.ToDecimal(v_iv.v_current), 2).ToString();
            }
      
            var v_power_grade = string.Empty;
            var v_current_grade = string.Empty;
            var v_wordor = string.Empty;
            config_transfer_wo v_transfer_wo = new config_transfer_wo();
            // The first lookup treats power and current ranges as lower-inclusive and
            // upper-exclusive. With ranges 400–405 and 405–410, a pmax of 405 falls only in
            // 405–410. Rows with final_grade 'ALL' or qc_type 'ALL' match any value.
            var v_sql3 = @"select  * from mes_main.dbo.config_transfer_wo a
					       where a.workorder = '" + EscapeSqlLiteral(v_assembly.workorder) + @"'
					       and  (a.final_grade='" + EscapeSqlLiteral(v_final_grade.v_final_grade) + @"' or a.final_grade='ALL')
					       and '" + EscapeSqlLiteral(v_iv.v_pmax) + @"'>=a.lower_power
					       and '" + EscapeSqlLiteral(v_iv.v_pmax) + @"'<a.upper_power
				           and '" + EscapeSqlLiteral(v_iv.v_current) + @"'>=a.lower_current
			    	       and '" + EscapeSqlLiteral(v_iv.v_current) + @"'<a.upper_current
					       and (a.qc_type='" + v_qc_type + @"' or a.qc_type='ALL')
						   and a.grade_type='>=<'";
            var v_transfer_data = _configTransferWORepository.GetAssemblyStatusBySql(v_sql3);
            // A row is used only when exactly one matches. Both zero matches and several matches
            // go on to the next lookup.
            if (v_transfer_data.Count == 1)
            {
                config_transfer_wo p_transfer_wo = new BaseService<config_transfer_wo>().ConvertDynamicGetFirst(v_transfer_data);
                v_power_grade = p_transfer_wo.power_grade.ToString();
                v_current_grade = p_transfer_wo.current_grade;
                v_wordor = p_transfer_wo.workorder;
            }
            else
            {
                // The retry flips the bounds to lower-exclusive and upper-inclusive. With the same
                // ranges, a pmax of 405 now falls in 400–405.
                v_sql3 = @"select  * from mes_main.dbo.config_transfer_wo a
					       where a.workorder = '" + EscapeSqlLiteral(v_assembly.workorder) + @"'
					       and  (a.final_grade='" + EscapeSqlLiteral(v_final_grade.v_final_grade) + @"' or a.final_grade='ALL')
					       and '" + EscapeSqlLiteral(v_iv.v_pmax) + @"'>a.lower_power
					       and '" + EscapeSqlLiteral(v_iv.v_pmax) + @"'<=a.upper_power
				          and '" + EscapeSqlLiteral(v_iv.v_current) + @"'>a.lower_current
			    	       and '" + EscapeSqlLiteral(v_iv.v_current) + @"'<=a.upper_current
					       and (a.qc_type='" + v_qc_type + @"' or a.qc_type='ALL')
						   and a.grade_type='>=<'";
                v_transfer_data = _configTransferWORepository.GetAssemblyStatusBySql(v_sql3);

                if (v_transfer_data.Count == 1)
                {
                    config_transfer_wo p_transfer_wo = new BaseService<config_transfer_wo>().ConvertDynamicGetFirst(v_transfer_data);
                    v_power_grade = p_transfer_wo.power_grade.ToString();
                    v_current_grade = p_transfer_wo.current_grade;
                    v_wordor = p_transfer_wo.workorder;
                }
             
             
            }
            // When neither lookup gave exactly one row, the grades come from the fallback below,
            // and pack_workorder becomes the assembly's ex_workorder.
            if (v_transfer_data.Count != 1)
            {
                Grear v_grear = new Grear();
                // ModelsInitializer.GetPower is called with the Normal gear type names as
                // literals. Its power_greade and current_greade fill the grades.
                v_grear = ModelsInitializer.GetPower(v_serial, "workorder", "NormalPowerGear", "NormalCurrentGear");
                var v_sql4 = @"select '' AS v_power_grade, '' AS v_current_grade, a.el_grade v_el_grade, f.pmax v_pmax, a.ex_workorder v_pack_workorder
                FROM assembly_status a 
                LEFT JOIN mes_level2_iface.dbo.iv f on f.serial_nbr=a.serial_nbr
                WHERE a.serial_nbr = '" + v_serial_sql + @"'";
                var v_dbdata = _assemblyStatusRepository.GetAssemblyStatusBySql(v_sql4);
                PowerInfo v_power_info = new BaseService<PowerInfo>().ConvertDynamicGetFirst(v_dbdata);
                // No row here means the serial has no assembly_status row.
                if (v_power_info == null)
                {
                    return Lang.KH2(131029L, "无法确定功率或电流等级，请检查档位设置!!!");
                }
                // The SQL returns empty placeholders for both grades, and these lines replace them
                // with the values from v_grear.
                v_power_info.v_power_grade = v_grear.power_greade;
                v_power_info.v_current_grade = v_grear.current_greade;
                if (string.IsNullOrEmpty(v_power_info.v_el_grade))
                {
                    return Lang.KH2(131030L, "EL未测试!!!");
                }
                // Only a missing current grade is rejected. This message is returned without going
                // through Lang.KH2 and reports the measured pmax.
                if (string.IsNullOrEmpty(v_power_info.v_current_grade))
                {
                    return "功率不在设置范围，当前功率是:" + v_power_info.v_pmax;
                }
                v_power_grade = v_power_info.v_power_grade;
                v_current_grade = v_power_info.v_current_grade;
                v_wordor = v_power_info.v_pack_workorder;
            }

            // The grades and pack work order come from either the transfer row or the fallback.
            // All three are quote-escaped before being concatenated.
            var v_sql5 = @"update assembly_status set power_grade='" + EscapeSqlLiteral(v_power_grade) + @"', current_grade='" + EscapeSqlLiteral(v_current_grade) + @"', pack_workorder='" + EscapeSqlLiteral(v_wordor) + @"' where serial_nbr='" + v_serial_sql + @"'";

            var v_update_row = _assemblyStatusRepository.ExecuteSql(v_sql5);
            // Zero affected rows means the assembly row could not be updated, and this is reported
            // as a failure.
            if (v_update_row < 1)
            {
                return Lang.KH2(131032L, "生码表更新失败！！");
            }

            #endregion

            // Only a serial that has cleared every check and both updates reaches this return.
            return "";
        }

        /// <summary>
        /// Convert.ToString turns a null object into an empty string, so null inputs become ''.
        /// Single quotes are doubled so the value fits inside a quoted literal, for example 9'5
        /// becomes 9''5.
        /// </summary>
        private static string EscapeSqlLiteral(object value)
        {
            return (Convert.ToString(value) ?? string.Empty).Replace("'", "''");
        }
    }
}
