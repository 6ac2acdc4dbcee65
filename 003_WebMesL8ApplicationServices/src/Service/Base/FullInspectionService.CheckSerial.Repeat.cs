/*
 * Validates one module, picked by serial number, for the given pack type and then writes its
 * grades back to assembly_status. CheckSerial runs a fixed sequence of checks: work-order gear
 * settings, EL grade, customer junction-box and withstand-voltage flags, the IV current reading
 * against the work order's current gear ranges, and the configured parameter barriers. If those
 * pass, it resolves and stores the final grade, then picks power grade, current grade and pack
 * work order from config_transfer_wo, or from ModelsInitializer.GetPower when no single row
 * matches. Each failed step returns a Lang.KH2 message at once, so later steps only run once the
 * earlier ones have passed; a run that completes every update returns an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Model;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class FullInspectionService : IFullInspectionService
    {
        /// <summary>
        /// The pack type chooses which NormalGear Type rows are read: "Normal" uses
        /// NormalCurrentGear and NormalPowerGear, "Fall" uses FallCurrentGear and FallPowerGear,
        /// and any other value, including null, ends the call before any database access.
        /// </summary>
        public string CheckSerial(string v_serial, string v_packtype)
        {
            // query holds the current-gear Type name and query2 the power-gear Type name; both are
            // spliced into the SQL text below as quoted literals.
            string query;
            string query2;
            if (v_packtype == "Normal")
            {
                query = "NormalCurrentGear";
                query2 = "NormalPowerGear";
            }
            else
            {
                if (!(v_packtype == "Fall"))
                {
                    return Lang.KH2(131014L, "包装类型错误，请选择正常包装或降档包装!!!");
                }

                query = "FallCurrentGear";
                query2 = "FallPowerGear";
            }

            // Doubling each single quote keeps the serial inside its SQL string literal; a null
            // serial is concatenated as empty text, so the queries then look for serial_nbr = ''.
            string serialSql = v_serial?.Replace("'", "''");
            // Reads the module's customer, junction-box status, withstand-voltage result and EL
            // grade, plus the Value of the work order's current-gear option (for example an ISC or
            // IPM bracket form), which later picks the IV column and the range rule.
            string sql = "select  top 1 s.value v_current_var,\n                                      h.customer v_customer,\n                                      a.jbox_status v_jbox_status,\n                                      a.ny_result v_ny_result, a.el_grade v_el_grade\n                              from assembly_status a\n                              left join wo_mfg h on h.workorder=a.ex_workorder\n                              left join NormalGear n on a.ex_workorder=n.WorkOrder and n.Type ='"
                         + query + "'\n                              left join  WoSettingOption s on n.OptionId=s.Id where a.serial_nbr='" + serialSql + "'";
            var sqlreaders = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            List<CurrentInfoMode> source = new BaseService<CurrentInfoMode>().ConvertDynamicToDto(sqlreaders);
            CurrentInfoMode currentInfoMode = source.FirstOrDefault();
            // With no assembly_status row for the serial, nothing further can be checked.
            if (currentInfoMode == null)
            {
                return Lang.KH2(131015L, "未获取到组件数据");
            }

            if (string.IsNullOrEmpty(currentInfoMode.v_el_grade))
            {
                return Lang.KH2(131016L, "EL未测试!!!");
            }

            // Only checks that the work order has a power-gear option for this pack type; the
            // value itself is not used later.
            string sql2 = "select  top 1 s.value  v_grade_type\n                                    from assembly_status a\n                                    left join NormalGear n on a.ex_workorder=n.WorkOrder and n.Type ='" + query2
                          + "'\n                                    left join  WoSettingOption s on n.OptionId=s.Id  where a.serial_nbr='" + serialSql + "'";
            var sqlreaders2 = _assemblyStatusRepository.GetAssemblyStatusBySql(sql2);
            GradeinfoMode gradeinfoMode = new BaseService<GradeinfoMode>().ConvertDynamicToDto(sqlreaders2).FirstOrDefault();
            if (gradeinfoMode == null || string.IsNullOrEmpty(gradeinfoMode.v_grade_type))
            {
                return Lang.KH2(131017L, "未找到工单包装档位设置!!!");
            }

            _ = gradeinfoMode.v_grade_type;
            // A missing customer row makes both flag checks below evaluate false, so neither
            // upload is required.
            customers customers = _customerRepository.QueryList((customers s) => s.cust_id == currentInfoMode.v_customer).FirstOrDefault();
            // Under the "sylerex" profile the junction-box image check is skipped. The
            // withstand-voltage check below still applies.
            if (Config.Profile != "sylerex")
            {
                // A flag of exactly 1 turns the check on; any other value, or a null customer,
                // lets the module pass.
                if (customers?.jbox_control_flag == 1 && string.IsNullOrEmpty(currentInfoMode.v_jbox_status))
                {
                    return Lang.KH2(131018L, "没有上传接线盒图片!!!");
                }
            }

            // Same rule as above for withstand-voltage data: required only when ny_control_flag is
            // 1.
            if (customers?.ny_control_flag == 1 && string.IsNullOrEmpty(currentInfoMode.v_ny_result))
            {
                return Lang.KH2(131019L, "没有上传耐压数据!!!");
            }

            string text = string.Empty;
            string v_current_var = currentInfoMode.v_current_var;
            // Every ISC form, with any mix of ASCII or full-width brackets and equals signs, reads
            // the isc column as the current; every other value, including null and all IPM forms,
            // reads ipm.
            switch (v_current_var)
            {
                case "ISC":
                case "≤ISC<":
                case "≤ISC＜":
                case "≤ISC≤":
                case "<ISC≤":
                case "<ISC<":
                case "＜ISC≤":
                case "＜ISC＜":
                case "<=ISC<":
                case "<=ISC＜":
                case "<=ISC≤":
                case "≤ISC<=":
                case "＜ISC<=":
                case "<=ISC<=":
                case "<ISC<=":
                    text = "select isc v_current, surf_temp v_surf_temp, pmax v_pmax from mes_level2_iface.dbo.iv where serial_nbr='" + serialSql + "'";
                    break;
                default:
                    text = "	select  ipm v_current,surf_temp v_surf_temp,pmax v_pmax from mes_level2_iface.dbo.iv where serial_nbr='" + serialSql + "'";
                    break;
            }

            // The first IV row supplies current, surface temperature and pmax; a missing row or a
            // null current means the electrical test has not run.
            var query3 = _ivRepository.GetDataBySql(text);
            serial_iv serial_iv = new BaseService<serial_iv>().ConvertDynamicGetFirst(query3);
            if (serial_iv == null || serial_iv.v_current == null)
            {
                return Lang.KH2(131020L, "电性能未测试!!!");
            }

            decimal num = default(decimal);
            string sql3 = "SELECT a.WorkOrder,a.Gear,a.Max,a.Min,a.Type,b.Value\n                            FROM NormalGear a\n                            left join WoSettingOption b on a.OptionId = b.Id\n                            left join assembly_status c on a.WorkOrder = c.ex_workorder\n                            where c.serial_nbr = '" + serialSql + "' and a.Type = '" +
                         query + "'";
            // Each row is one current gear of this work order and pack type, with its Min, Max and
            // the option Value that says how the bounds apply.
            List<object> bySQL = _normalGearRepository.GetBySQL(sql3);
            // With no gear rows the range check is skipped entirely and the module goes on to the
            // parameter barriers.
            if (bySQL.Any())
            {
                // num2 counts gear rows whose range rejected the reading; num holds the reading
                // once some row accepts it.
                int num2 = 0;
                // Rows are tried in query order and the loop stops at the first row that accepts
                // the reading, so overlapping ranges resolve to the earlier row.
                foreach (dynamic item in bySQL)
                {
                    string text2 = item.Value as string;
                    decimal num3 = Convert.ToDecimal(serial_iv.v_current);
                    switch (text2)
                    {
                        // Plain ISC or IPM with no bracket accepts the reading without looking at
                        // Min or Max.
                        case "ISC":
                            num = num3;
                            break;
                        case "IPM":
                            num = num3;
                            break;
                        // Accepts Min <= x < Max. For example, with Min 9 and Max 10, a reading of
                        // 9 passes while 10 is counted as rejected.
                        case "≤IPM<":
                        case "≤IPM＜":
                        case "<=IPM＜":
                        case "<=IPM<":
                            if (serial_iv.v_current != null)
                            {
                                if (num3 > item.Max || num3 < item.Min || num3 == item.Max)
                                {
                                    num2++;
                                }
                                else
                                {
                                    num = num3;
                                }
                            }
                            else
                            {
                                num = 0;
                            }

                            break;
                        // Accepts Min <= x <= Max, so both bounds pass.
                        case "≤IPM≤":
                        case "<=IPM≤":
                        case "≤IPM<=":
                        case "<=IPM<=":
                            if (serial_iv.v_current != null)
                            {
                                if (num3 > item.Max || num3 < item.Min)
                                {
                                    num2++;
                                }
                                else
                                {
                                    num = num3;
                                }
                            }
                            else
                            {
                                num = 0;
                            }

                            break;
                        // Accepts only Min < x < Max; a reading equal to either bound is counted
                        // as rejected.
                        case "<IPM<":
                        case "＜IPM＜":
                            if (serial_iv.v_current != null)
                            {
                                if (num3 > item.Min && num3 < item.Max)
                                {
                                    num = num3;
                                }
                                else
                                {
                                    num2++;
                                }
                            }
                            else
                            {
                                num = 0;
                            }

                            break;
                        case "≤ISC<":
                        case "≤ISC＜":
                        case "<=ISC<":
                        case "<=ISC＜":
                            if (serial_iv.v_current != null)
                            {
                                if (num3 > item.Max || num3 < item.Min || num3 == item.Max)
                                {
                                    num2++;
                                }
                                else
                                {
                                    num = num3;
                                }
                            }
                            else
                            {
                                num = 0;
                            }

                            break;
                        case "≤ISC≤":
                        case "<=ISC≤":
                        case "≤ISC<=":
                        case "<=ISC<=":
                            if (serial_iv.v_current != null)
                            {
                                if (num3 > item.Max || num3 < item.Min)
                                {
                                    num2++;
                                }
                                else
                                {
                                    num = num3;
                                }
                            }
                            else
                            {
                                num = 0;
                            }

                            break;
                        // Accepts Min < x <= Max: here the lower bound is the excluded one, unlike
                        // the ≤ISC< group above.
                        case "<ISC≤":
                        case "＜ISC≤":
                        case "＜ISC<=":
                        case "<ISC<=":
                            if (serial_iv.v_current != null)
                            {
                                if (num3 > item.Max || num3 < item.Min || num3 == item.Min)
                                {
                                    num2++;
                                }
                                else
                                {
                                    num = num3;
                                }
                            }
                            else
                            {
                                num = 0;
                            }

                            break;
                        case "<ISC<":
                        case "＜ISC＜":
                            if (serial_iv.v_current != null)
                            {
                                if (num3 > item.Min && num3 < item.Max)
                                {
                                    num = num3;
                                }
                                else
                                {
                                    num2++;
                                }
                            }
                            else
                            {
                                num = 0;
                            }

                            break;
                        // An unrecognised Value neither accepts nor counts as a rejection, so rows
                        // of that kind alone never trigger the out-of-range message.
                        default:
                            num = 0;
                            break;
                    }

                    // Only true when every row has rejected the reading. For example, with three
                    // ranges [8,9), [9,10) and [10,11) and a reading of 11.2, num2 reaches 3 on
                    // the last row and the call fails.
                    if (num2 == bySQL.Count)
                    {
                        return Lang.KH2(131021L, "当前电流档位的值不在设置的范围");
                    }

                    // A reading of exactly 0 leaves num at 0 even when accepted, so the loop keeps
                    // trying later rows.
                    if (num != 0)
                    {
                        break;
                    }
                }
            }

            // Loads the work order's ParameterBarrier limits; the left join yields one row with
            // null Gear when none are set, which skips the whole barrier check.
            string sql4 = " select  n.Gear,n.Min,n.Max from assembly_status a\n                               \tleft join NormalGear n  on a.ex_workorder=n.WorkOrder and n.Type ='ParameterBarrier'\n                               \twhere a.serial_nbr='" + serialSql + "'";
            var sqlreaders3 = _assemblyStatusRepository.GetAssemblyStatusBySql(sql4);
            List<BarrierCursor> barrierCursors = new BaseService<BarrierCursor>().ConvertDynamicToDto(sqlreaders3);
            // Only the first row's Gear, Max and Min decide whether the barriers are checked at
            // all; later rows are checked inside the loop.
            if (barrierCursors.FirstOrDefault().Gear != null)
            {
                if (barrierCursors.FirstOrDefault().Max.HasValue)
                {
                    if (barrierCursors.FirstOrDefault().Min.HasValue)
                    {
                        foreach (BarrierCursor item2 in barrierCursors)
                        {
                            // Gear is used as a column name of the iv table, so it goes through
                            // QuoteSqlIdentifier rather than the quote doubling used for values.
                            string text5 = "select  " + QuoteSqlIdentifier(item2.Gear) + " v_values   from  mes_level2_iface.dbo.iv f  where serial_nbr='" + serialSql + "'";
                            var query4 = _ivRepository.GetDataBySql(text5);
                            ContinueFlag continueFlag = new BaseService<ContinueFlag>().ConvertDynamicGetFirst(query4);
                            if (!item2.Min.HasValue || !item2.Max.HasValue)
                            {
                                return Lang.KH2(131022L, "未获取到卡控信息最大值，最小值");
                            }

                            // Both limits are inclusive: a value equal to Min or Max passes, and
                            // the first barrier outside its limits ends the call with the gear
                            // name, value and limit.
                            if (continueFlag.v_values < item2.Min.Value)
                            {
                                return Lang.KH2(131023L, "【{0}】:当前值为:【{1}】低于设置的最小值:【{2}】", item2.Gear, continueFlag.v_values.ToString(), item2.Min.ToString());
                            }

                            if (continueFlag.v_values > item2.Max.Value)
                            {
                                return Lang.KH2(131024L, "【{0}】:当前值为:【{1}】大于设置的最大值:【{2}】", item2.Gear, continueFlag.v_values.ToString(), item2.Max.Value.ToString());
                            }
                        }
                    }
                }
            }

            // The final grade comes from config_finalgrade, matched on the work order's customer
            // plus the module's exterior and EL grades; with no matching rule the left join
            // returns a null grade.
            string sql5 = "SELECT  t2.final_grade v_final_grade\n\t\t\t\tFROM assembly_status t1\n\t\t\t\tleft JOIN dbo.wo_mfg t3 on t1.workorder=t3.workorder\n\t\t\t\tLEFT JOIN dbo.config_finalgrade t2  ON ( t2.customer=t3.customer and t1.exterior_grade = t2.exterior_grade  and t1.el_grade = t2.el_grade)\n\t\t\t\tWHERE t1.serial_nbr='" +
                          serialSql + "'";
            var sqlreaders4 = _assemblyStatusRepository.GetAssemblyStatusBySql(sql5);
            FinalGradeMode finalGradeMode = new BaseService<FinalGradeMode>().ConvertDynamicGetFirst(sqlreaders4);
            if (string.IsNullOrEmpty(finalGradeMode.v_final_grade))
            {
                return Lang.KH2(131025L, "找不到等级关系，请检查配置!!!");
            }

            // Writes the same mapping into assembly_status; fewer than one affected row is treated
            // as failure.
            string sql6 = " UPDATE t1 SET t1.final_grade = t2.final_grade\n\t\t\t\t\t                    FROM assembly_status t1\n\t\t\t\t\t                    left JOIN dbo.wo_mfg t3 on t1.workorder=t3.workorder\n\t\t\t\t\t                    LEFT JOIN dbo.config_finalgrade t2   ON ( t2.customer=t3.customer  and t1.exterior_grade = t2.exterior_grade  and t1.el_grade = t2.el_grade)\n\t\t\t\t\t                    WHERE t1.serial_nbr='" +
                          serialSql + "'";
            if (_assemblyStatusRepository.ExecuteSql(sql6) < 1)
            {
                return Lang.KH2(131026L, "生码表修改最终等级失败");
            }

            // "Y" when the serial has at least one qc_visit of visit_type "H", otherwise "N"; it
            // filters transfer rows by qc_type, where 'ALL' matches either.
            string item3 = ((_qcVisitRepository.QueryList((qc_visit S) => S.serial_nbr == v_serial && S.visit_type == "H").Count <= 0) ? "N" : "Y");
            // Re-reads the row so that the work order and the stored final grade come from the
            // database after the update.
            assembly_status assembly_status = _assemblyStatusRepository.QueryList((assembly_status S) => S.serial_nbr == v_serial).FirstOrDefault();
            if (string.IsNullOrEmpty(assembly_status.final_grade))
            {
                return Lang.KH2(131027L, "最终等级未更新成功!!!");
            }

            if (currentInfoMode.v_customer == "JK")
            {
                // Math.Round on a decimal uses round-half-to-even by default, so 8.125 becomes
                // 8.12 and 8.135 becomes 8.14 before the transfer match.
                serial_iv.v_current = Math.Round(Convert.ToDecimal(serial_iv.v_current), 2).ToString();
            }

            string text6 = string.Empty;
            string item4 = string.Empty;
            string text7 = string.Empty;
            // Each value spliced into the transfer query has its single quotes doubled; a null
            // value is concatenated as empty text.
            string workorderSql = assembly_status.workorder?.Replace("'", "''");
            string finalGradeSql = finalGradeMode.v_final_grade?.Replace("'", "''");
            string pmaxSql = serial_iv.v_pmax?.ToString().Replace("'", "''");
            string currentSql = serial_iv.v_current?.ToString().Replace("'", "''");
            // The first match treats lower bounds as inclusive and upper bounds as exclusive for
            // both pmax and current; only an exactly-one-row result is accepted.
            string sql7 = "select  * from mes_main.dbo.config_transfer_wo a\n\t\t\t\t\t       where a.workorder = '" + workorderSql +
                          "'\n\t\t\t\t\t       and  (a.final_grade='" + finalGradeSql + "' or a.final_grade='ALL')\n\t\t\t\t\t       and '" +
                          pmaxSql + "'>=a.lower_power\n\t\t\t\t\t       and '" + pmaxSql + "'<a.upper_power\n\t\t\t\t           and '" + currentSql +
                          "'>=a.lower_current\n\t\t\t    \t       and '" + currentSql + "'<a.upper_current\n\t\t\t\t\t       and (a.qc_type='" + item3 +
                          "' or a.qc_type='ALL')\n\t\t\t\t\t\t   and a.grade_type='>=<'";
            List<object> assemblyStatusBySql = _configTransferWORepository.GetAssemblyStatusBySql(sql7);
            if (assemblyStatusBySql.Count == 1)
            {
                config_transfer_wo config_transfer_wo = new BaseService<config_transfer_wo>().ConvertDynamicGetFirst(assemblyStatusBySql);
                int? power_grade = config_transfer_wo.power_grade;
                text6 = power_grade.ToString();
                item4 = config_transfer_wo.current_grade;
                text7 = config_transfer_wo.workorder;
            }
            else
            {
                // The retry flips the bounds, with an exclusive lower and an inclusive upper, so a
                // reading exactly on an upper bound, such as pmax equal to upper_power, can only
                // match here.
                sql7 = "select  * from mes_main.dbo.config_transfer_wo a\n\t\t\t\t\t       where a.workorder = '" + workorderSql +
                       "'\n\t\t\t\t\t       and  (a.final_grade='" + finalGradeSql + "' or a.final_grade='ALL')\n\t\t\t\t\t       and '" +
                       pmaxSql + "'>a.lower_power\n\t\t\t\t\t       and '" + pmaxSql + "'<=a.upper_power\n\t\t\t\t          and '" + currentSql +
                       "'>a.lower_current\n\t\t\t    \t       and '" + currentSql + "'<=a.upper_current\n\t\t\t\t\t       and (a.qc_type='" + item3 +
                       "' or a.qc_type='ALL')\n\t\t\t\t\t\t   and a.grade_type='>=<'";
                assemblyStatusBySql = _configTransferWORepository.GetAssemblyStatusBySql(sql7);
                if (assemblyStatusBySql.Count == 1)
                {
                    config_transfer_wo config_transfer_wo2 = new BaseService<config_transfer_wo>().ConvertDynamicGetFirst(assemblyStatusBySql);
                    int? power_grade = config_transfer_wo2.power_grade;
                    text6 = power_grade.ToString();
                    item4 = config_transfer_wo2.current_grade;
                    text7 = config_transfer_wo2.workorder;
                }
            }

            // Zero rows and several rows both count as no match and fall through to
            // ModelsInitializer.GetPower.
            if (assemblyStatusBySql.Count != 1)
            {
                Grear power = new Grear();
                // This fallback passes the Normal gear Type names whatever v_packtype was.
                power = ModelsInitializer.GetPower(v_serial, "workorder", "NormalPowerGear", "NormalCurrentGear");
                // The empty grade columns are placeholders that GetPower's result overwrites; the
                // pack work order here is the module's ex_workorder.
                string sql8 = "select '' AS v_power_grade, '' AS v_current_grade, a.el_grade v_el_grade, f.pmax v_pmax, a.ex_workorder v_pack_workorder\n                FROM assembly_status a \n                LEFT JOIN mes_level2_iface.dbo.iv f on f.serial_nbr=a.serial_nbr\n                WHERE a.serial_nbr = '" +
                              serialSql + "'";
                var sqlreaders5 = _assemblyStatusRepository.GetAssemblyStatusBySql(sql8);
                PowerInfo powerInfo = new BaseService<PowerInfo>().ConvertDynamicGetFirst(sqlreaders5);
                if (powerInfo == null)
                {
                    return Lang.KH2(131029L, "无法确定功率或电流等级，请检查档位设置!!!");
                }

                powerInfo.v_power_grade = power.power_greade;
                powerInfo.v_current_grade = power.current_greade;
                if (string.IsNullOrEmpty(powerInfo.v_el_grade))
                {
                    return Lang.KH2(131030L, "EL未测试!!!");
                }

                // An empty current grade from GetPower is reported together with the module's
                // pmax.
                if (string.IsNullOrEmpty(powerInfo.v_current_grade))
                {
                    return Lang.KH2(130788L, "功率不在设置范围，当前功率是:{0}", powerInfo.v_pmax);
                }

                text6 = powerInfo.v_power_grade;
                item4 = powerInfo.v_current_grade;
                text7 = powerInfo.v_pack_workorder;
            }

            // Stores the grades and pack work order from either the transfer row or the GetPower
            // fallback; each value has its single quotes doubled first.
            string sql9 = "update assembly_status set power_grade='" + text6?.Replace("'", "''") + "', current_grade='" + item4?.Replace("'", "''") + "', pack_workorder='" + text7?.Replace("'", "''") + "' where serial_nbr='" + serialSql + "'";
            if (_assemblyStatusRepository.ExecuteSql(sql9) < 1)
            {
                return Lang.KH2(131032L, "生码表更新失败！！");
            }

            // Reaching this line means every check and both assembly_status updates succeeded.
            return "";
        }

        /// <summary>
        /// Wraps a name in square brackets and doubles any ']' inside it, so "a]b" becomes
        /// "[a]]b]"; null becomes "[]".
        /// </summary>
        private static string QuoteSqlIdentifier(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }
    }
}
