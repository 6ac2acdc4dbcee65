/*
 * Reads shift, work order, workstation and auto-visit data for the EL test data service through
 * repositories held elsewhere in the class. GetIvYield works out the current shift window from the
 * active shift types. It then counts the distinct serial numbers visited at a workstation in that
 * window, reading the iv table for the IV process and the el table otherwise. The work order
 * methods return only open orders (status "O"). The workstation and auto-visit lookups pass their
 * filters straight to SQL or a repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Apewer;
using Apewer.Source;
using Microsoft.CSharp.RuntimeBinder;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.Services.Service.IEL;
using WebMes_L8.Common;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.MesMain;
using WebMes_L8.Infrastructure.Intf.II_Intf;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IAoXe;
using WebMes_L8.Infrastructure.Interfaces.IB;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Repositories;
using WebMes_L8.Infrastructure.Repositories.MesSys;
using defects = WebMes_L8.Infrastructure.Entity.L8.defects;
using System.Linq.Expressions;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
        #region 获取良率
        /// <summary>
        /// 获取良率
        /// </summary>
        /// <param name="wks">工位</param>
        /// <param name="wks_type">工序</param>
        public ReturnNum GetIvYield(string wks, string wks_type)
        {
            // Only active shifts are loaded; with none there is no window to count in, so yield
            // falls back to "0" for the given workstation.
            var shift_types = _dfShiftTypeRepository.QueryList(x => x.active_flag == 1);
            
            ReturnNum returnNum = new ReturnNum();
            if (shift_types.Count == 0)
            {
                returnNum.yield = "0";
                returnNum.wks_id = wks;
                return returnNum;
            }
            // Only the first same-day shift and the first overnight shift are used; any further
            // active shifts of either kind are ignored.
            var shift_time = shift_types.FirstOrDefault(x => x.active_flag == 1 && x.is_nextday == false);
            var endshift_types = shift_types.FirstOrDefault(x => x.active_flag == 1 && x.is_nextday == true);
            // date_time is the current time of day, parsed below as a TimeSpan to compare with the
            // shift start and end strings; visit_date is today's date, used to build the window
            // bounds.
            var date_time = DateTime.Now.Lucid(false, true, false, false);
            var visit_date = DateTime.Now.Lucid(true, false, false, false);
            // Despite its name, yestedaty is the day after today, and todaty is the day before.
            var yestedaty = DateTime.Now.AddDays(1).Lucid(true, false, false, false);
            var todaty = DateTime.Now.AddDays(-1).Lucid(true, false, false, false);
            string wks_visitdate = "";
            string wk_visitdate = "";
            // Same-day shift: when now falls in [start, end), the window runs from today's shift
            // start to today's shift end.
            if (shift_time != null && TimeSpan.Parse(date_time) >= TimeSpan.Parse(shift_time.shift_time) && TimeSpan.Parse(date_time) < TimeSpan.Parse(shift_time.end_time))
            {
                wks_visitdate = visit_date + " " + shift_time.shift_time;
                wk_visitdate = visit_date + " " + shift_time.end_time;
            }
            // An overnight shift crosses midnight, so now matches if it is at or after the start
            // or before the end; this check runs after the day-shift one and overwrites its window
            // when both match.
            if (endshift_types != null && (TimeSpan.Parse(date_time) >= TimeSpan.Parse(endshift_types.shift_time) || TimeSpan.Parse(date_time) < TimeSpan.Parse(endshift_types.end_time)))
            {
                // Example with a 20:00–08:00 shift: at 02:30 the window runs from the previous
                // day's 20:00 to today's 08:00; at 21:00 it runs from today's 20:00 to the next
                // day's 08:00.
                if(TimeSpan.Parse(date_time) >= TimeSpan.Parse("00:00") && TimeSpan.Parse(date_time) < TimeSpan.Parse(endshift_types.end_time))
                {
                    wks_visitdate = todaty + " " + endshift_types.shift_time;
                    wk_visitdate = visit_date + " " + endshift_types.end_time;
                }
                else
                {
                    wks_visitdate= visit_date + " " + endshift_types.shift_time;
                    wk_visitdate = yestedaty + " " + endshift_types.end_time;
                }

            }
            // Both bounds stay empty when now lies outside every shift, which the else branch
            // reports as yield "0".
            if (wks_visitdate != "" && wk_visitdate != "")
            {
                ReturnNum model = new ReturnNum();
                if (wks_type == "IV")
                {
                    // Single quotes in wks are doubled before it is placed in the SQL literal; the
                    // count of distinct serial numbers comes back under the yield column.
                    string sql = $@"select count(distinct serial_nbr) as yield,wks_id from mes_level2_iface.dbo.iv
                               where wks_id = '{wks?.Replace("'", "''")}' and wks_visit_date >= '{wks_visitdate}' and wks_visit_date < '{wk_visitdate}'
                               GROUP BY wks_id";
                    model = _iAssemblyStatusRepository.Query<ReturnNum>(sql)?.FirstOrDefault();
                }
                else
                {
                    // For any process other than IV, rows are also filtered by process_code equal
                    // to wks_type.
                    string sql = $@"select count(distinct serial_nbr) as yield,wks_id from mes_level2_iface.dbo.el
                               where wks_id = '{wks?.Replace("'", "''")}' and wks_visit_date >= '{wks_visitdate}' and wks_visit_date < '{wk_visitdate}' and process_code = '{wks_type?.Replace("'", "''")}'
                               GROUP BY wks_id";
                    model = _iAssemblyStatusRepository.Query<ReturnNum>(sql)?.FirstOrDefault();
                }
                // No matching rows produce no group and so no result; that case is reported as
                // yield "0" for the requested workstation.
                if (model.IsNull())
                {
                    returnNum.yield = "0";
                    returnNum.wks_id = wks;
                }
                else
                    returnNum = model;
            }
            else
            {
                returnNum.yield = "0";
                returnNum.wks_id = wks;
            }
            //返回
            return returnNum;
        }
        #endregion

        #region 工单相关
        /// <summary>
        /// 列出工单列表
        /// </summary>
        public List<WorkOrderResponse> GetWorkOrderList(string AreaCode)
        {
            List<WorkOrderResponse> list = new List<WorkOrderResponse>();
            df_areas df_Area = null;
            // Only a non-empty AreaCode triggers an area lookup; an area that is not found throws
            // with a message naming the code.
            if (AreaCode.NotEmpty() && AreaCode.NotNull())
            {
                df_Area = _areaRepository.QueryList(x => x.area_code == AreaCode)?.First();
                if (df_Area.IsNull())
                {
                    throw new Exception($"车间【{AreaCode}】信息不存在，请检查！");
                }
            }
            // Status "O" selects open work orders; the area filter is applied in memory after all
            // of them are loaded.
            var oworkordertrue = _workOrderRepository.QueryList(x => x.wo_status == "O");
            if (df_Area.NotNull())
            {
                oworkordertrue = oworkordertrue.Where(x => x.area_code == AreaCode).ToList();
            }

            foreach (var item in oworkordertrue)
            {
                WorkOrderResponse response = new WorkOrderResponse();
                response.WorkOrder = item.workorder;
                response.Remark = item.Remark;
                response.CreateDate = item.create_date.Lucid(true, true, true, true);
                list.Add(response);
            }
            // Newest orders come first, ordered by their formatted CreateDate.
            return list.OrderByDescending(x => x.CreateDate).ToList();
        }
        #endregion


        #region 工单
        /// <summary>
        /// 列出工单号码列表
        /// </summary>
        public List<string> ListWorkorderCode()
        {
            List<string> list = new List<string>();
            // Codes of open work orders, sorted ascending by code.
            var dataList = _workOrderRepository.QueryList(x => x.wo_status == "O").OrderBy(s => s.workorder);
            foreach (var item in dataList)
            {
                list.Add(item.workorder);
            }
            return list;
        }
        #endregion

        #region 工位相关
        public List<config_workstation> GetWorkstationByWksId(string wks)
        {
            // An empty id returns an empty list without querying.
            if (wks.IsEmpty())
            {
                return new List<config_workstation>();
            }

            // The condition on b.active_flag drops workstations whose area is missing or inactive,
            // so the left join acts as an inner join; wks is quote-escaped as in GetIvYield.
            string sql = $@"
select a.*
from mes_main.dbo.config_workstation a
left join mes_main.dbo.df_areas b on a.area_code = b.area_code
where b.active_flag = 1 and a.wks_id = '{wks?.Replace("'", "''")}'
";
            return _iAssemblyStatusRepository.Query<config_workstation>(sql).ToList();
        }
        #endregion


        /// <summary>
        /// Passes the workstation id and the afterId and beforeId bounds unchanged to the
        /// auto-visit repository.
        /// </summary>
        public AutoVisit[] QueryAutoVisit(string wksId, int afterId, int beforeId)
        {

            return _autoVisitRepository.QueryById(wksId, afterId, beforeId);
        }
    }
}
