/*
 * Looks up a module serial number and works out its power grade and current grade from the gear
 * ranges set up for its packing work order. It first reads the serial's status, customer, family
 * code and current-gear option label, and uses that label to choose whether the IV test current is
 * ISC or IPM. The measured current is checked against the work order's current-gear ranges. A
 * final query then matches pmax to a power gear and the current to a current gear linked to it.
 * Each failure sets ErrorMsg on the returned SerInfo and returns early instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.ViewModel.Search;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.Services.IService.IBase;

namespace WebMes_L8.Application.Services.Service.Base
{
    /// <summary>
    /// 序列号工单
    /// </summary>
    public partial class ContractPackService : IContractPackService
    {

        /// <summary>
        /// On success the result carries customer, family code, power grade and current grade;
        /// otherwise ErrorMsg holds the first check that failed.
        /// </summary>
        public SerInfo GetSerialPowerGrade(string v_serial)
        {
            SerInfo Serinfo = new SerInfo();
            // Doubles single quotes so the serial can sit inside the quoted literals of all four
            // queries below.
            string safeSerial = v_serial?.Replace("'", "''");
            // The joins are left joins, so a work order with no NormalCurrentGear row still
            // returns a row with a null v_current_var, which takes the default IPM branch below.
            string sql = @"
	select TOP 1   m.Value v_current_var, h.customer v_customer,  a.serial_status v_serial_status,a.el_grade v_el_grade,p.family_code v_family_code
	                          from assembly_status a
	                          left join wo_mfg h on h.workorder=a.ex_workorder
                              left join config_products p on h.product_code = p.product_code
	                          left join [mes_main].[dbo].[NormalGear] n on a.ex_workorder = n.WorkOrder and n.Type = 'NormalCurrentGear'
	                          left join [mes_main].[dbo].[WoSettingOption] m on n.OptionId = m.Id 
	                          where a.serial_nbr='" + safeSerial + "'";
            List<Object> list = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            Serial_info info = new BaseService<Serial_info>().ConvertDynamicGetFirst(list);
            // Customer and family code are copied before the existence check, so they are set even
            // when the serial-status check fails.
            Serinfo.v_customer = info?.v_customer;
            Serinfo.v_family_code = info?.v_family_code;

            // A row with an empty serial_status is treated the same as no row at all.
            if (info == null || string.IsNullOrEmpty(info.v_serial_status))
            {
                Serinfo.ErrorMsg = "组件序列号不存在，请检查!!!";
                return Serinfo;
            }
            string sql3 = string.Empty;
            // The listed ISC labels, in any mix of ASCII, full-width and ≤ symbols, read the isc
            // column; any other label, including null, reads ipm.
            switch (info.v_current_var)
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
                        sql3 = $@"select isc v_current, surf_temp v_surf_temp, pmax v_pmax from mes_level2_iface.dbo.iv where serial_nbr='{safeSerial}'";
                        break;
                default:
                        sql3 = @"	select  ipm v_current,surf_temp v_surf_temp,pmax v_pmax from mes_level2_iface.dbo.iv where serial_nbr='" + safeSerial + "'";
                        break;
            }

            // Only the first IV row is used if the serial has several.
            List<Object> data = _ivRepository.GetDataBySql(sql3);
            serial_iv iv_info = new BaseService<serial_iv>().ConvertDynamicGetFirst(data);

            if (iv_info == null || iv_info.v_current == null)
            {
                Serinfo.ErrorMsg = "电性能未测试!!!";
                return Serinfo;
            }
            ///电流档位
            decimal current = 0;

            // Returns every NormalCurrentGear row of the serial's work order, each with its option
            // label in Value, which selects the range rule applied below.
            string sqlNormalGear = $@"SELECT a.WorkOrder,a.Gear,a.Max,a.Min,a.Type,b.Value
                            FROM NormalGear a
                            left join WoSettingOption b on a.OptionId = b.Id
                            left join assembly_status c on a.WorkOrder = c.ex_workorder
                            where c.serial_nbr = '" + safeSerial + "' and a.Type = 'NormalCurrentGear'";
            var dataNormalGear = _normalGearRepository.GetBySQL(sqlNormalGear);
            // With no current-gear rows the range check is skipped and only the grade query below
            // decides.
            if (dataNormalGear.Any())
            {
                // Counts gear rows whose range rejected the current; it only matters when it
                // reaches the total number of rows.
                int count = 0;
                foreach (dynamic item in dataNormalGear)
                {
                    var varRange = item.Value;
                    if (!string.IsNullOrEmpty(iv_info.v_current))
                    {
                        // Convert.ToDecimal parses with the current culture, unlike the
                        // invariant-culture parse used for the grade query.
                        decimal serialValue = Convert.ToDecimal(iv_info.v_current);
                        switch (varRange)
                        {
                            // Plain ISC and IPM labels accept the value with no range check.
                            case "ISC":
                                current = serialValue;
                                break;
                            case "IPM":
                                current = serialValue;
                                break;
                            case "≤IPM<":
                            case "≤IPM＜":
                            case "<=IPM＜":
                            case "<=IPM<":
                                // Half-open range [Min, Max): with Min 10 and Max 11, 10 and 10.5
                                // are accepted while 11 and 9.9 are rejected.
                                if ((serialValue > item.Max || serialValue < item.Min || serialValue == item.Max))
                                {
                                    count++;
                                }
                                else
                                {
                                    current = serialValue;
                                }
                                break;
                            case "≤IPM≤":
                            case "<=IPM≤":
                            case "≤IPM<=":
                            case "<=IPM<=":
                                // Closed range [Min, Max]: both ends are accepted.
                                if ((serialValue > item.Max || serialValue < item.Min))
                                {
                                    count++;
                                }
                                else
                                {
                                    current = serialValue;
                                }
                                break;
                            case "<IPM<":
                            case "＜IPM＜":
                                // Open range (Min, Max): both Min and Max are rejected.
                                if ((serialValue > item.Min && serialValue < item.Max))
                                {
                                    current = serialValue;
                                }
                                else
                                {
                                    count++;
                                }
                                break;

                            case "≤ISC<":
                            case "≤ISC＜":
                            case "<=ISC＜":
                            case "<=ISC<":
                                if ((serialValue > item.Max || serialValue < item.Min || serialValue == item.Max))
                                {
                                    count++;
                                }
                                else
                                {
                                    current = serialValue;
                                }
                                break;
                            case "≤ISC≤":
                            case "<=ISC≤":
                            case "≤ISC<=":
                            case "<=ISC<=":
                                if ((serialValue > item.Max || serialValue < item.Min))
                                {
                                    count++;
                                }
                                else
                                {
                                    current = serialValue;
                                }
                                break;
                            case "<ISC<":
                            case "＜ISC＜":
                                if ((serialValue > item.Min && serialValue < item.Max))
                                {
                                    current = serialValue;
                                }
                                else
                                {
                                    count++;
                                }
                                break;
                            case "<ISC≤":
                            case "＜ISC≤":
                            case "＜ISC<=":
                            case "<ISC<=":
                                // Range (Min, Max]: Min itself is rejected, Max is accepted.
                                if ((serialValue > item.Max || serialValue < item.Min || serialValue == item.Min))
                                {
                                    count++;
                                }
                                else
                                {
                                    current = serialValue;
                                }
                                break;
                        }
                    }

                    // Checked after each row, so the error fires only once every row has rejected
                    // the value. Labels that no case matches change neither count nor current.
                    if (count == dataNormalGear.Count())
                    {
                        Serinfo.ErrorMsg = "当前电流档位的值不在设置的范围";
                        return Serinfo;
                    }

                    // The loop stops at the first gear that accepts the value; an accepted value
                    // of exactly 0 looks like no match and the loop goes on.
                    if (current != 0)
                    {
                        break;
                    }
                }
            }
            ///功率档位电流档位
            string currentLiteral = decimal.Parse(iv_info.v_current, NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            // Power gear j holds pmax in [Min, Max). Current gear k must share the work order,
            // have ManagerData equal to j.Gear and hold the measured current in [Min, Max). The
            // current goes into the SQL as an invariant-culture literal, so a decimal point is
            // used whatever the server culture.
            string t = @"select j.Gear v_power_grade, k.Gear v_current_grade,a.el_grade v_el_grade, f.pmax v_pmax, a.ex_workorder v_pack_workorder from assembly_status a
		                            	left join mes_level2_iface.dbo.iv f on f.serial_nbr=a.serial_nbr
		                            	left join wo_mfg h on h.workorder=a.ex_workorder
										left join [mes_main].[dbo].[NormalGear] j on h.workorder = j.WorkOrder  and j.Type = 'NormalPowerGear' and f.pmax>=j.Min and f.pmax<j.Max
										left join [mes_main].[dbo].[NormalGear] k on h.workorder = k.WorkOrder  and k.Type = 'NormalCurrentGear'
		                            		and k.ManagerData=j.Gear
		                            		and " + currentLiteral + @">=k.Min
		                            		and " + currentLiteral + @"<k.Max
		                            	where a.serial_nbr='" + safeSerial + "'";
            var res = _assemblyStatusRepository.GetAssemblyStatusBySql(t);

            // Overlapping gear ranges can give several rows and a missing serial gives none; both
            // cases give the same error.
            if (res.Count == 1)
            {
                PowerInfo pwinfo = new BaseService<PowerInfo>().ConvertDynamicGetFirst(res);
                // The left joins keep the row even when no power gear contains pmax, so the
                // message can still show the measured pmax.
                if (pwinfo.v_power_grade == null)
                {
                    Serinfo.ErrorMsg = $"功率不在设置范围，当前功率是: {pwinfo.v_pmax}";
                    return Serinfo;
                }
                // A null current grade means no current gear linked to the matched power gear
                // contains the measured current.
                if (pwinfo.v_current_grade == null)
                {
                    Serinfo.ErrorMsg = $"电流不在设置范围，当前电流是: {iv_info.v_current}";
                    return Serinfo;
                }
                // Power grade is turned into a string here; current grade is assigned as returned.
                Serinfo.v_power_grade = pwinfo.v_power_grade.ToString();
                Serinfo.v_current_grade = pwinfo.v_current_grade;
            }
            else
            {
                Serinfo.ErrorMsg = "无法确定功率或电流等级，请检查档位设置!!!";
                return Serinfo;
            }
            return Serinfo;

        }

    }
}
