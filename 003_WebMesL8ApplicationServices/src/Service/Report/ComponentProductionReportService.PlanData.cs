/*
 * Partial service methods that read and write report data for the MES database by composing SQL
 * text and running it through _assemblyStatusRepository, except for the EL image lookup, which
 * opens its own connection from Config.MesMain(). Most planning, rate, headcount and consumption
 * figures live as rows of daily_production_qty, and the InputType column tells them apart: the
 * reads filter or pivot on it, and the writes stamp it. Each write first runs a SELECT to see
 * whether a matching active row exists, then inserts or updates. It returns an empty string on
 * success or a short Chinese message on failure. Text values pass through EscapeSqlText before
 * they are placed between single quotes.
 */
using Apewer;
using Apewer.Source;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Xml.Serialization;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Report
{
    public partial class ComponentProductionReportService : IComponentProductionReportService
    {
        /// <summary>
        /// 转义 SQL 字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlText(object value)
        {
            // Each single quote is doubled so the value can sit inside a quoted SQL literal, for
            // example O'Neil becomes O''Neil; a null value yields null, which interpolates as an
            // empty string.
            return value?.ToString()?.Replace("'", "''");
        }

        /// <summary>
        /// 获取序列号的所有图片
        /// </summary>
        /// <param name="serial_nbr"></param>
        /// <returns></returns>
        public ImageRecord[] QueryAllImage(string serial_nbr)
        {
            // An empty serial number returns null rather than an empty array, so callers must
            // handle both.
            if (serial_nbr.IsEmpty()) return null;

            // The left joins keep every el_hist row even when its workstation or process has no
            // match, leaving wks_desc and process_desc null; style 120 formats the visit date as a
            // 19-character yyyy-mm-dd hh:mi:ss string.
            string sql = @"
select
    h.serial_nbr,
    h.wks_id, w.wks_desc, convert(nvarchar(19), h.wks_visit_date, 120) as visit_date,
    h.process_code, p.descriptions as process_desc,
    h.el_grade,
    h.el_path as image_path
from mes_level2_iface.dbo.el_hist h
left join mes_main.dbo.config_workstation w on h.wks_id = w.wks_id
left join mes_main.dbo.df_processes p on w.process_code = p.process_code
where h.serial_nbr = '" + EscapeSqlText(serial_nbr) + @"'
order by h.wks_visit_date
";

            // The connection is disposed when the block ends, so both the image query and the port
            // lookup must run inside it.
            using (var mesMain = Config.MesMain())
            {
                // 查询数据。
                var promise = mesMain.Query<ImageRecord>(sql);
                // A non-empty message from the query is raised as an exception, so a failed query
                // never returns partial rows.
                if (promise.Message.NotEmpty()) throw new SqlException(promise.Message);
                // This second check covers a query that reports no message yet yields no value.
                if (promise.Value == null) throw new SqlException("Query failed.");

                // 查询 EL 图片的 HTTP 端口。
                using (var query = mesMain.Query("select address, port from ftpsetting where sort = 'ELHTTPPORT'"))
                {
                    // Only the first row of the ftpsetting lookup is read; if several rows share
                    // the ELHTTPPORT sort, the others are ignored.
                    var host = query.Text(0, "address");
                    var port = query.Text(0, "port").Int32();
                    var hasHost = host.NotEmpty();
                    var hasPort = port > 0;
                    // URLs are filled in only when both a host and a positive port are found;
                    // otherwise the records are returned with image_url left unset.
                    if (hasHost && hasPort)
                    {
                        var baseUrl = string.Format("http://{0}:{1}", host, port);
                        var array = promise.Value;
                        foreach (var item in array)
                        {
                            if (item.image_path.IsEmpty()) continue;
                            item.image_url = baseUrl + item.image_path.AssureStarts("/", true);
                        }
                    }
                }

                // 返回。
                return promise.Value;
            }
        }

        /// <summary>
        /// The SQL text comes from QuerySql2 built on the serial number, and the repository rows
        /// are returned unchanged.
        /// </summary>
        public object GetSerialData(string serialnum)
        {
            string sql = QuerySql2(serialnum);

            return _assemblyStatusRepository.GetBySQL(sql);

        }

        /// <summary>
        /// 获取时长
        /// </summary>
        /// <param name="shiftType"></param>
        /// <returns></returns>
        public object GetShiftTime(string shiftType)
        {
            // Only active shift types are matched.
            string sql = $"select shift_time from mes_main.dbo.df_shift_type where active_flag = 1 and shift_type = '{EscapeSqlText(shiftType)}'";

            // If no active row matches, FirstOrDefault yields null, and the caller receives null
            // instead of a shift time.
            return _assemblyStatusRepository.GetBySQL(sql).FirstOrDefault();

        }

        /// <summary>
        /// 新增一条组件碎片率
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddFragmentDataJX(AddFragmentModel model)
        {
            // The same timestamp is used for CreateTime; it is interpolated through
            // DateTime.ToString, so its text follows the current culture.
            DateTime insertTime = DateTime.Now;

            // The Id decides between insert and update; when no row has this Id, a new row is
            // inserted and the Id is not part of the insert.
            string verifySql = $"SELECT * FROM mes_main.dbo.FragmentRecord WHERE Id = {model.Id}";

            // The insert has no column list, so these 17 values must match the table's column
            // order exactly, excluding Id; reordering a line here shifts data into the wrong
            // column.
            string insertSql = $@"
            INSERT INTO mes_main.dbo.FragmentRecord
                        VALUES (
                        '{EscapeSqlText(model.StatisticsDate)}', --StatisticsDate
                        '{EscapeSqlText(model.AreaCode)}', --AreaCode
                        {model.ShiftType}, --ShiftType
                        {model.MaterialLoss}, --MaterialLoss
                        {model.MachineLoss}, --MachineLoss
                        {model.StringLoss}, --StringLoss
                        {model.LaminatedCapacity}, --LaminatedCapacity
                        {model.CellCost}, --CellCost
                        {model.FoldLoss}, --FoldLoss
                        {model.FragmentRate}, --FragmentRate
                        {model.TargetRate}, --TargetRate
                        '{insertTime}',  --CreateTime
                        '{EscapeSqlText(model.LineId)}', --ProductionLine
                        {model.PickingQuantity},
                        {model.InputQuantity},
                        {model.ArtificialLoss},
                        {model.Yield}
                        )";

            // 查询是否存在
            if (_assemblyStatusRepository.GetBySQL(verifySql).Count == 0)
            {
                // 插入数据
                if (_assemblyStatusRepository.ExecuteSql(insertSql) <= 0)
                {
                    return (" 数据新增失败");
                }
            }
            else
            {
                // The update rewrites the loss, capacity, cost and rate figures but leaves
                // AreaCode, ShiftType, ProductionLine and CreateTime as they were inserted.
                string updateSql = $@"
            update mes_main.dbo.FragmentRecord
                        set StatisticsDate = '{EscapeSqlText(model.StatisticsDate)}',
                        MaterialLoss ={model.MaterialLoss}, --MaterialLoss
                        MachineLoss = {model.MachineLoss}, --MachineLoss
                        StringLoss = {model.StringLoss}, --StringLoss
                        LaminatedCapacity = {model.LaminatedCapacity}, --LaminatedCapacity
                        CellCost = {model.CellCost}, --CellCost
                        FoldLoss = {model.FoldLoss}, --FoldLoss
                        FragmentRate = {model.FragmentRate}, --FragmentRate
                        TargetRate = {model.TargetRate}, --TargetRate
                        PickingQuantity = {model.PickingQuantity},
                        InputQuantity = {model.InputQuantity},
                        ArtificialLoss = {model.ArtificialLoss},
                        Yield = {model.Yield}
                        where Id = {model.Id}";

                // 更新数据
                if (_assemblyStatusRepository.ExecuteSql(updateSql) <= 0)
                {
                    return (" 数据修改失败");
                }
            }

            // An empty string signals success to the caller; any other text is the failure
            // message.
            return ("");

        }

        /// <summary>
        /// The update is issued without checking whether the Id exists; an Id with no row affects
        /// zero rows and returns the failure message.
        /// </summary>
        public string EditFragmentDataJX(AddFragmentModel model)
        {
            string updateSql = $@"
            update mes_main.dbo.FragmentRecord
                        set StatisticsDate = '{EscapeSqlText(model.StatisticsDate)}',
                        MaterialLoss ={model.MaterialLoss}, --MaterialLoss
                        MachineLoss = {model.MachineLoss}, --MachineLoss
                        StringLoss = {model.StringLoss}, --StringLoss
                        LaminatedCapacity = {model.LaminatedCapacity}, --LaminatedCapacity
                        CellCost = {model.CellCost}, --CellCost
                        FoldLoss = {model.FoldLoss}, --FoldLoss
                        FragmentRate = {model.FragmentRate}, --FragmentRate
                        TargetRate = {model.TargetRate}, --TargetRate
                        PickingQuantity = {model.PickingQuantity},
                        InputQuantity = {model.InputQuantity},
                        ArtificialLoss = {model.ArtificialLoss},
                        Yield = {model.Yield}
                        where Id = {model.Id}";

            // 更新数据
            if (_assemblyStatusRepository.ExecuteSql(updateSql) <= 0)
            {
                return (" 数据修改失败");
            }

            return ("");
        }
        /// <summary>
        /// 查询任意时间组件碎片率
        /// </summary>
        /// <param name="areaCode"></param>
        /// <param name="lineId"></param>
        /// <returns></returns>
        public List<Object> GetFragmentData(string areaCode, string lineId)
        {
            // Records are filtered only by area and line, with no date range. The left joins keep
            // records whose area or shift has no active description, leaving AreaName or ShiftName
            // null.
            string sql = $@"
SELECT a.*, 
	   b.descriptions AreaName,
	   c.descriptions ShiftName
FROM mes_main.dbo.FragmentRecord a
     left join mes_main.dbo.df_areas b on a.AreaCode = b.area_code and b.active_flag = 1
	 left join mes_main.dbo.df_shift_type c on a.ShiftType = c.shift_type and c.active_flag = 1
where a.AreaCode = '{EscapeSqlText(areaCode)}'
      and a.ProductionLine = '{EscapeSqlText(lineId)}'";

            return _assemblyStatusRepository.GetBySQL(sql).ToList();
        }

        /// <summary>
        /// 删除一条组件碎片率
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public string DeleteFragmentData(int Id)
        {
            // Deleting an Id that has no row affects zero rows and returns the failure message.
            string deleteSql = $"DELETE FROM mes_main.dbo.FragmentRecord WHERE Id = {Id}";

            if (_assemblyStatusRepository.ExecuteSql(deleteSql) <= 0)
            {
                return ("数据删除失败");
            }

            return ("");
        }

        /// <summary>
        /// 查询任意时间日计划生产数
        /// </summary>
        /// <param name="MonthBegin"></param>
        /// <param name="MonthEnd"></param>
        /// <param name="WorkOrder"></param>
        /// <param name="Shift"></param>
        /// <returns></returns>
        public List<Object> GetDailyProductionPlanData(string MonthBegin, string MonthEnd, string WorkOrder, string PowerGrade, string Shift)
        {
            // Each present filter adds its own " and ..." clause after "where 1 = 1", so any
            // subset can be combined; for example WorkOrder W1 and Shift A give " and WorkOrder =
            // 'W1' and ShiftType = 'A'".
            string where = string.Empty;
            if (MonthBegin.NotEmpty())
            {
                where = where + " and PlanDate >= '" + EscapeSqlText(MonthBegin) + "'";
            }
            if (MonthEnd.NotEmpty())
            {
                where = where + " and PlanDate <= '" + EscapeSqlText(MonthEnd) + "'";
            }
            if (WorkOrder.NotEmpty())
            {
                where = where + " and WorkOrder = '" + EscapeSqlText(WorkOrder) + "'";
            }
            if (PowerGrade.NotEmpty())
            {
                where = where + " and PowerGrade ='" + EscapeSqlText(PowerGrade) + "'";
            }
            if (Shift.NotEmpty())
            {
                where = where + " and ShiftType = '" + EscapeSqlText(Shift) + "'";
            }

            // Because Id and PlanQty are grouping columns, each group holds one row, so PlanQty is
            // that row's stored value cast to int. AddOrEditDailyProductionPlanData writes PlanQty
            // as a quoted string, so a non-numeric value makes the cast fail.
            string sql = @"select Id,PlanDate,WorkOrder,PowerGrade,SUM(CAST(PlanQty AS int)) AS PlanQty 
                        from mes_main.dbo.daily_production_qty where 1 = 1 " + where +
                                       @" AND InputType = 'Investment' AND active_flag = 1
                        GROUP BY Id,PlanDate,WorkOrder,PowerGrade,PlanQty";

            return _assemblyStatusRepository.GetBySQL(sql).ToList();
        }

        /// <summary>
        /// 查询任意时间日计划包装数
        /// </summary>
        /// <param name="MonthBegin"></param>
        /// <param name="MonthEnd"></param>
        /// <param name="Shift"></param>
        /// <returns></returns>
        public List<Object> GetDailyPackingPlanData(string MonthBegin, string MonthEnd, string Shift)
        {
            // Same filter building as the production plan query, but without the work order and
            // power grade filters.
            string where = string.Empty;
            if (MonthBegin.NotEmpty())
            {
                where = where + " and PlanDate >= '" + EscapeSqlText(MonthBegin) + "'";
            }
            if (MonthEnd.NotEmpty())
            {
                where = where + " and PlanDate <= '" + EscapeSqlText(MonthEnd) + "'";
            }
            if (Shift.NotEmpty())
            {
                where = where + " and ShiftType = '" + EscapeSqlText(Shift) + "'";
            }

            // Packing rows are written by AddOrEditDailyPackingPlanData without WorkOrder or
            // PowerGrade, so those columns come back as stored or null for rows created there.
            string sql = @"select Id,PlanDate,WorkOrder,PowerGrade,SUM(CAST(PlanQty AS int)) AS PlanQty 
                        from mes_main.dbo.daily_production_qty where 1 = 1 " + where +
                                       @" AND InputType = 'Packing' AND active_flag = 1
                        GROUP BY Id,PlanDate,WorkOrder,PowerGrade,PlanQty";

            return _assemblyStatusRepository.GetBySQL(sql).ToList();
        }

        /// <summary>
        /// 查询制成率档案数据
        /// </summary>
        /// <returns></returns>
        public List<Object> GetInputRate()
        {
            // Pivots one row per work order: each conditional SUM turns one InputType into a
            // column, and a work order lacking a type gets 0 for it. The table name is
            // unqualified, so it resolves in the connection's default database.
            string sql = @"SELECT WorkOrder,
                               SUM(CASE WHEN InputType = 'ARate' THEN PlanQty ELSE 0 END) AS ARate,
                               SUM(CASE WHEN InputType = 'Fragement' THEN PlanQty ELSE 0 END) AS Fragement,
                               SUM(CASE WHEN InputType = 'StringBack' THEN PlanQty ELSE 0 END) AS StringBack,
                               SUM(CASE WHEN InputType = 'StackingBack' THEN PlanQty ELSE 0 END) AS StackingBack,
                               SUM(CASE WHEN InputType = 'OnceRate' THEN PlanQty ELSE 0 END) AS OnceRate
                        FROM daily_production_qty 
                        WHERE InputType IN ('ARate','Fragement','StringBack','StackingBack','OnceRate') AND active_flag = 1
                        GROUP BY WorkOrder ";

            // Sorting happens in memory through dynamic, so each returned row must expose a
            // WorkOrder member at run time or the binder throws.
            return _assemblyStatusRepository.GetBySQL(sql).OrderByDescending(x => ((dynamic)x).WorkOrder).ToList();
        }

        /// <summary>
        /// 查询报工人数数据
        /// </summary>
        /// <returns></returns>
        public List<Object> GetInputNumber()
        {
            // One row per date and shift, with the OnDuty and OutDuty figures side by side; a
            // missing type sums to 0.
            string sql = @"SELECT PlanDate as StatisticsDate,
                                ShiftType,
                                SUM(CASE WHEN InputType = 'OnDuty' THEN PlanQty ELSE 0 END) AS OnDuty,
                                SUM(CASE WHEN InputType = 'OutDuty' THEN PlanQty ELSE 0 END) AS OutDuty
                        FROM daily_production_qty 
                        WHERE InputType IN ('OnDuty','OutDuty') AND active_flag = 1
                        GROUP BY PlanDate,ShiftType ";

            // Sorted newest date first in memory, relying on each row exposing StatisticsDate at
            // run time.
            return _assemblyStatusRepository.GetBySQL(sql).OrderByDescending(x => ((dynamic)x).StatisticsDate).ToList();
        }

        /// <summary>
		/// 查询制成率档案消耗数据
		/// </summary>
		/// <returns></returns>
		public List<Object> GetConsumption()
        {
            // Groups by date only, so entries for different shifts on the same date are added
            // together into one value per consumption type.
            string sql = @"SELECT PlanDate as StatisticsDate,
				            SUM(CASE WHEN InputType = 'SglTgtCsm' THEN PlanQty ELSE 0 END) AS SglTgtCsm,
				            SUM(CASE WHEN InputType = 'SglActCsm' THEN PlanQty ELSE 0 END) AS SglActCsm,
				            SUM(CASE WHEN InputType = 'ActCsm' THEN PlanQty ELSE 0 END) AS ActCsm,
				            SUM(CASE WHEN InputType = 'NoLdCsm' THEN PlanQty ELSE 0 END) AS NoLdCsm,
				            SUM(CASE WHEN InputType = 'PrdDevCsm' THEN PlanQty ELSE 0 END) AS PrdDevCsm,
				            SUM(CASE WHEN InputType = 'PubDevCsm' THEN PlanQty ELSE 0 END) AS PubDevCsm,
				            SUM(CASE WHEN InputType = 'WkCsm' THEN PlanQty ELSE 0 END) AS WkCsm,
				            SUM(CASE WHEN InputType = 'Gas' THEN PlanQty ELSE 0 END) AS Gas
                        FROM daily_production_qty 
                        WHERE InputType IN ('SglTgtCsm','SglActCsm','ActCsm','NoLdCsm','PrdDevCsm','PubDevCsm','WkCsm','Gas') AND active_flag = 1
                        GROUP BY PlanDate";

            return _assemblyStatusRepository.GetBySQL(sql).OrderByDescending(x => ((dynamic)x).StatisticsDate).ToList();
        }

        /// <summary>
        /// 新增或更新日计划生产数
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddOrEditDailyProductionPlanData(DailyProductionPlanModel model)
        {
            DateTime insertTime = DateTime.Now;

            // The key is PlanDate plus Shift among active Investment rows; the work order is not
            // part of it, so a second work order on the same date and shift overwrites the first
            // instead of adding a row.
            string verifySql = $"SELECT * FROM [mes_main].[dbo].[daily_production_qty] WHERE PlanDate = '{EscapeSqlText(model.PlanDate)}' AND InputType = 'Investment' AND ShiftType = '{EscapeSqlText(model.Shift)}' AND active_flag = 1";

            // PlanQty is stored as a quoted string, which the read query casts back to int.
            string insertSql = string.Format(@"INSERT INTO mes_main.dbo.daily_production_qty (PlanDate,WorkOrder,PowerGrade,PlanQty,ShiftType,InputType,CreateTime,active_flag) 
                        VALUES ('{0}','{1}','{2}','{3}','{4}','Investment','{5}',1)", EscapeSqlText(model.PlanDate), EscapeSqlText(model.WorkOrder), EscapeSqlText(model.PowerGrade), EscapeSqlText(model.PlanQty), EscapeSqlText(model.Shift), insertTime);

            // 查询是否存在
            if (_assemblyStatusRepository.GetBySQL(verifySql).Count == 0)
            {
                // 插入数据
                if (_assemblyStatusRepository.ExecuteSql(insertSql) <= 0)
                {
                    return ("数据新增失败");
                }
            }
            else
            {
                // The update hits every active Investment row for the date and shift and also
                // refreshes CreateTime to the edit time.
                string updateSql = $@"UPDATE [mes_main].[dbo].[daily_production_qty] SET 
                        [WorkOrder] = '{EscapeSqlText(model.WorkOrder)}', [PowerGrade] = '{EscapeSqlText(model.PowerGrade)}', [PlanQty] = '{EscapeSqlText(model.PlanQty)}' ,[CreateTime] = '{insertTime}'
                        WHERE PlanDate = '{EscapeSqlText(model.PlanDate)}' AND InputType = 'Investment' AND ShiftType = '{EscapeSqlText(model.Shift)}' AND active_flag = 1";

                if (_assemblyStatusRepository.ExecuteSql(updateSql) <= 0)
                {
                    return ("数据更新失败");
                }
            }

            // An empty string means the insert or update affected at least one row.
            return ("");

        }

        /// <summary>
        /// 新增或更新日计划包装数
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddOrEditDailyPackingPlanData(DailyPackingPlanModel model)
        {
            DateTime insertTime = DateTime.Now;

            // Packing plans are keyed by date and shift alone, like the production plan but with
            // InputType Packing.
            string verifySql = $"SELECT * FROM [mes_main].[dbo].[daily_production_qty] WHERE PlanDate = '{EscapeSqlText(model.PlanDate)}' AND InputType = 'Packing' AND ShiftType = '{EscapeSqlText(model.Shift)}' AND active_flag = 1";

            // Only date, quantity and shift are written, leaving WorkOrder and PowerGrade unset
            // for packing rows.
            string insertSql = string.Format(@"INSERT INTO mes_main.dbo.daily_production_qty (PlanDate,PlanQty,ShiftType,InputType,CreateTime,active_flag) 
                        VALUES ('{0}','{1}','{2}','Packing','{3}',1)", EscapeSqlText(model.PlanDate), EscapeSqlText(model.PlanQty), EscapeSqlText(model.Shift), insertTime);

            // 查询是否存在
            if (_assemblyStatusRepository.GetBySQL(verifySql).Count == 0)
            {
                // 插入数据
                if (_assemblyStatusRepository.ExecuteSql(insertSql) <= 0)
                {
                    return ("数据新增失败");
                }
            }
            else
            {
                string updateSql = $@"UPDATE [mes_main].[dbo].[daily_production_qty] SET 
                        [PlanQty] = '{EscapeSqlText(model.PlanQty)}',[CreateTime] = '{insertTime}' 
                        WHERE PlanDate = '{EscapeSqlText(model.PlanDate)}' AND InputType = 'Packing' AND ShiftType = '{EscapeSqlText(model.Shift)}' AND active_flag = 1";

                if (_assemblyStatusRepository.ExecuteSql(updateSql) <= 0)
                {
                    return ("数据更新失败");
                }
            }

            return ("");

        }
        /// <summary>
        /// 新增更新 制成率档案
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddOrEditInputRate(InputRateModel model)
        {
            DateTime insertTime = DateTime.Now;

            // Only the ARate row is checked; its presence is taken to mean all five rate rows for
            // the work order exist.
            string verifySql = $"SELECT * FROM daily_production_qty WHERE InputType = 'ARate' AND active_flag = 1 AND WorkOrder = '" + EscapeSqlText(model.WorkOrder) + "'";

            // One INSERT writes five rows, one per InputType, sharing the work order and
            // timestamp; the rate values are placed without quotes, so they go in as numbers.
            string insertSql = string.Format(@"INSERT INTO daily_production_qty (WorkOrder,PlanQty,InputType,CreateTime,active_flag) VALUES 
                                                                ('{0}',{1},'ARate','{2}',1),
                                                                ('{3}',{4},'Fragement','{5}',1),
                                                                ('{6}',{7},'StringBack','{8}',1),
                                                                ('{9}',{10},'StackingBack','{11}',1),
                                                                ('{12}',{13},'OnceRate','{14}',1)", EscapeSqlText(model.WorkOrder), model.ARate, insertTime, EscapeSqlText(model.WorkOrder), model.Fragement, insertTime
                                                                , EscapeSqlText(model.WorkOrder), model.StringBack, insertTime, EscapeSqlText(model.WorkOrder), model.StackingBack, insertTime, EscapeSqlText(model.WorkOrder), model.OnceRate, insertTime);

            // 查询是否存在
            if (_assemblyStatusRepository.GetBySQL(verifySql).Count == 0)
            {
                // 插入数据
                if (_assemblyStatusRepository.ExecuteSql(insertSql) <= 0)
                {
                    return ("数据新增失败");
                }
            }
            else
            {
                // Five UPDATE statements run as one batch, each rewriting the value for one
                // InputType of this work order.
                string updateSql = $@"UPDATE daily_production_qty SET [PlanQty] = {model.ARate}, [CreateTime] = '{insertTime}' WHERE [WorkOrder] = '{EscapeSqlText(model.WorkOrder)}' AND [InputType] = 'ARate' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {model.Fragement}, [CreateTime] = '{insertTime}' WHERE [WorkOrder] = '{EscapeSqlText(model.WorkOrder)}' AND [InputType] = 'Fragement' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {model.StringBack}, [CreateTime] = '{insertTime}' WHERE [WorkOrder] = '{EscapeSqlText(model.WorkOrder)}' AND [InputType] = 'StringBack' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {model.StackingBack}, [CreateTime] = '{insertTime}' WHERE [WorkOrder] = '{EscapeSqlText(model.WorkOrder)}' AND [InputType] = 'StackingBack' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {model.OnceRate}, [CreateTime] = '{insertTime}' WHERE [WorkOrder] = '{EscapeSqlText(model.WorkOrder)}' AND [InputType] = 'OnceRate' AND [active_flag] = 1";

                // The batch must report at least 5 affected rows, one per type. If, for example,
                // the OnceRate row is missing, the count is 4 and the failure message is returned,
                // although the other four updates have already run.
                if (_assemblyStatusRepository.ExecuteSql(updateSql) < 5)
                {
                    return ("数据更新失败");
                }
            }

            return ("");

        }

        /// <summary>
        /// 新增更新 报工人数
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddOrEditInputNumber(InputNumberModel model)
        {
            DateTime insertTime = DateTime.Now;

            // Existence is judged by the OnDuty row for this date and shift; the OutDuty row is
            // assumed to exist alongside it.
            string verifySql = $"SELECT * FROM daily_production_qty WHERE InputType = 'OnDuty' AND active_flag = 1 AND PlanDate = '" + EscapeSqlText(model.StatisticsDate) + "' And ShiftType = '" + EscapeSqlText(model.Shift) + "'";

            // Both headcount rows are inserted in one statement with the same date, shift and
            // timestamp.
            string insertSql = string.Format(@"INSERT INTO daily_production_qty (PlanDate,PlanQty,InputType,CreateTime,active_flag,ShiftType) VALUES 
                                                                ('{0}',{1},'OnDuty','{2}',1,'{3}'),
                                                                ('{4}',{5},'OutDuty','{6}',1,'{7}')", EscapeSqlText(model.StatisticsDate), model.OnDuty, insertTime, EscapeSqlText(model.Shift), EscapeSqlText(model.StatisticsDate), model.OutDuty, insertTime, EscapeSqlText(model.Shift));

            // 查询是否存在
            if (_assemblyStatusRepository.GetBySQL(verifySql).Count == 0)
            {
                // 插入数据
                if (_assemblyStatusRepository.ExecuteSql(insertSql) <= 0)
                {
                    return ("数据新增失败");
                }
            }
            else
            {
                string updateSql = $@"UPDATE daily_production_qty SET [PlanQty] = {model.OnDuty}, [CreateTime] = '{insertTime}' WHERE [PlanDate] = '{EscapeSqlText(model.StatisticsDate)}' AND [InputType] = 'OnDuty' AND ShiftType = '{EscapeSqlText(model.Shift)}' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {model.OutDuty}, [CreateTime] = '{insertTime}' WHERE [PlanDate] = '{EscapeSqlText(model.StatisticsDate)}' AND [InputType] = 'OutDuty' AND ShiftType = '{EscapeSqlText(model.Shift)}' AND [active_flag] = 1";

                // The two-statement batch must report at least 2 affected rows; if only one of the
                // pair exists, the count is 1 and the failure message is returned after that
                // single update has already been applied.
                if (_assemblyStatusRepository.ExecuteSql(updateSql) < 2)
                {
                    return ("数据更新失败");
                }
            }

            return ("");

        }


    }
}
