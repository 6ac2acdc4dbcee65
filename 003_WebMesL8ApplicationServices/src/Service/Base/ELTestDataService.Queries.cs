/*
 * Answers line-side queries: a nameplate check for a serial number, area and workstation lookups,
 * the yield of the current shift, open work orders, records by serial number, and an update of one
 * solidify log row. Most methods build SQL text and run it through the assembly status
 * repository's Query<T>, with each caller-supplied string passed through EscapeSqlLiteral first.
 * GetNamplatecheck chains several lookups and stops at the first failure, returning result false
 * with a message. GetIvYield works out the current shift window from the active shift types and
 * then counts distinct serials inside that window. The state the methods share is the injected
 * repositories and services, plus the main connection string used by UpdateSolidifyInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Apewer;
using Apewer.Source;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using NPOI.SS.UserModel;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.MesMain;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
        /// <summary> 转义SQL字符串中的单引号</summary>
        private static string EscapeSqlLiteral(string value)
        {
            // Doubling each single quote keeps the value inside its quoted SQL literal, e.g.
            // O'Brien becomes O''Brien. Null stays null, and string concatenation then adds
            // nothing to the query.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary> 铭牌校验 </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public NamplatecheckResponse GetNamplatecheck(NamplatecheckRequest request)
        {
            // A null request throws; every other failure below is reported through result and
            // errmsg instead.
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // The serial is echoed back and errmsg starts empty, so callers never see a null
            // message on the success path.
            var response = new NamplatecheckResponse();
            response.serial_nbr = request.serial_nbr;
            response.errmsg = "";
            //判断条码存在性
            var iassemblyStatus = _iAssemblyStatusRepository.QueryList(x => x.serial_nbr == request.serial_nbr).FirstOrDefault();
            // A serial with no assembly status row was never generated in MES, so the check ends
            // here with result false.
            if (iassemblyStatus == null)
            {
                response.result = false;
                response.errmsg = "条码【" + request.serial_nbr + "】在MES中不存在,未生码";
                return response;
            }
            // The final grade is copied before the later checks, so it is returned even when one
            // of them fails.
            response.final_grade = iassemblyStatus.final_grade;
            // The join reaches the product configuration through the serial's product_code, and
            // only the first matching row is used.
            var sql1 = @"select b.* from mes_main.dbo.assembly_status a
                         inner join mes_main.dbo.config_products b
                         on a.product_code = b.product_code
                         where a.serial_nbr = '"+ EscapeSqlLiteral(request.serial_nbr) + "'";
            var productStatus= _iAssemblyStatusRepository.Query<config_products>(sql1)?.FirstOrDefault();
            // The ?. on the query result gives null if the repository returns null, and IsNull
            // covers that case as well as the no-row case.
            if (productStatus.IsNull())
            {
                response.result = false;
                response.errmsg = "条码【" + request.serial_nbr + "】的产品信息不存在";
                return response;
            }

           

            // A null grade result from the contract pack service ends the check, while a result
            // carrying an ErrorMsg does not.
            var serGrade = _contractPackService.GetSerialPowerGrade(request.serial_nbr);
            if (serGrade == null)
            {
                response.result = false;
                response.errmsg = "条码【" + request.serial_nbr + "】获取功率电流档位异常请检查";
                return response;
            }

            // When the grade service reports an ErrorMsg, the grade stays "0" and the lookups
            // below still run with "0" as the power grade.
            string powergrade = "0";
            if (string.IsNullOrEmpty(serGrade.ErrorMsg))
            {
                //获取对应档位的铭牌参数
                powergrade = serGrade.v_power_grade;
            }
          

            // Only the text before the first "mm" is kept, e.g. "2278x1134x35mm" becomes
            // "2278x1134x35". This changes the fetched entity, and the trimmed size is used both
            // in the lookup and in the error message.
            if (productStatus.mod_spec_desc.Contains("mm"))
            {
                string[] sArray =productStatus.mod_spec_desc.Split("mm");
                if (sArray.Length > 0)
                {
                    productStatus.mod_spec_desc= sArray[0];
                }
            }

            // Nameplate rows are matched on family code, trimmed size and power grade. An empty
            // array fails the check with a message naming all three keys.
            var nameplatecheck = _nameplateCheckRepository.ListNameplateCheckByFamilyPower(productStatus.family_code, productStatus.mod_spec_desc, powergrade);
            if (nameplatecheck.Length == 0)
            {
                response.result = false;
                response.errmsg = "标签【" + productStatus.family_code + "】--功率【" + powergrade + "】--尺寸【" + productStatus.mod_spec_desc + "】的铭牌参数不存在请先维护";
                return response;
            }
            response.nameplate_check= nameplatecheck;
            //获取 标签+功率 能效参数
            var label = productStatus.family_code.Replace("***", powergrade.ToString());
            // The label is the family code with "***" replaced by the grade, e.g. "ABC-***W" with
            // grade "450" becomes "ABC-450W", and efficiency parameters are read for that label.
            var nxParameters = _nameplateCheckRepository.Listnxdata(label);
            // Missing efficiency parameters still count as a pass, so result is true while errmsg
            // carries a warning. Callers must therefore read errmsg even when result is true.
            if (nxParameters.Length == 0)
            {
                response.result = true;
                response.nx_parameter = nxParameters;
                response.errmsg = "标签【" + label + "】的能效参数不存在请及时维护";
                return response;
            }
            response.nx_parameter = nxParameters;
            response.result = true;
           
            return response;

        }

        /// <summary> 获取车间(根据ICB-Code)</summary>
        /// <param name="wks"></param>
        /// <returns></returns>
        public List<df_areas> GetAreaByIcb(string wks)
        {
            // An empty code returns an empty list without querying.
            if (wks.IsEmpty())
            {
                return new List<df_areas>();
            }

            // Although the join is a left join, the filter on b.active_flag removes workstations
            // without an active area, so only active areas come back. The rows are matched on
            // icb_ecode.
            string sql = @"
select b.*
from mes_main.dbo.config_workstation a
left join mes_main.dbo.df_areas b on a.area_code = b.area_code
where b.active_flag = 1 and a.icb_ecode = '"+EscapeSqlLiteral(wks)+"'\r\n";
            return _iAssemblyStatusRepository.Query<df_areas>(sql).ToList();
        }

        /// <summary> 获取车间(根据WksId)</summary>
        /// <param name="wks"></param>
        /// <returns></returns>
        public List<df_areas> GetAreaByWksId(string wks)
        {
            if (wks.IsEmpty())
            {
                return new List<df_areas>();
            }

            // This is the same query as GetAreaByIcb, but it matches the workstation on wks_id.
            string sql = @"
select b.*
from mes_main.dbo.config_workstation a
left join mes_main.dbo.df_areas b on a.area_code = b.area_code
where b.active_flag = 1 and a.wks_id = '" + EscapeSqlLiteral(wks) + "'\r\n";
            return _iAssemblyStatusRepository.Query<df_areas>(sql).ToList();
        }

        /// <summary> 获取当前班次的产量</summary>
        /// <param name="wks"></param>
        /// <returns></returns>
        public ReturnNum GetIvYield(string wks,string wks_type)
        {
            // With no active shift types there is no window to count in, so the yield is reported
            // as "0".
            var listShift = _dfShiftTypeRepository.QueryList(x => x.active_flag== 1);
            var response = new ReturnNum();
            if (listShift.Count == 0)
            {
                response.yield = "0";
                response.wks_id = wks;
                return response;
            }

            // The day shift is the first active type that does not cross midnight, and the night
            // shift is the first one that does.
            var Day = listShift.FirstOrDefault(x => x.active_flag == 1 && x.is_nextday == false);
            var NightWork = listShift.FirstOrDefault(x => x.active_flag == 1 && x.is_nextday == true);
            // currentTime must parse with TimeSpan.Parse, and the three date strings are joined to
            // shift times with a space to form the window bounds.
            string currentTime = ((DateTime.Now).Lucid(false, true, false));

            string currentDate = ((DateTime.Now).Lucid(true, false, false));
            string nextDate = ((DateTime.Now).AddDays(1).Lucid(true, false, false));
            string yestDate = ((DateTime.Now).AddDays(-1).Lucid(true, false, false));
            string startlucidTime = ""; string endlucidTime = "";
            //获取当前时间属于白班 则开始时间取今天+指定时间 结束时间取今天+指定时间
            if (Day != null && (TimeSpan.Parse(currentTime) >= TimeSpan.Parse(Day.shift_time)) && (TimeSpan.Parse(currentTime) < TimeSpan.Parse(Day.end_time)))
            {
                // Day shift example: with 08:00–20:00, the time 10:30 gives a window from today
                // 08:00 to today 20:00.
                startlucidTime = currentDate + " " + Day.shift_time;
                endlucidTime = currentDate + " " + Day.end_time;

            }
            //获取当前时间属于夜班
            if (NightWork != null && ((TimeSpan.Parse(currentTime) >= TimeSpan.Parse(NightWork.shift_time)) || (TimeSpan.Parse(currentTime) < TimeSpan.Parse(NightWork.end_time))))
            {
                //当前时间在00：00之后且早于夜班结束时间 则开始日期为昨天+指定开始时间  结束日期为 当前
                if (TimeSpan.Parse(currentTime) >= TimeSpan.Parse("00:00") && TimeSpan.Parse(currentTime) < TimeSpan.Parse(NightWork.end_time))
                {
                    // Night shift 20:00–08:00 at 03:00: the shift began the previous evening, so
                    // the window is yesterday 20:00 to today 08:00. This branch is taken whenever
                    // the current time is earlier than end_time.
                    startlucidTime = yestDate + " " + NightWork.shift_time;
                    endlucidTime = currentDate + " " + NightWork.end_time;
                }
                else
                {
                    //当前时间大于夜班的开始时间  结束时间等于次日+结束时间
                    startlucidTime = currentDate + " " + NightWork.shift_time;
                    // Night shift 20:00–08:00 at 22:00: the window is today 20:00 to tomorrow
                    // 08:00. The night test runs after the day test, so it replaces the day window
                    // if both match.
                    endlucidTime = nextDate + " " + NightWork.end_time;
                }
            }
            // If neither shift covers the current time, both bounds stay empty and the yield is
            // reported as "0".
            if (startlucidTime!=""&&endlucidTime!="")
            {
                ReturnNum yield = new ReturnNum();
                // A wks_type of "IV" counts rows in the iv table. Any other value counts rows in
                // the el table, with wks_type used as the process_code filter.
                if (wks_type == "IV")
                {
                    string sql = @"select count(distinct serial_nbr) as yield,wks_id from mes_level2_iface.dbo.iv
                               where wks_id = '" + EscapeSqlLiteral(wks) + @"' and wks_visit_date >= '" + startlucidTime + @"' and wks_visit_date < '" + endlucidTime + @"'
                               GROUP BY wks_id";
                     // Grouping by the single wks_id gives at most one row, so a window with no
                     // visits yields no row at all.
                     yield = _iAssemblyStatusRepository.Query<ReturnNum>(sql)?.FirstOrDefault();
                }
                else
                {
                    string sql = @"select count(distinct serial_nbr) as yield,wks_id from mes_level2_iface.dbo.el
                               where wks_id = '" + EscapeSqlLiteral(wks) + @"' and wks_visit_date >= '" + startlucidTime + @"' and wks_visit_date < '" + endlucidTime + @"' and process_code = '"+EscapeSqlLiteral(wks_type)+@"'
                               GROUP BY wks_id";
                    yield = _iAssemblyStatusRepository.Query<ReturnNum>(sql)?.FirstOrDefault();
                }
               
                // When no row comes back the response is filled with "0". Otherwise the query row
                // replaces the response, including its wks_id.
                if (yield.IsNull())
                {
                    response.yield = "0";
                    response.wks_id = wks;
                }
                else { response = yield; }
               
               
            }
            else
            {
                response.yield = "0";
                response.wks_id = wks;
            }

            return response;
        }

        
        /// <summary> 获取工单号集合(根据车间)</summary>
        /// <param name="AreaCode"></param>
        /// <returns></returns>
        public List<WorkOrderResponse> GetWorkOrderList(string AreaCode)
        {
            List<WorkOrderResponse> result = new List<WorkOrderResponse>();
            df_areas areaInfo = null;

            //获取车间代号对应的信息
            if (AreaCode.NotEmpty() && AreaCode.NotNull())
            {
                // When an area code is given but unknown, the method throws instead of returning
                // an empty list.
                areaInfo = _areaRepository.QueryList(x => x.area_code == AreaCode)?.First(default(df_areas));
                if (areaInfo.IsNull())
                {
                    throw new Exception("车间【" + AreaCode + "】信息不存在，请检查！");
                }
            }

            // Open work orders are those with wo_status "O". They are narrowed to the area only
            // when an area code was given; otherwise every open order is returned.
            var listWoMfg = _workOrderRepository.QueryList(x => x.wo_status == "O");
            if (areaInfo.NotNull())
            {
                listWoMfg = listWoMfg.Where(x => x.area_code == AreaCode).ToList();
            }
            foreach (var item in listWoMfg)
            {
                WorkOrderResponse orderResponse = new WorkOrderResponse();
                orderResponse.WorkOrder = item.workorder;
                orderResponse.Remark = item.Remark;
                orderResponse.CreateDate = item.create_date.Lucid(true, true, true, true);
                result.Add(orderResponse);
            }

            // The list is sorted descending on the formatted CreateDate values.
            return result.OrderByDescending(x => x.CreateDate).ToList();
        }

        /// <summary> 所有未关单的工单</summary>
        /// <returns></returns>
        public List<string> ListWorkorderCode()
        {
            List<string> code = new List<string>();
            // The codes are sorted ascending by work order code before they are collected.
            var listWoMfg = _workOrderRepository.QueryList(x => x.wo_status == "O").OrderBy(s => s.workorder);
            foreach (var item in listWoMfg)
            {
                code.Add(item.workorder);
            }

            return code;
        }

        /// <summary> 获取工位(根据WksId)</summary>
        /// <param name="wks"></param>
        /// <returns></returns>
        public List<config_workstation> GetWorkstationByWksId(string wks)
        {
            if (wks.IsEmpty())
            {
                return new List<config_workstation>();
            }

            // This uses the same join and active-area filter as GetAreaByWksId, but it returns the
            // workstation columns.
            string sql = @"
select a.*
from mes_main.dbo.config_workstation a
left join mes_main.dbo.df_areas b on a.area_code = b.area_code
where b.active_flag = 1 and a.wks_id = '" + EscapeSqlLiteral(wks) + "'\r\n";
            return _iAssemblyStatusRepository.Query<config_workstation>(sql).ToList();
        }

        /// <summary> 通用查询工序数据</summary>
        /// <returns></returns>
        public AutoVisit[] QueryAutoVisit(string wksId,int afterId,int beforeId)
        {
            return _autoVisitRepository.QueryById(wksId, afterId, beforeId);
        }

        /// <summary> 根据塑壳条码获取产品信息</summary>
        /// <returns></returns>
        public List<assembly_status> GetSerialByBarcode(string barcode)
        {
            if (barcode.IsEmpty())
            {
                return new List<assembly_status>();
            }

            // Rows are matched on the exact serial number, and an empty barcode returns an empty
            // list without querying.
            string sql = @"select * from mes_main.dbo.assembly_status where serial_nbr = '"+EscapeSqlLiteral(barcode)+"'";
            return _iAssemblyStatusRepository.Query<assembly_status>(sql).ToList();
        }



        /// <summary> 通用查询数据 </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public List<wks_Solidify_Log> GetSolidifyByBarcode(string barcode)
        {
            if (barcode.IsEmpty())
            {
                return new List<wks_Solidify_Log>();
            }

            // The newest entries come first because the rows are sorted by _updated in descending
            // order.
            string sql = @"select * from mes_main.dbo.wks_Solidify_Log where serial_nbr = '" + EscapeSqlLiteral(barcode) + "' order by _updated desc";
            return _iAssemblyStatusRepository.Query<wks_Solidify_Log>(sql).ToList();
        }

        /// <summary> 更新该条码结束时间 </summary>
        /// <param name="id"></param>
        /// <param name="endtime"></param>
        /// <param name="Updated"></param>
        /// <returns></returns>
        public string UpdateSolidifyInfo(int id, DateTime? endtime, long Updated)
        {
            string message = "";
            // This opens its own connection with the main MES connection string, and the using
            // block disposes it when the update finishes.
            using (var db = new SqlClient(Config.MesMainConnStr))
            {
                var result = db.Execute($"update wks_solidify_log set end_date = '{endtime}',_updated = '{Updated}' where id = '{id}'");
                // An empty string means success; on failure the database message is added after
                // the fixed prefix.
                if (result.Success == false)
                {
                    message = "更新生码表失败" + result.Message;
                    return message;
                }
            }
            return message;
        }
        /// <summary> 检查条码是否已过站 </summary>
        /// <param name="serial_nbr"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public WebMes_L8.Infrastructure.Entity.L8.el GetELInfo(string serial_nbr, string type)
        {
            // Both the serial and the process code are required, and an empty value throws
            // ArgumentNullException.
            if (serial_nbr.IsEmpty())
            {
                throw new ArgumentNullException(nameof(serial_nbr));
            }

            if (type.IsEmpty())
            {
                throw new ArgumentNullException(nameof(type));
            }

            string sql = @"select * from mes_level2_iface.dbo.el where serial_nbr = '"+EscapeSqlLiteral(serial_nbr)+"' and process_code = '"+EscapeSqlLiteral(type)+"'";
            var list = _iAssemblyStatusRepository.Query<Infrastructure.Entity.L8.el>(sql).ToList();
            // Null means the serial has no el record for this process yet. Otherwise the first
            // matching row is returned.
            if (list.Count == 0)
            {
                return null;
            }

            return list.First(default(Infrastructure.Entity.L8.el));
        }
    }
}
