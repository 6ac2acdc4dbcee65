/*
 * Checks whether a module, identified by its serial number, may be packed under the chosen pack
 * type, and assigns its final grade and pack work order. It runs a fixed chain of checks against
 * assembly status, work-order gear settings, customer flags, IV test data and parameter limits,
 * and returns a message at the first failure. When every check passes, it writes final_grade,
 * picks a pack work order from transfer rules or from the power/current gear tables, and stores it
 * in pack_workorder. An empty string means success. The private helpers escape values that are
 * concatenated into the SQL text.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.MesEntity;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Repository;
using WebMes_L8.Infrastructure.Repository.IRepository;
using WebMes_L8.Infrastructure.Repository.Repository;

namespace WebMes_L8.Application.Services.Service.Base
{
  public partial class ELTestDataService: IELTestDataService
    {
        #region

        /// <summary>
        ///  组件档位卡控
        /// </summary>
        public string CheckSerial(string v_serial ,string v_packtype)
        {
            // These hold NormalGear.Type values, chosen by pack type, that every later gear query
            // filters on: one for the current gear and one for the power gear.
            string currentspecialcharact = string.Empty;
            string powerspecialcharact = string.Empty;
            // Doubling single quotes keeps the serial inside its SQL string literal, e.g. A'1
            // becomes A''1. Every concatenated query uses serialSql, while the LINQ queries
            // further down use the raw v_serial.
            string serialSql = v_serial == null ? null : v_serial.Replace("'", "''");

            // Only the exact strings "Normal" and "Fall" are accepted. Any other value, including
            // null, returns the pack-type error before any query runs.
            if (v_packtype == "Normal")
            {
                currentspecialcharact = "NormalCurrentGear";
                powerspecialcharact = "NormalPowerGear";
            }
            else if (v_packtype == "Fall")
            {
                currentspecialcharact = "FallCurrentGear";
                powerspecialcharact = "FallPowerGear";
            }
            else
            {
                return "包装类型错误，请选择正常包装或降档包装!!!";
            }
            // All joins are LEFT JOINs, so a row comes back whenever the serial exists in
            // assembly_status. v_current_var, the work order's current comparison option, is null
            // when no current gear is configured.
            string sqlStr1 = "select  top 1 s.value v_current_var,\r\n" +
                                                       "h.customer v_customer,\r\n" +
                                                       "a.jbox_status v_jbox_status,\r\n" +
                                                       "a.ny_result v_ny_result, a.el_grade v_el_grade\r\n" +
                                               "from mes_main.dbo.assembly_status a\r\n" +
                                               "left join mes_main.dbo.wo_mfg h on h.workorder=a.ex_workorder\r\n" +
                                               "left join mes_main.dbo.NormalGear n on a.ex_workorder=n.WorkOrder and n.Type ='" + currentspecialcharact + "'\r\n" +
                                               "left join  mes_main.dbo.WoSettingOption s on n.OptionId=s.Id where a.serial_nbr='" + serialSql + "'";
            var resultList1 = _iAssemblyStatusRepository.GetBySQL(sqlStr1);

            var resultsql1 = new BaseService<CurrentInfoMode>().ConvertDynamicToDto(resultList1);
            var info = resultsql1.FirstOrDefault();
            // No row means the serial was not found in assembly_status.
            if (info == null)
            {
                return "未获取到组件数据";
            }

            // The EL grade must be present because the final-grade lookup below joins on it.
            if (string.IsNullOrEmpty(info.v_el_grade))
            {
                return "EL未测试!!!";
            }

            // Reads the work order's power comparison option, such as "≤Pmax<" or "<Pmax≤". Later,
            // when no transfer rule matches, it decides which boundary of a power range is
            // inclusive.
            string sqlStr2 = "select  top 1 s.value  v_grade_type\r\n" +
                                      "from mes_main.dbo.assembly_status a\r\n" +
                                      "left join mes_main.dbo.NormalGear n on a.ex_workorder=n.WorkOrder and n.Type ='" + powerspecialcharact + "'\r\n" +
                                      "left join  mes_main.dbo.WoSettingOption s on n.OptionId=s.Id  where a.serial_nbr='" + serialSql + "'";
            var resultList2 = _iAssemblyStatusRepository.GetBySQL(sqlStr2);

            var resultsql2 = new BaseService<GradeinfoMode>().ConvertDynamicToDto(resultList2);
            var v = resultsql2.FirstOrDefault();

            // A missing row and a null option both mean the work order has no power gear setting
            // for this pack type.
            if (v == null || string.IsNullOrEmpty(v.v_grade_type))
            {
                return "未找到工单包装档位设置!!!";
            }
            string pmaxgeartype = v.v_grade_type;

            // The customer row may be absent. The null-conditional flag checks then evaluate to
            // false, so neither upload requirement applies.
            customers wocustomer = _customersRepository.QueryList(s => s.cust_id == info.v_customer).FirstOrDefault();

            // Under the sylerex profile the junction-box image is never required, whatever the
            // customer flag says.
            if (Config.Profile != "sylerex" && wocustomer?.jbox_control_flag == 1 && string.IsNullOrEmpty(info.v_jbox_status))
            {
                return "没有上传接线盒图片!!!";
            }

            // When the customer has ny_control_flag set to 1, the module must have an ny_result.
            // The jbox check above it does not depend on the profile in this case.
            if (wocustomer?.ny_control_flag == 1 && string.IsNullOrEmpty(info.v_ny_result))
            {
                return "没有上传耐压数据!!!";
            }

            string sqlstr = string.Empty;

            // The ISC options, including the variants written with the ASCII or the full-width
            // "<", read the isc column as the current. Every other option, or a null option, reads
            // ipm.
            if (info.v_current_var == "ISC" || info.v_current_var == "≤ISC<" || info.v_current_var == "≤ISC＜" || info.v_current_var == "≤ISC≤" || info.v_current_var == "＜ISC＜")
            {
                sqlstr = "select isc v_current, surf_temp v_surf_temp, pmax v_pmax from mes_level2_iface.dbo.iv where serial_nbr='" + serialSql + "'";
            }
            else
            {
                //ipm
                sqlstr = "	select  ipm v_current,surf_temp v_surf_temp,pmax v_pmax from mes_level2_iface.dbo.iv where serial_nbr='" + serialSql + "'";
            }
            // Only the first IV row is used. v_current and v_pmax come back as strings and are
            // parsed later with Convert.ToDecimal.
            var resultList3 = _ivRepository.GetBySQL(sqlstr);

            var info1 = new BaseService<serial_iv>().ConvertDynamicGetFirst(resultList3);

            // A missing IV row, or a null current, means the electrical test has not been done.
            if (info1 == null || info1.v_current == null)
            {
                return "电性能未测试!!!";
            }

            // The check is text-based. Any '-' in the pmax or current string, such as "-0.5", is
            // treated as a negative reading and rejected.
            if (info1.v_pmax.IndexOf("-") > -1 || info1.v_current.IndexOf("-") > -1)
            {
                return "功率或电流测试小于0!!!";
            }

            // s1 holds the accepted current. It stays 0 while no gear row has accepted the
            // current, and the loop stops once it becomes nonzero.
            decimal s1 = 0;

            // Lists every current-gear row of the module's ex_workorder for this pack type,
            // together with its comparison option in Value and its Min/Max range.
            var pmaxsqlstr1 = "SELECT a.WorkOrder,a.Gear,a.Max,a.Min,a.Type,b.Value\r\n" +
                            "FROM mes_main.dbo.NormalGear a\r\n" +
                            "left join mes_main.dbo.WoSettingOption b on a.OptionId = b.Id\r\n" +
                            "left join mes_main.dbo.assembly_status c on a.WorkOrder = c.ex_workorder\r\n" +
                            "where c.serial_nbr = '" + serialSql + "' and a.Type = '" + currentspecialcharact + "'";

            var normalgearinfos = _normalGearRepository.GetBySQL(pmaxsqlstr1);

            // When the work order has no current-gear rows, the whole current range check is
            // skipped.
            if (normalgearinfos.Any()) // 表里是否存在数据
            {
                // Num counts the gear rows whose range rejected the measured current.
                var Num = 0;
                foreach (dynamic item in normalgearinfos)
                {
                    switch (item.Value as string)
                    {
                        // The plain ISC and IPM options accept the current without any range
                        // check.
                        case "ISC":  // 当前档位为 ISC时
                            {
                                s1 = Convert.ToDecimal(info1.v_current);
                            }
                            break;
                        case "IPM":  // 当前档位为 IPM时
                            {
                                s1 = Convert.ToDecimal(info1.v_current);
                            }
                            break;
                        // This is the half-open range Min ≤ current < Max. For example, with Min
                        // 10 and Max 11, a current of 11 is rejected and Num increases, while 10
                        // is accepted.
                        case "≤IPM<":  // 当前档位为 ≤IPM＜时
                            {
                                if (info1.v_current != null)
                                {
                                    if (!(Convert.ToDecimal(info1.v_current) > item.Max || Convert.ToDecimal(info1.v_current) < item.Min || Convert.ToDecimal(info1.v_current) == item.Max))
                                    {

                                        s1 = Convert.ToDecimal(info1.v_current);
                                    }
                                    else
                                    {
                                        Num = Num + 1;
                                    }
                                }
                                else
                                {
                                    s1 = 0;
                                }
                                

                            }
                            break;
                        // This is the closed range Min ≤ current ≤ Max. With Min 10 and Max 11, a
                        // current of 11 is accepted here.
                        case "≤IPM≤":   // 档位为 ≤IPM≤
                            {
                                if (info1.v_current != null)
                                {
                                    if (!(Convert.ToDecimal(info1.v_current) > item.Max || Convert.ToDecimal(info1.v_current) < item.Min))
                                    {
                                        s1 = Convert.ToDecimal(info1.v_current);
                                    }
                                    else
                                    {
                                        Num = Num + 1;
                                    }
                                }
                                else
                                {
                                    s1 = 0;
                                }
                            }
                            break;
                        // This case uses the same half-open range as the IPM variant, for ISC
                        // options written with the full-width "＜".
                        case "≤ISC＜":  // 档位为 ≤ISC＜
                            {
                                if (info1.v_current != null)
                                {
                                    if (!(Convert.ToDecimal(info1.v_current) > item.Max || Convert.ToDecimal(info1.v_current) < item.Min || Convert.ToDecimal(info1.v_current) == item.Max))
                                    {
                                        s1 = Convert.ToDecimal(info1.v_current);
                                    }
                                    else
                                    {
                                        Num = Num + 1;
                                    }
                                }
                                else
                                {
                                    s1 = 0;
                                }
                            }
                            break;
                        // This case is the same half-open ISC range, matched when the option uses
                        // the ASCII "<".
                        case "≤ISC<":
                            {
                                if (info1.v_current != null)
                                {
                                    if (!(Convert.ToDecimal(info1.v_current) > item.Max || Convert.ToDecimal(info1.v_current) < item.Min || Convert.ToDecimal(info1.v_current) == item.Max))
                                    {
                                        s1 = Convert.ToDecimal(info1.v_current);
                                    }
                                    else
                                    {
                                        Num = Num + 1;
                                    }
                                }
                                else
                                {
                                    s1 = 0;
                                }
                            }
                            break;
                        // This is the closed ISC range, inclusive at both ends.
                        case"≤ISC≤":   // 档位为 ≤ISC≤
                            {
                                if (info1.v_current != null)
                                {
                                    if (!(Convert.ToDecimal(info1.v_current) > item.Max || Convert.ToDecimal(info1.v_current) < item.Min))
                                    {
                                        s1 = Convert.ToDecimal(info1.v_current);
                                    }
                                    else
                                    {
                                        Num = Num + 1;
                                    }
                                }
                                else
                                {
                                    s1 = 0;
                                }
                            }
                            break;
                    }

                    // Num can equal the row count only after the last row, and only if every row
                    // rejected the current. With 3 rows all out of range, Num reaches 3 on the
                    // third pass and the method returns. A plain ISC or IPM row never increases
                    // Num, so one such row prevents this rejection.
                    if(Num == normalgearinfos.Count())
                    {
                        return "当前电流档位的值不在设置的范围";
                    }
                    // The loop stops at the first row that accepted a nonzero current.
                    if (s1 != 0)
                    {
                        break;
                    }
                }

            }

            //卡控参数上下限

            var sqlparam = " select  n.Gear,n.Min,n.Max from mes_main.dbo.assembly_status a\r\n" +
                               "\tleft join mes_main.dbo.NormalGear n  on a.ex_workorder=n.WorkOrder and n.Type ='ParameterBarrier'\r\n" +
                               "\twhere a.serial_nbr='" + serialSql + "'";
            // The query starts from assembly_status with a LEFT JOIN, so it returns one row even
            // when no ParameterBarrier gear exists. Gear is then null and every limit check below
            // is skipped.
            var resultparam = _iAssemblyStatusRepository.GetBySQL(sqlparam);
            var resultsqlparam = new BaseService<BarrierCursor>().ConvertDynamicToDto(resultparam);

            if (resultsqlparam.FirstOrDefault().Gear != null)
            {
                if (resultsqlparam.FirstOrDefault().Max != null)
                {
                    if (resultsqlparam.FirstOrDefault().Min != null)
                    {
                        foreach (var item in resultsqlparam)
                        {
                            // Gear names a column of the iv table. It is bracket-quoted as an
                            // identifier and read as v_values for this serial.
                            var pmaxStr = "select  " + QuoteSqlIdentifier(item.Gear) + " v_values   from  mes_level2_iface.dbo.iv f  where serial_nbr='" + serialSql + "'";
                            var listBadRet = _ivRepository.GetBySQL(pmaxStr);
                            var listSoeInfo = new BaseService<ContinueFlag>().ConvertDynamicGetFirst(listBadRet);
                            if (item.Min == null || item.Max == null)
                            {
                                return "未获取到卡控信息最大值，最小值";
                            }
                            // The measured value and the limits are both rounded to 4 places.
                            if (Math.Round(listSoeInfo.v_values, 4) < Math.Round(item.Min.Value, 4))
                            {
                                return item.Gear + ":当前值为:'" + Math.Round(listSoeInfo.v_values, 4).ToString() + "'低于设置的最小值:" +
                                    Math.Round(item.Min.Value, 4).ToString();
                            }
                            else if (Math.Round(listSoeInfo.v_values, 4) > Math.Round(item.Max.Value, 4))
                            {
                                return item.Gear + ":当前值为:'" + Math.Round(listSoeInfo.v_values, 4).ToString() + "'大于设置的最大值:" +
                                    Math.Round(item.Max.Value, 4).ToString();
                            }
                        }
                    }
                }
            }

            //取等级
            var finalstr = "SELECT  t2.final_grade v_final_grade\r\n" +
                             "\t\t\t\tFROM mes_main.dbo.assembly_status t1\r\n" +
                             "\t\t\t\tINNER JOIN mes_main.dbo.wo_mfg t3 on t1.workorder=t3.workorder\r\n" +
                             "\t\t\t\tLEFT JOIN mes_main.dbo.config_finalgrade t2  ON ( t2.customer=t3.customer and t1.exterior_grade = t2.exterior_grade  and t1.el_grade = t2.el_grade)\r\n" +
                             "\t\t\t\tWHERE t1.serial_nbr='" + serialSql + "'";
            var resultfinalstr = _iAssemblyStatusRepository.GetBySQL(finalstr);

            var resultarry = new BaseService<FinalGradeMode>().ConvertDynamicGetFirst(resultfinalstr);
            // A null or empty final grade means no mapping exists for this combination, so the
            // method stops before writing anything.
            if (string.IsNullOrEmpty(resultarry.v_final_grade))
            {
                return "找不到等级关系，请检查配置!!!";

            }

            //更新生码表等级
            var finalstr1 = " UPDATE t1 SET t1.final_grade = t2.final_grade\r\n" +
                              "\t\t\t\t\t                    FROM mes_main.dbo.assembly_status t1\r\n" +
                              "\t\t\t\t\t                    INNER JOIN mes_main.dbo.wo_mfg t3 on t1.workorder=t3.workorder\r\n" +
                              "\t\t\t\t\t                    LEFT JOIN mes_main.dbo.config_finalgrade t2   ON ( t2.customer=t3.customer  and t1.exterior_grade = t2.exterior_grade  and t1.el_grade = t2.el_grade)\r\n" +
                              "\t\t\t\t\t                    WHERE t1.serial_nbr='" + serialSql + "'";
            // Zero affected rows means the update did not touch this serial's row.
            if (_iAssemblyStatusRepository.ExecuteSql(finalstr1) < 1)
            {
                return "生码表修改最终等级失败";
            }
            else
            {
                // qctype is "Y" when the serial has any QC visit of type "H". It selects transfer
                // rules with that qc_type or with "ALL".
                var qctype = _qcVisitRepository.QueryList(s => s.serial_nbr == v_serial && s.visit_type == "H").Count > 0 ? "Y" : "N";

                // The row is read back so the method can confirm that final_grade was stored
                // before choosing a work order.
                var assembly = _iAssemblyStatusRepository.QueryList(S => S.serial_nbr == v_serial).FirstOrDefault();
                if (string.IsNullOrEmpty(assembly.final_grade))
                {
                    return "最终等级未更新成功!!!";
                }

                // For customer "JK", the current is rounded to 2 places before it is used in the
                // rule and gear queries. For example, 9.876 becomes "9.88".
                if (info.v_customer == "JK")
                {
                    info1.v_current = Math.Round(Convert.ToDecimal(info1.v_current), 2).ToString();
                }

                string workorder = string.Empty;
                // This empty instance is replaced only when a transfer rule matches exactly once.
                config_transfer_wo config_transfer_wo = new config_transfer_wo();

                // This rule matches half-open ranges: lower ≤ value < upper for both power and
                // current. Final grade and QC type may be given explicitly or as "ALL".
                var rule1 = "select  * from mes_main.dbo.config_transfer_wo a\r\n" +
                                           "\t\t\t\t\t       where a.workorder = '" + EscapeSqlText(assembly.workorder) + "'\r\n" +
                                           "\t\t\t\t\t       and  (a.final_grade='" + EscapeSqlText(resultarry.v_final_grade) + "' or a.final_grade='ALL')\r\n" +
                                           "\t\t\t\t\t       and '" + EscapeSqlText(info1.v_pmax) + "'>=a.lower_power\r\n" +
                                           "\t\t\t\t\t       and '" + EscapeSqlText(info1.v_pmax) + "'<a.upper_power\r\n" +
                                           "\t\t\t\t           and '" + EscapeSqlText(info1.v_current) + "'>=a.lower_current\r\n" +
                                           "\t\t\t    \t       and '" + EscapeSqlText(info1.v_current) + "'<a.upper_current\r\n" +
                                           "\t\t\t\t\t       and (a.qc_type='" + qctype + "' or a.qc_type='ALL')\r\n" +
                                           "\t\t\t\t\t\t   and a.grade_type='>=<'";
                var resutlWoInfo = _configTransferWoRepository.GetBySQL(rule1);
                // Only a single matching rule is accepted. Zero matches, or several, fall through
                // to the second rule.
                if (resutlWoInfo.Count == 1)
                {
                    config_transfer_wo = new BaseService<config_transfer_wo>().ConvertDynamicGetFirst(resutlWoInfo);
                    workorder = config_transfer_wo.workorder;
                }
                else
                {
                    // This second rule uses the opposite boundaries, lower < value ≤ upper. For
                    // example, a pmax equal to a rule's upper_power matches here but did not match
                    // in the first rule.
                    var rule2 = "select  * from mes_main.dbo.config_transfer_wo a\r\n" +
                                           "\t\t\t\t\t       where a.workorder = '" + EscapeSqlText(assembly.workorder) + "'\r\n" +
                                           "\t\t\t\t\t       and  (a.final_grade='" + EscapeSqlText(resultarry.v_final_grade) + "' or a.final_grade='ALL')\r\n" +
                                           "\t\t\t\t\t       and '" + EscapeSqlText(info1.v_pmax) + "'>a.lower_power\r\n" +
                                           "\t\t\t\t\t       and '" + EscapeSqlText(info1.v_pmax) + "'<=a.upper_power\r\n" +
                                           "\t\t\t\t          and '" + EscapeSqlText(info1.v_current) + "'>a.lower_current\r\n" +
                                           "\t\t\t    \t       and '" + EscapeSqlText(info1.v_current) + "'<=a.upper_current\r\n" +
                                           "\t\t\t\t\t       and (a.qc_type='" + qctype + "' or a.qc_type='ALL')\r\n" +
                                           "\t\t\t\t\t\t   and a.grade_type='>=<'";
                    resutlWoInfo = _configTransferWoRepository.GetBySQL(rule2);
                    if (resutlWoInfo.Count == 1)
                    {
                        config_transfer_wo = new BaseService<config_transfer_wo>().ConvertDynamicGetFirst(resutlWoInfo);
                        workorder = config_transfer_wo.workorder;
                    }
                }

                //转高档位卡控
                if (resutlWoInfo.Count != 1)
                {
                    string resultstr2 = string.Empty;

                    // The power gear n is chosen with Min ≤ pmax < Max. The current gear nc must
                    // belong to that power gear (ManagerData = n.Gear) and hold the current in Min
                    // ≤ current < Max. With power gears 400–405 and 405–410, a pmax of 405 lands
                    // in 405–410.
                    if (v.v_grade_type == "≤Pmax<")
                    {
                        resultstr2 = "select n.gear v_power_grade,\r\n" +
                                    "\t\t                                       nc.gear v_current_grade,\r\n" +
                                    "\t\t                                       a.el_grade v_el_grade,\r\n" +
                                    "\t\t                                       f.pmax v_pmax, a.ex_workorder v_pack_workorder from mes_main.dbo.assembly_status a\r\n" +
                                    "\t\t                             left join mes_level2_iface.dbo.iv f on f.serial_nbr=a.serial_nbr\r\n" +
                                    "\t\t                             left join mes_main.dbo.NormalGear n on n.workorder=a.ex_workorder and n.Type in ('" + powerspecialcharact + "') and  f.pmax>=n.Min and  f.pmax<n.Max\r\n" +
                                    "\t                                 left join  mes_main.dbo.WoSettingOption s on n.OptionId=s.Id and s.value='≤Pmax<'\r\n" +
                                    "\t\t                             left join mes_main.dbo.NormalGear nc on nc.workorder=a.ex_workorder and nc.Type in ('" + currentspecialcharact + "') and nc.ManagerData=n.Gear \r\n" +
                                    "                                               and " + SqlNumber(info1.v_current) + ">=nc.min and " + SqlNumber(info1.v_current) + "<nc.Max where a.serial_nbr='" + serialSql + "'";
                    }
                    else if (v.v_grade_type == "<Pmax≤")
                    {
                        // This query is the mirror case, with Min < pmax ≤ Max and Min < current ≤
                        // Max. A pmax of 405 lands in the 400–405 gear here.
                        resultstr2 = "\tselect   n.gear v_power_grade, nc.gear v_current_grade, a.el_grade v_el_grade, f.pmax v_pmax, a.ex_workorder v_pack_workorder from mes_main.dbo.assembly_status a\r\n" +
                                      "\t                                   left join mes_level2_iface.dbo.iv f on f.serial_nbr=a.serial_nbr\r\n" +
                                      "\t                                   left join mes_main.dbo.NormalGear n on n.workorder=a.ex_workorder and n.Type in ('" + powerspecialcharact + "') and  f.pmax>n.Min and  f.pmax<=n.Max\r\n" +
                                      "\t                                   left join  mes_main.dbo.WoSettingOption s on n.OptionId=s.Id  and s.value='<Pmax≤'\r\n" +
                                      "\t                                   left join mes_main.dbo.NormalGear nc on nc.workorder=a.ex_workorder and nc.Type in ('" + currentspecialcharact + "') and nc.ManagerData=n.Gear\r\n" +
                                      "\t                                    and " + SqlNumber(info1.v_current) + ">nc.min and " + SqlNumber(info1.v_current) + "<=nc.Max where a.serial_nbr='" + serialSql + "'";
                    }
                    else
                    {
                        // Any other power comparison option is rejected, and the message shows the
                        // option value.
                        return "功率档位对比关系异常：" + v.v_grade_type;
                    }
                    var resultsql2str2 = _iAssemblyStatusRepository.GetBySQL(resultstr2);
                    // Only the first row is used. A null result means the serial had no row.
                    var info2 = new BaseService<PowerInfo>().ConvertDynamicGetFirst(resultsql2str2);

                    if (info2 == null)
                    {
                        return "无法确定功率或电流等级，请检查档位设置!!!";
                    }

                    if (string.IsNullOrEmpty(info2.v_el_grade))
                    {
                        return "EL未测试!!!";
                    }

                    // A null current grade means that no power gear, or no current gear under it,
                    // held the measured values. The message reports the pmax from the query.
                    if (string.IsNullOrEmpty(info2.v_current_grade))
                    {
                        return "功率不在设置范围，当前功率是:" + info2.v_pmax;
                    }

                    // Both branches set workorder to the module's ex_workorder returned by the
                    // gear query.
                    if (info2.v_pack_workorder == workorder)
                    {
                        workorder = info2.v_pack_workorder;
                    }
                    else
                    {
                        workorder = info2.v_pack_workorder;
                    }
                }

                // Stores the chosen work order: either from the single matching transfer rule or
                // the ex_workorder. Zero affected rows is reported as a failed update.
                string sql3 = "update mes_main.dbo.assembly_status set pack_workorder='" + EscapeSqlText(workorder) + "' where serial_nbr='" + serialSql + "'";
                if (_iAssemblyStatusRepository.ExecuteSql(sql3) < 1)
                {
                    return "生码表更新失败！！";
                }
            }


            // An empty string signals that every check passed. Every failure path returns a
            // non-empty message.
            return "";
        }

        private static string EscapeSqlText(string value)
        {
            // Doubles single quotes so that text stays inside a SQL string literal, e.g. O'Neil
            // becomes O''Neil. A null value stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        private static string QuoteSqlIdentifier(string name)
        {
            // Wraps a name in brackets and doubles any ']' inside it, e.g. a]b becomes [a]]b].
            return name == null ? null : "[" + name.Replace("]", "]]") + "]";
        }

        private static string SqlNumber(string value)
        {
            // Parses the value as a decimal, then writes it with invariant culture so the SQL text
            // always uses '.' as the decimal separator. A non-numeric string throws a
            // FormatException.
            return Convert.ToDecimal(value).ToString(CultureInfo.InvariantCulture);
        }

        #endregion



    }
}
