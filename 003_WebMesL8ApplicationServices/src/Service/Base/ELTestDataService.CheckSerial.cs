/*
 * Validates one module serial before packing and assigns the work order it should be packed under,
 * returning an empty string on success or a message on the first failed check. The pack type picks
 * which current-gear and power-gear configuration rows apply. From there the checks run in a fixed
 * order: EL grade, work-order gear settings, customer junction box and withstand-voltage uploads,
 * IV data, current gear range and parameter barriers. The method then derives and stores the final
 * grade, because the later transfer-work-order lookup reads it. It finally picks a pack work order
 * from the transfer configuration, or from the gear tables, and writes it back to assembly_status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
        /// <summary>
        /// Returns "" when every check passes and the pack work order was written; any other return
        /// value is a user-facing error message, and nothing after that point runs.
        /// </summary>
        public string CheckSerial(string v_serial, string v_packtype)
        {
            // Single quotes are doubled so the serial can sit inside the quoted SQL literals
            // below; a null serial becomes an empty string.
            string v_serial_sql = (v_serial ?? string.Empty).Replace("'", "''");
            string v_packtype_currentgear = string.Empty;
            string v_packtype_powergear = string.Empty;
            // Only "Normal" and "Fall" are accepted; each maps to a pair of NormalGear Type values
            // used by every gear query that follows.
            if (v_packtype == "Normal")
            {
                v_packtype_currentgear = "NormalCurrentGear";
                v_packtype_powergear = "NormalPowerGear";
            }
            else if (v_packtype == "Fall")
            {
                v_packtype_currentgear = "FallCurrentGear";
                v_packtype_powergear = "FallPowerGear";
            }
            else
            {
                return "包装类型错误，请选择正常包装或降档包装!!!";
            }
            // The left joins return the module row even when the work order has no current-gear
            // option, in which case v_current_var is null; only the first row is used.
            string sql = $@"select  top 1 s.value v_current_var,
                                      h.customer v_customer,
                                      a.jbox_status v_jbox_status,
                                      a.ny_result v_ny_result, a.el_grade v_el_grade
                              from mes_main.dbo.assembly_status a
                              left join mes_main.dbo.wo_mfg h on h.workorder=a.ex_workorder
                              left join mes_main.dbo.NormalGear n on a.ex_workorder=n.WorkOrder and n.Type ='{v_packtype_currentgear}'
                              left join  mes_main.dbo.WoSettingOption s on n.OptionId=s.Id where a.serial_nbr='{v_serial_sql}'";
            List<dynamic> qrList = _iAssemblyStatusRepository.GetBySQL(sql);
            List<CurrentInfoMode> list = new BaseService<CurrentInfoMode>().ConvertDynamicToDto(qrList);
            CurrentInfoMode info = list.FirstOrDefault();
            // No row means the serial does not exist in assembly_status.
            if (info == null)
            {
                return "未获取到组件数据";
            }
            if (string.IsNullOrEmpty(info.v_el_grade))
            {
                return "EL未测试!!!";
            }
            // Reads the power-gear comparison option (for example "≤Pmax<"), which later chooses
            // between the two boundary conventions of the fallback gear query.
            string sql2 = $@"select  top 1 s.value  v_grade_type
                                    from mes_main.dbo.assembly_status a
                                    left join mes_main.dbo.NormalGear n on a.ex_workorder=n.WorkOrder and n.Type ='{v_packtype_powergear}'
                                    left join  mes_main.dbo.WoSettingOption s on n.OptionId=s.Id  where a.serial_nbr='{v_serial_sql}'";
            List<dynamic> qrList2 = _iAssemblyStatusRepository.GetBySQL(sql2);
            GradeinfoMode gradeInfo = new BaseService<GradeinfoMode>().ConvertDynamicToDto(qrList2).FirstOrDefault();
            // A missing or empty option stops here, so the fallback branch further down always has
            // a grade type to compare.
            if (gradeInfo == null || string.IsNullOrEmpty(gradeInfo.v_grade_type))
            {
                return "未找到工单包装档位设置!!!";
            }

            //判断客户控制接线盒图片和耐压数据
            customers customerinfo = _customersRepository.QueryList(s => s.cust_id == info.v_customer).FirstOrDefault();
            // When no customer row matches, both flags are null and both upload checks are
            // skipped. The junction box check is also skipped when Config.Profile is "sylerex".
            if (Config.Profile != "sylerex" && customerinfo?.jbox_control_flag == 1 && string.IsNullOrEmpty(info.v_jbox_status))
            {
                return "没有上传接线盒图片!!!";
            }
            if (customerinfo?.ny_control_flag == 1 && string.IsNullOrEmpty(info.v_ny_result))//判断客户是否控制耐压
            {
                return "没有上传耐压数据!!!";
            }
            string sqlisc = string.Empty;
            // Only the ISC-style option values read the isc column; any other value, including the
            // IPM forms and null, reads ipm. The selected value is aliased as v_current either
            // way.
            if (info.v_current_var == "ISC" || info.v_current_var == "≤ISC<" || info.v_current_var == "≤ISC＜" || info.v_current_var == "≤ISC≤" || info.v_current_var == "＜ISC＜")
            {
                sqlisc = $@"select isc v_current, surf_temp v_surf_temp, pmax v_pmax from mes_level2_iface.dbo.iv where serial_nbr='{v_serial_sql}'";
            }
            else
            {
                sqlisc = $@"	select  ipm v_current,surf_temp v_surf_temp,pmax v_pmax from mes_level2_iface.dbo.iv where serial_nbr='{v_serial_sql}'";
            }
            //判断是否有电性能数据
            List<dynamic> qrList3 = _ivRepository.GetBySQL(sqlisc);
            serial_iv ivData = new BaseService<serial_iv>().ConvertDynamicGetFirst(qrList3);
            // The IV row must exist and carry a current value; pmax is not null-checked here.
            if (ivData == null || ivData.v_current == null)
            {
                return "电性能未测试!!!";
            }
            // Negativity is detected on the text of the values rather than numerically, so any "-"
            // character in pmax or current rejects the module.
            if (ivData.v_pmax.IndexOf("-") > -1 || ivData.v_current.IndexOf("-") > -1)
            {
                return "功率或电流测试小于0!!!";
            }
            //判断当前值是否在工单设置的电流档位值的范围

            //获取工单配置电流档位的类型
            string sql4 = $"SELECT a.WorkOrder,a.Gear,a.Max,a.Min,a.Type,b.Value" +
                    $"\r\n                            FROM mes_main.dbo.NormalGear a" +
                    $"\r\n                            left join mes_main.dbo.WoSettingOption b on a.OptionId = b.Id" +
                    $"\r\n                            left join mes_main.dbo.assembly_status c on a.WorkOrder = c.ex_workorder" +
                    $"\r\n                            where c.serial_nbr = '{v_serial_sql}' and a.Type = '{v_packtype_currentgear}'";
            List<dynamic> currentGearList = _normalGearRepository.GetBySQL(sql4);
            // Stays 0 until a row accepts the current; a nonzero value ends the loop.
            decimal v_current_value = 0;
            if (currentGearList.Any())
            {
                // Counts rows whose range rejected the current. Rows with an unrecognised Value
                // neither count nor accept.
                var i = 0;
                foreach (var item in currentGearList)
                {
                    switch (item.Value as string)
                    {
                        // Plain ISC and IPM rows take the current without any range check.
                        case "ISC":
                            v_current_value = Convert.ToDecimal(ivData.v_current);
                            break;
                        case "IPM":
                            v_current_value = Convert.ToDecimal(ivData.v_current);
                            break;
                        case "≤IPM<":
                            if (ivData.v_current != null)
                            {
                                // Half-open range [Min, Max): the current equal to Max is rejected
                                // along with values outside.
                                if (Convert.ToDecimal(ivData.v_current) > item.Max || Convert.ToDecimal(ivData.v_current) < item.Min || Convert.ToDecimal(ivData.v_current) == item.Max)
                                {
                                    i += 1;
                                }
                                else
                                {
                                    v_current_value = Convert.ToDecimal(ivData.v_current);
                                }
                            }
                            else
                            {
                                v_current_value = 0;
                            }
                            break;
                        case "≤IPM≤":
                            if (ivData.v_current != null)
                            {
                                // Closed range [Min, Max]: only values strictly outside are
                                // rejected.
                                if (Convert.ToDecimal(ivData.v_current) > item.Max || Convert.ToDecimal(ivData.v_current) < item.Min)
                                {
                                    i += 1;
                                }
                                else
                                {
                                    v_current_value = Convert.ToDecimal(ivData.v_current);
                                }
                            }
                            else
                            {
                                v_current_value = 0;
                            }
                            break;
                        case "≤ISC<":
                        case "≤ISC＜":
                            if (ivData.v_current != null)
                            {
                                if (Convert.ToDecimal(ivData.v_current) > item.Max || Convert.ToDecimal(ivData.v_current) < item.Min || Convert.ToDecimal(ivData.v_current) == item.Max)
                                {
                                    i += 1;
                                }
                                else
                                {
                                    v_current_value = Convert.ToDecimal(ivData.v_current);
                                }
                            }
                            else
                            {
                                v_current_value = 0;
                            }
                            break;
                        case "≤ISC≤":
                            if (ivData.v_current != null)
                            {
                                if (Convert.ToDecimal(ivData.v_current) > item.Max || Convert.ToDecimal(ivData.v_current) < item.Min)
                                {
                                    i += 1;
                                }
                                else
                                {
                                    v_current_value = Convert.ToDecimal(ivData.v_current);
                                }
                            }
                            else
                            {
                                v_current_value = 0;
                            }
                            break;
                    }
                    // The error fires only once every row has rejected. Example: with rows [8,9),
                    // [9,10) and [10,11) and a current of 12, i reaches 3 on the third row. With a
                    // current of 9.5, the second row accepts it and the loop breaks with i = 1.
                    if (i == currentGearList.Count())
                    {
                        return "当前电流档位的值不在设置的范围";
                    }
                    // Breaking here keeps the first accepting row; later rows are not examined.
                    if (v_current_value != 0)
                    {
                        break;
                    }
                }
            }
            //判断当前值是否在参数卡控范围内
            string sqlBarrier = $@" select  n.Gear,n.Min,n.Max from mes_main.dbo.assembly_status a
                               	left join mes_main.dbo.NormalGear n  on a.ex_workorder=n.WorkOrder and n.Type ='ParameterBarrier'
                               	where a.serial_nbr='{v_serial_sql}'";
            List<dynamic> qrList4 = _iAssemblyStatusRepository.GetBySQL(sqlBarrier);
            List<BarrierCursor> list2 = new BaseService<BarrierCursor>().ConvertDynamicToDto(qrList4);
            if (list2.FirstOrDefault().Gear != null)
            {
                if (list2.FirstOrDefault().Max != null)
                {
                    if (list2.FirstOrDefault().Min != null)
                    {
                        foreach (BarrierCursor barrier in list2)
                        {
                            // Each barrier's Gear value is used directly as the IV column name to
                            // read, so it must match a column of mes_level2_iface.dbo.iv.
                            string sqlValue = $"select  {barrier.Gear} v_values   from  mes_level2_iface.dbo.iv f  where serial_nbr='{v_serial_sql}'";
                            List<dynamic> qrList5 = _ivRepository.GetBySQL(sqlValue);
                            ContinueFlag barrierValue = new BaseService<ContinueFlag>().ConvertDynamicGetFirst(qrList5);
                            if (barrier.Min == null || barrier.Max == null)
                            {
                                return "未获取到卡控信息最大值，最小值";
                            }
                            // Both sides are rounded to 4 decimals before comparing. Example: a
                            // reading of 0.49996 rounds to 0.5000 and passes a minimum of 0.5.
                            if (Math.Round(barrierValue.v_values, 4) < Math.Round(Convert.ToDecimal(barrier.Min), 4))
                            {
                                return barrier.Gear + ":当前值为:'" + Math.Round(barrierValue.v_values, 4).ToString() + "'" + "低于设置的最小值:" + Math.Round(Convert.ToDecimal(barrier.Min), 4).ToString();
                            }
                            if (Math.Round(barrierValue.v_values, 4) > Math.Round(Convert.ToDecimal(barrier.Max), 4))
                            {
                                return barrier.Gear + ":当前值为:'" + Math.Round(barrierValue.v_values, 4).ToString() + "'" + "大于设置的最大值:" + Math.Round(Convert.ToDecimal(barrier.Max), 4).ToString();
                            }
                        }
                    }
                }
            }
            //获取最终等极更新到MES库
            string sql5 = $@"SELECT  t2.final_grade v_final_grade
				FROM mes_main.dbo.assembly_status t1
				INNER JOIN mes_main.dbo.wo_mfg t3 on t1.workorder=t3.workorder
				LEFT JOIN mes_main.dbo.config_finalgrade t2  ON ( t2.customer=t3.customer and t1.exterior_grade = t2.exterior_grade  and t1.el_grade = t2.el_grade)
				WHERE t1.serial_nbr='{v_serial_sql}'";
            List<dynamic> qrList6 = _iAssemblyStatusRepository.GetBySQL(sql5);
            FinalGradeMode finalGradeInfo = new BaseService<FinalGradeMode>().ConvertDynamicGetFirst(qrList6);
            if (string.IsNullOrEmpty(finalGradeInfo.v_final_grade))
            {
                return "找不到等级关系，请检查配置!!!";
            }
            else
            {
                string sql_mes = $@" UPDATE t1 SET t1.final_grade = t2.final_grade
					                    FROM mes_main.dbo.assembly_status t1
					                    INNER JOIN mes_main.dbo.wo_mfg t3 on t1.workorder=t3.workorder
					                    LEFT JOIN mes_main.dbo.config_finalgrade t2   ON ( t2.customer=t3.customer  and t1.exterior_grade = t2.exterior_grade  and t1.el_grade = t2.el_grade)
					                    WHERE t1.serial_nbr='{v_serial_sql}'";
                // A result below 1 is treated as failure, meaning no assembly_status row was
                // updated.
                if (_iAssemblyStatusRepository.ExecuteSql(sql_mes) < 1)
                {
                    return "生码表修改最终等级失败";
                }
            }

            //判断当前组件是否复检
            string if_qc = _qcVisitRepository.QueryList(s => s.serial_nbr == v_serial && s.visit_type == "H").Count > 0 ? "Y" : "N";
            //查询产品的最终等级
            assembly_status assemblyStatus = _iAssemblyStatusRepository.QueryList(S => S.serial_nbr == v_serial).FirstOrDefault();
            if (string.IsNullOrEmpty(assemblyStatus.final_grade))
            {
                return "最终等级未更新成功!!!";
            }
            //JK客户电流保留两位小数
            if (info.v_customer == "JK")
            {
                ivData.v_current = Math.Round(Convert.ToDecimal(ivData.v_current), 2).ToString();
            }

            string v_workorder = string.Empty;
            // Looks for a transfer rule matching the work order, final grade, QC flag, power and
            // current, with lower bounds inclusive and upper bounds exclusive.
            string sql6 = $@"select  * from mes_main.dbo.config_transfer_wo a
					       where a.workorder = '{assemblyStatus.workorder}'
					       and  (a.final_grade='{finalGradeInfo.v_final_grade}' or a.final_grade='ALL')
					       and '{ivData.v_pmax}'>=a.lower_power
					       and '{ivData.v_pmax}'<a.upper_power
				           and '{ivData.v_current}'>=a.lower_current
			    	       and '{ivData.v_current}'<a.upper_current
					       and (a.qc_type='{if_qc}' or a.qc_type='ALL')
						   and a.grade_type='>=<'";
            List<dynamic> qrList7 = _configTransferWoRepository.GetBySQL(sql6);
            // Only an exact single match is used; zero or several matches fall through to the
            // alternate boundary convention.
            if (qrList7.Count == 1)
            {
                v_workorder = new BaseService<config_transfer_wo>().ConvertDynamicGetFirst(qrList7).workorder;
            }
            else
            {
                // The same lookup with lower bounds exclusive and upper bounds inclusive. A value
                // sitting exactly on an upper bound, such as pmax equal to upper_power, can only
                // match here.
                sql6 = $@"select  * from mes_main.dbo.config_transfer_wo a
					       where a.workorder = '{assemblyStatus.workorder}'
					       and  (a.final_grade='{finalGradeInfo.v_final_grade}' or a.final_grade='ALL')
					       and '{ivData.v_pmax}'>a.lower_power
					       and '{ivData.v_pmax}'<=a.upper_power
				          and '{ivData.v_current}'>a.lower_current
			    	       and '{ivData.v_current}'<=a.upper_current
					       and (a.qc_type='{if_qc}' or a.qc_type='ALL')
						   and a.grade_type='>=<'";
                qrList7 = _configTransferWoRepository.GetBySQL(sql6);
                if (qrList7.Count == 1)
                {
                    v_workorder = new BaseService<config_transfer_wo>().ConvertDynamicGetFirst(qrList7).workorder;
                }
            }
            // After both transfer lookups fail to find exactly one rule, the pack work order is
            // derived from the gear tables instead.
            if (qrList7.Count != 1)
            {
                string sql7 = string.Empty;
                if (gradeInfo.v_grade_type == "≤Pmax<")
                {
                    // The power gear is picked by pmax within [Min, Max). The current gear must
                    // belong to that power gear through ManagerData and contain the current within
                    // [min, Max). The current is inserted unquoted, so it must be numeric text.
                    sql7 = $@"select n.gear v_power_grade,
		                                       nc.gear v_current_grade,
		                                       a.el_grade v_el_grade,
		                                       f.pmax v_pmax, a.ex_workorder v_pack_workorder from mes_main.dbo.assembly_status a
		                             left join mes_level2_iface.dbo.iv f on f.serial_nbr=a.serial_nbr
		                             left join mes_main.dbo.NormalGear n on n.workorder=a.ex_workorder and n.Type in ('{v_packtype_powergear}') and  f.pmax>=n.Min and  f.pmax<n.Max
	                                 left join  mes_main.dbo.WoSettingOption s on n.OptionId=s.Id and s.value='≤Pmax<'
		                             left join mes_main.dbo.NormalGear nc on nc.workorder=a.ex_workorder and nc.Type in ('{v_packtype_currentgear}') and nc.ManagerData=n.Gear 
                                               and {ivData.v_current}>=nc.min and {ivData.v_current}<nc.Max where a.serial_nbr='{v_serial_sql}'";
                }
                else if (gradeInfo.v_grade_type == "<Pmax≤")
                {
                    // Same lookup with (Min, Max] ranges for both power and current.
                    sql7 = $@"	select   n.gear v_power_grade, nc.gear v_current_grade, a.el_grade v_el_grade, f.pmax v_pmax, a.ex_workorder v_pack_workorder from mes_main.dbo.assembly_status a
	                                   left join mes_level2_iface.dbo.iv f on f.serial_nbr=a.serial_nbr
	                                   left join mes_main.dbo.NormalGear n on n.workorder=a.ex_workorder and n.Type in ('{v_packtype_powergear}') and  f.pmax>n.Min and  f.pmax<=n.Max
	                                   left join  mes_main.dbo.WoSettingOption s on n.OptionId=s.Id  and s.value='<Pmax≤'
	                                   left join mes_main.dbo.NormalGear nc on nc.workorder=a.ex_workorder and nc.Type in ('{v_packtype_currentgear}') and nc.ManagerData=n.Gear
	                                    and {ivData.v_current}>nc.min and {ivData.v_current}<=nc.Max where a.serial_nbr='{v_serial_sql}'";
                }
                else
                {
                    return "功率档位对比关系异常：" + gradeInfo.v_grade_type;
                }
                List<dynamic> qrList8 = _iAssemblyStatusRepository.GetBySQL(sql7);
                PowerInfo powerInfo = new BaseService<PowerInfo>().ConvertDynamicGetFirst(qrList8);

                if (powerInfo == null)
                {
                    return "无法确定功率或电流等级，请检查档位设置!!!";
                }
                // The EL grade is checked again on the row this fallback query returns.
                if (string.IsNullOrEmpty(powerInfo.v_el_grade))
                {
                    return "EL未测试!!!";
                }
                // An empty current grade means no current gear row matched under the chosen power
                // gear, either because pmax fell outside every power range or because the current
                // did not fit.
                if (string.IsNullOrEmpty(powerInfo.v_current_grade))
                {
                    return "功率不在设置范围，当前功率是:" + powerInfo.v_pmax;
                }
                // The fallback keeps the module's existing ex_workorder as the pack work order.
                v_workorder = powerInfo.v_pack_workorder;
            }


            // Writes whichever work order was selected; an update touching no row is reported as a
            // failure.
            string sql9 = $"update mes_main.dbo.assembly_status set pack_workorder='{v_workorder}' where serial_nbr='{v_serial_sql}'";
            if ((_iAssemblyStatusRepository.ExecuteSql(sql9)) < 1)
            {
                return "生码表更新失败！！";
            }
            return "";
        }
    }
}
