/*
 * Grades a module by serial number in three database passes, all keyed on the same quote-doubled
 * serial. The first pass reads the module's status and its work order's current-band operator
 * token; that token decides whether the ISC or IPM column is read from the iv table. The second
 * pass checks the measured current against each current band and stops early only when every band
 * rejects it. The third pass lets the database pick the power band that contains pmax, and the
 * current band linked to that power band, and returns both gears.
 */
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Globalization;

namespace WebMes_L8.Application.Services.Service.Base
{
    /// <summary>
    /// 组件包装组组装层
    /// </summary>
	public partial class ContractPackService : IService.IEL.IContractPackService
    {
        public SerInfo GetSerialPowerGrade(string v_serial)
        {
            #region 获取组件电性能等级
           
			SerInfo info = new SerInfo();
			// Single quotes are doubled so the serial stays inside the quoted literals of every
			// query below; a null serial stays null.
			string safeSerial = v_serial?.Replace("'", "''");
			// TOP 1 keeps a single row even when the work order has several NormalCurrentGear
			// bands; v_current_var is the operator token stored on the band's option.
			string sql = @"
	select TOP 1   m.Value v_current_var, h.customer v_customer,  a.serial_status v_serial_status,a.el_grade v_el_grade,p.family_code v_family_code
	                        from assembly_status a
	                        left join wo_mfg h on h.workorder=a.ex_workorder
                            left join config_products p on h.product_code = p.product_code
	                        left join [mes_main].[dbo].[NormalGear] n on a.ex_workorder = n.WorkOrder and n.Type = 'NormalCurrentGear'
	                        left join [mes_main].[dbo].[WoSettingOption] m on n.OptionId = m.Id 
	                        where a.serial_nbr='" + safeSerial + @"'";
					List<object> dataBySql = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
			
			var serialInfo = new BaseService<Serial_info>().ConvertDynamicGetFirst(dataBySql);
			// Customer and family code are copied before the status check, so they are still set
			// on the returned info when the serial has no status.
			info.v_customer = serialInfo?.v_customer;
            info.v_family_code = serialInfo?.v_family_code;
            if (serialInfo == null || string.IsNullOrEmpty(serialInfo.v_serial_status))
            {
                info.ErrorMsg = "组件序列号不存在，请检查!!!";
                return info;
            }

            string sqlPower = string.Empty;
            // Every token that names ISC reads the isc column, and any other token reads ipm. Both
            // are aliased v_current, so the code that follows handles either one the same way.
            switch (serialInfo.v_current_var)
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
                    sqlPower = $"select isc v_current, surf_temp v_surf_temp, pmax v_pmax " +
                        $"from mes_level2_iface.dbo.iv where serial_nbr='{safeSerial}'";
                    break;
                default:
                    sqlPower = $"	select  ipm v_current,surf_temp v_surf_temp,pmax v_pmax " +
                        $"from mes_level2_iface.dbo.iv where serial_nbr='{safeSerial}'";
                    break;
            }
            var ivData = _ivRepository.GetDataBySql(sqlPower);
            var serialIv = new BaseService<serial_iv>().ConvertDynamicGetFirst(ivData);
            // Only null is rejected here, so an empty current value passes this check.
            if (serialIv == null || serialIv.v_current == null)
            {
                info.ErrorMsg = "电性能未测试!!!";
                return info;
            }


			
			decimal acceptedCurrent = 0;
			string bandSql = $@"SELECT a.WorkOrder,a.Gear,a.Max,a.Min,a.Type,b.Value
                            FROM NormalGear a
                            left join WoSettingOption b on a.OptionId = b.Id
                            left join assembly_status c on a.WorkOrder = c.ex_workorder
                            where c.serial_nbr = '{safeSerial}' and a.Type = 'NormalCurrentGear'";
			var resGear = _normalGearRepository.GetBySQL(bandSql);
			// With no band rows the check is skipped and grading goes straight to the final query.
			if (resGear.Any())
			{
				int missCount = 0;
				foreach (dynamic band in resGear)
				{
                    var token = band.Value;
					if (!string.IsNullOrEmpty(serialIv.v_current))
					{
						decimal _current = Convert.ToDecimal(serialIv.v_current);
						// Each band row carries its own token, which sets how its Min and Max
						// bound the current.
						switch (token)
						{
							case "ISC":
								acceptedCurrent = _current;
								break;
							case "IPM":
								acceptedCurrent = _current;
								break;
							case "≤IPM<":
							case "≤IPM＜":
							case "<=IPM＜":
							case "<=IPM<":
								if (serialIv.v_current != null)
								{
									// This is the half-open band [Min, Max). With Min 9.5 and Max
									// 10, a current of 9.5 is accepted and a current of 10 is
									// counted as a miss.
									if (_current > band.Max || _current < band.Min || _current == band.Max)
										missCount++;
									else
										acceptedCurrent = _current;
								}
								else
								{
									acceptedCurrent = 0;
								}
								break;
							case "≤IPM≤":
							case "<=IPM≤":
							case "≤IPM<=":
							case "<=IPM<=":
								if (serialIv.v_current != null)
								{
									// Closed band: both Min and Max are inside.
									if (_current > band.Max || _current < band.Min)
										missCount++;
									else
										acceptedCurrent = _current;
								}
								else
								{
									acceptedCurrent = 0;
								}
								break;
							case "<IPM<":
							case "＜IPM＜":
								if (serialIv.v_current != null)
								{
									// Open band: a current equal to Min or Max counts as a miss.
									if (_current > band.Min && _current < band.Max)
									{
										acceptedCurrent = _current;
									}
									else
										missCount++;
								}
								else
								{
									acceptedCurrent = 0;
								}
								break;
							case "≤ISC<":
							case "≤ISC＜":
							case "<=ISC<":
							case "<=ISC＜":

								if (serialIv.v_current != null)
								{
									if (_current > band.Max || _current < band.Min || _current == band.Max)
										missCount++;
									else
										acceptedCurrent = _current;
								}
								else
								{
									acceptedCurrent = 0;
								}
								break;
							case "≤ISC≤":
							case "<=ISC≤":
							case "≤ISC<=":
							case "<=ISC<=":

								if (serialIv.v_current != null)
								{
									if (_current > band.Max || _current < band.Min)
										missCount++;
									else
										acceptedCurrent = _current;
								}
								else
								{
									acceptedCurrent = 0;
								}
								break;
							case "<ISC≤":
							case "＜ISC≤":
							case "<ISC<=":
							case "＜ISC<=":
								if (serialIv.v_current != null)
								{
									// Band (Min, Max]: a current equal to Min is a miss, and a
									// current equal to Max is accepted.
									if (_current > band.Max || _current < band.Min || _current == band.Min)
										missCount++;
									else
										acceptedCurrent = _current;
								}
								else
								{
									acceptedCurrent = 0;
								}
								break;
							case "<ISC<":
							case "＜ISC＜":
								if (serialIv.v_current != null)
								{
									if (_current > band.Min && _current < band.Max)
									{
										acceptedCurrent = _current;
									}
									else
										missCount++;
								}
								else
								{
									acceptedCurrent = 0;
								}
								break;
							// An unknown token does not increase missCount, so a row like this can never
							// make the all-rows-missed error fire.
							default:
								acceptedCurrent = 0;
								break;
						}
					}
					else
					{
						acceptedCurrent = 0;
					}
					// The count is checked on every row, but missCount can equal the row count only on
					// the last row. With 3 rows all missing, missCount reaches 3 on the third row and
					// the method returns.
					if (missCount == resGear.Count())
					{
						info.ErrorMsg = "当前电流档位的值不在设置的范围";
						return info;
					}

					// The first row that accepts the current ends the loop, because acceptedCurrent is then
					// nonzero.
					if (acceptedCurrent != 0)
						break;
				}

			}

            // Invariant culture on both parse and format keeps a '.' decimal point in the SQL
            // number: "9.87" is written as 9.87.
            string currentValue = decimal.Parse(serialIv.v_current, NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            // The power band j must hold pmax in [Min, Max). The current band k must belong to j's
            // gear through ManagerData and hold the current in [Min, Max), whatever the token was
            // above. This query joins wo_mfg on a.ex_workorder, as the earlier ones do.
            string sql2 = $@"select j.Gear v_power_grade, k.Gear v_current_grade,a.el_grade v_el_grade, f.pmax v_pmax, a.ex_workorder v_pack_workorder from assembly_status a
		                            	left join mes_level2_iface.dbo.iv f on f.serial_nbr=a.serial_nbr
		                            	left join wo_mfg h on h.workorder=a.ex_workorder
										left join [mes_main].[dbo].[NormalGear] j on h.workorder = j.WorkOrder  and j.Type = 'NormalPowerGear' and f.pmax>=j.Min and f.pmax<j.Max
										left join [mes_main].[dbo].[NormalGear] k on h.workorder = k.WorkOrder  and k.Type = 'NormalCurrentGear'
		                            		and k.ManagerData=j.Gear
		                            		and {currentValue}>=k.Min
		                            		and {currentValue}<k.Max
		                            	where a.serial_nbr='{safeSerial}'";

			List<object> dataBySql2 = _assemblyStatusRepository.GetAssemblyStatusBySql(sql2);


            // Exactly one row is needed. Bands that overlap and give several rows fall to the
            // error branch.
            if (dataBySql2.Count == 1)
            {
                var lastData = new BaseService<PowerInfo>().ConvertDynamicGetFirst(dataBySql2);

                // A null power grade means no NormalPowerGear band of the work order contained
                // pmax.
                if (lastData.v_power_grade == null)
                {
                    info.ErrorMsg = "功率不在设置范围，当前功率是:" + lastData.v_pmax;
                    return info;
                }
                // A null current grade means no current band linked to the matched power gear
                // contained the current.
                if (lastData.v_current_grade == null)
                {
                    info.ErrorMsg = "电流不在设置范围，当前电流是:" + serialIv.v_current;
                    return info;
                }

                info.v_power_grade = lastData.v_power_grade.ToString();
                info.v_current_grade = lastData.v_current_grade;
            }
            else
            {
                info.ErrorMsg = "无法确定功率或电流等级，请检查档位设置!!!";
                return info;
            }
            return info;
            #endregion
        }
    }

}
