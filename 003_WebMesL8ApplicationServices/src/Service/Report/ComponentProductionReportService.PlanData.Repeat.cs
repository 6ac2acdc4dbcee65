/*
 * Reads and writes production report data in SQL Server tables: the image history of a serial
 * number, shift times, fragment loss records, and the manual entries kept in daily_production_qty
 * (plans, rates, staffing, consumption). Each statement is built as a string with text values
 * passed through EscapeSqlValue. Each runs through _assemblyStatusRepository except the image
 * query, which opens its own client from Config.MesMain(). daily_production_qty holds many kinds
 * of entry in one table, told apart by InputType, with active_flag = 1 marking live rows. The Get
 * methods pivot those types into columns, and the AddOrEdit methods look for an existing row
 * before choosing insert or update. Write methods return an empty string on success and a message
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.IO;
using Newtonsoft.Json.Linq;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Application.Services.IService.IReport;
using Newtonsoft.Json;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using File = System.IO.File;
using System.Data;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.Service.QualityBoard;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Domain.ViewModel;
using Apewer.Source;
using NPOI.SS.Formula.Functions;

namespace WebMes_L8.Application.Services.Service.Report
{
    public partial class ComponentProductionReportService : IComponentProductionReportService
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. A'B
        /// becomes A''B. Values go through Convert.ToString first, so numbers and dates are
        /// embedded in their string form.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            return Convert.ToString(value)?.Replace("'", "''");
        }

        #region 封装图片查询
        /// <summary>
        /// Returns null for an empty serial number. Otherwise it returns the station visits in
        /// el_hist for that serial, oldest first, each with an image_url filled in where one could
        /// be resolved.
        /// </summary>
        public ImageRecord[] QueryAllImage(string serial_nbr)
        {
            if (serial_nbr.IsEmpty()) return null;

            // Style 120 renders the visit time as yyyy-mm-dd hh:mi:ss, exactly 19 characters. The
            // process description joins through the workstation's process_code, not the history
            // row's own. Both joins are left joins, so visits at unknown stations still come back
            // with null names.
            string Sql = @"
select
    h.serial_nbr,
    h.wks_id, w.wks_desc, convert(nvarchar(19), h.wks_visit_date, 120) as visit_date,
    h.process_code, p.descriptions as process_desc,
    h.el_grade,
    h.el_path as image_path
from mes_level2_iface.dbo.el_hist h
left join mes_main.dbo.config_workstation w on h.wks_id = w.wks_id
left join mes_main.dbo.df_processes p on w.process_code = p.process_code
where h.serial_nbr = '" + EscapeSqlValue(serial_nbr) + @"'
order by h.wks_visit_date
";
            // The client is disposed when the using block ends, which is after every URL has been
            // filled in and the list returned.
            using (SqlClient _sql = Config.MesMain())
            {
                var list = _sql.Query<ImageRecord>(Sql);
                foreach (var img in list)
                {
                    // Rows without an image path get no URL lookup.
                    if (img.image_path.NotEmpty())
                    {
                        // A failure on one image is logged and swallowed, so the remaining rows
                        // are still processed and the list is still returned; that row's image_url
                        // is simply not set here.
                        try
                        {
                            img.image_url = StorageService.GetImageHttpUrl(img.process_code, img.image_path);
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError(ex, "GetImageHttpUrl 失败: process_code={0}, image_path={1}",
                                img.process_code, img.image_path);
                        }
                    }
                }
                return list;
            }
        }
        #endregion

        #region 查询UL证书列表
        /// <summary>
        /// Runs the SQL produced by QuerySql2 for the serial and hands back the repository result
        /// unchanged.
        /// </summary>
        public object GetSerialData(string serialnum)
        {

            var sql = QuerySql2(serialnum);
            var retObj = _assemblyStatusRepository.GetBySQL(sql);
            return retObj;
        }
        /// <summary>
        /// Returns shift_time of the active shift with the given type, or null from FirstOrDefault
        /// when no active row matches.
        /// </summary>
        public object GetShiftTime(string shiftType)
        {
            string sql = $@"select shift_time from mes_main.dbo.df_shift_type where active_flag = 1 and shift_type = '{EscapeSqlValue(shiftType)}'";
            var time = _assemblyStatusRepository.GetBySQL(sql).FirstOrDefault();
            return time;
        }
        #endregion

        #region 碎片工序NPPK工时

        /// <summary>
        /// Upserts a fragment record keyed by Id. When no row has that Id, a new row is inserted;
        /// otherwise the existing row is updated with the same fields as EditFragmentDataJX. A
        /// result of zero or less from ExecuteSql is returned as a failure message, and success as
        /// an empty string.
        /// </summary>
        public string AddFragmentDataJX(AddFragmentModel model)
        {
            // Taken once and written as CreateTime only on insert; the update path leaves
            // CreateTime, AreaCode, ShiftType and ProductionLine as they were.
            DateTime now = DateTime.Now;
            string searchSql = string.Format(@"SELECT * FROM mes_main.dbo.FragmentRecord WHERE Id = {0}", model.Id);
            // The INSERT has no column list, so its 17 values must follow the table's column order
            // exactly. Values 13 to 16 are PickingQuantity, InputQuantity, ArtificialLoss and
            // Yield, in that order. Adding or reordering a column in FragmentRecord changes what
            // this statement writes or makes it fail.
            string addSql = string.Format(@"
            INSERT INTO mes_main.dbo.FragmentRecord
                        VALUES (
                        '{0}', --StatisticsDate
                        '{1}', --AreaCode
                        {2}, --ShiftType
                        {3}, --MaterialLoss
                        {4}, --MachineLoss
                        {5}, --StringLoss
                        {6}, --LaminatedCapacity
                        {7}, --CellCost
                        {8}, --FoldLoss
                        {9}, --FragmentRate
                        {10}, --TargetRate
                        '{11}',  --CreateTime
                        '{12}', --ProductionLine
                        {13},
                        {14},
                        {15},
                        {16}
                        )", EscapeSqlValue(model.StatisticsDate), EscapeSqlValue(model.AreaCode), model.ShiftType, model.MaterialLoss, model.MachineLoss, model.StringLoss,
              model.LaminatedCapacity, model.CellCost, model.FoldLoss, model.FragmentRate, model.TargetRate, now, EscapeSqlValue(model.LineId), model.PickingQuantity, model.InputQuantity, model.ArtificialLoss, model.Yield);
            // Both statements are built before this lookup, but only one of them runs, chosen by
            // whether the Id already exists.
            var retObj = _assemblyStatusRepository.GetBySQL(searchSql);
            if (retObj.Count == 0)
            {
                if (_assemblyStatusRepository.ExecuteSql(addSql) <= 0)
                {
                    return " 数据新增失败";
                }

            }
            else
            {
                // Same statement as in EditFragmentDataJX; a change to one should be mirrored in
                // the other.
                var upSql = string.Format(@"
            update mes_main.dbo.FragmentRecord
                        set StatisticsDate = '{0}',
                        MaterialLoss ={1}, --MaterialLoss
                        MachineLoss = {2}, --MachineLoss
                        StringLoss = {3}, --StringLoss
                        LaminatedCapacity = {4}, --LaminatedCapacity
                        CellCost = {5}, --CellCost
                        FoldLoss = {6}, --FoldLoss
                        FragmentRate = {7}, --FragmentRate
                        TargetRate = {8}, --TargetRate
                        PickingQuantity = {9},
                        InputQuantity = {10},
                        ArtificialLoss = {11},
                        Yield = {12}
                        where Id = {13}", EscapeSqlValue(model.StatisticsDate), model.MaterialLoss, model.MachineLoss, model.StringLoss,
                  model.LaminatedCapacity, model.CellCost, model.FoldLoss, model.FragmentRate, model.TargetRate, model.PickingQuantity, model.InputQuantity, model.ArtificialLoss, model.Yield, model.Id);
                if (_assemblyStatusRepository.ExecuteSql(upSql) <= 0)
                {
                    return " 数据修改失败";
                }
            }
            return "";
        }
        /// <summary>
        /// Updates only the row whose Id matches. An Id with no row gives a result of zero, which
        /// is reported as a failure message rather than falling back to an insert.
        /// </summary>
        public string EditFragmentDataJX(AddFragmentModel model)
        {
            var upSql = string.Format(@"
            update mes_main.dbo.FragmentRecord
                        set StatisticsDate = '{0}',
                        MaterialLoss ={1}, --MaterialLoss
                        MachineLoss = {2}, --MachineLoss
                        StringLoss = {3}, --StringLoss
                        LaminatedCapacity = {4}, --LaminatedCapacity
                        CellCost = {5}, --CellCost
                        FoldLoss = {6}, --FoldLoss
                        FragmentRate = {7}, --FragmentRate
                        TargetRate = {8}, --TargetRate
                        PickingQuantity = {9},
                        InputQuantity = {10},
                        ArtificialLoss = {11},
                        Yield = {12}
                        where Id = {13}", EscapeSqlValue(model.StatisticsDate), model.MaterialLoss, model.MachineLoss, model.StringLoss,
                  model.LaminatedCapacity, model.CellCost, model.FoldLoss, model.FragmentRate, model.TargetRate, model.PickingQuantity, model.InputQuantity, model.ArtificialLoss, model.Yield, model.Id);
            if (_assemblyStatusRepository.ExecuteSql(upSql) <= 0)
            {
                return " 数据修改失败";
            }
            return "";
        }
        /// <summary>
        /// Lists all fragment records for one area and production line, adding the area and shift
        /// names. Left joins keep records whose area or shift has no active entry, with that name
        /// null.
        /// </summary>
        public List<object> GetFragmentData(string areaCode, string lineId)
        {
            string sql = @"
SELECT a.*, 
	   b.descriptions AreaName,
	   c.descriptions ShiftName
FROM mes_main.dbo.FragmentRecord a
     left join mes_main.dbo.df_areas b on a.AreaCode = b.area_code and b.active_flag = 1
	 left join mes_main.dbo.df_shift_type c on a.ShiftType = c.shift_type and c.active_flag = 1
where a.AreaCode = '" + EscapeSqlValue(areaCode) + @"'
      and a.ProductionLine = '" + EscapeSqlValue(lineId) + "'";
            var retObj = _assemblyStatusRepository.GetBySQL(sql).ToList();
            return retObj;

        }
        /// <summary>
        /// Deletes by Id; an Id that matches nothing returns the failure message.
        /// </summary>
        public string DeleteFragmentData(int Id)
        {
            string sql = string.Format(@"DELETE FROM mes_main.dbo.FragmentRecord WHERE Id = {0}", Id);
            if (_assemblyStatusRepository.ExecuteSql(sql) <= 0)
            {
                return "数据删除失败";
            }
            return "";
        }
        #endregion

        #region 产量录入

        /// <summary>
        /// Each filter is added only when its argument is non-empty, so all-empty arguments return
        /// every active Investment row. The where 1 = 1 lets every added clause start with " and".
        /// For example, with only Shift given, the condition becomes where 1 = 1 and ShiftType =
        /// '...' AND InputType = 'Investment' AND active_flag = 1.
        /// </summary>
        public List<object> GetDailyProductionPlanData(string MonthBegin, string MonthEnd, string WorkOrder, string PowerGrade, string Shift)
        {
            string wheresql = string.Empty;
            if (MonthBegin.NotEmpty())
            {
                wheresql += " and PlanDate >= '" + EscapeSqlValue(MonthBegin) + "'";
            }
            if (MonthEnd.NotEmpty())
            {
                wheresql += " and PlanDate <= '" + EscapeSqlValue(MonthEnd) + "'";
            }
            if (WorkOrder.NotEmpty())
            {
                wheresql += " and WorkOrder = '" + EscapeSqlValue(WorkOrder) + "'";
            }
            if (PowerGrade.NotEmpty())
            {
                wheresql += " and PowerGrade ='" + EscapeSqlValue(PowerGrade) + "'";
            }
            if (Shift.NotEmpty())
            {
                wheresql += " and ShiftType = '" + EscapeSqlValue(Shift) + "'";
            }
            // PlanQty is cast to int for the sum, so a value that does not convert makes SQL
            // Server raise an error for the whole query. Because Id and PlanQty are also in the
            // GROUP BY, rows with different Ids are never merged.
            string sql = @"select Id,PlanDate,WorkOrder,PowerGrade,SUM(CAST(PlanQty AS int)) AS PlanQty 
                        from mes_main.dbo.daily_production_qty where 1 = 1 " + wheresql + @" AND InputType = 'Investment' AND active_flag = 1
                        GROUP BY Id,PlanDate,WorkOrder,PowerGrade,PlanQty";

            var retObj = _assemblyStatusRepository.GetBySQL(sql).ToList();
            return retObj;
        }
        /// <summary>
        /// Same filtering and grouping as the production plan query but for Packing rows, without
        /// work order or power grade filters. WorkOrder and PowerGrade still come back, but rows
        /// written by AddOrEditDailyPackingPlanData never set them.
        /// </summary>
        public List<object> GetDailyPackingPlanData(string MonthBegin, string MonthEnd, string Shift)
        {
            string wheresql = string.Empty;
            if (MonthBegin.NotEmpty())
            {
                wheresql += " and PlanDate >= '" + EscapeSqlValue(MonthBegin) + "'";
            }
            if (MonthEnd.NotEmpty())
            {
                wheresql += " and PlanDate <= '" + EscapeSqlValue(MonthEnd) + "'";
            }
            if (Shift.NotEmpty())
            {
                wheresql += " and ShiftType = '" + EscapeSqlValue(Shift) + "'";
            }
            string sql = @"select Id,PlanDate,WorkOrder,PowerGrade,SUM(CAST(PlanQty AS int)) AS PlanQty 
                        from mes_main.dbo.daily_production_qty where 1 = 1 " + wheresql + @" AND InputType = 'Packing' AND active_flag = 1
                        GROUP BY Id,PlanDate,WorkOrder,PowerGrade,PlanQty";

            var retObj = _assemblyStatusRepository.GetBySQL(sql).ToList();
            return retObj;
        }
        /// <summary>
        /// Pivots the five rate types into one row per work order. Each column sums PlanQty for its
        /// type, so a type with no row shows 0. The result is then sorted by WorkOrder descending
        /// in memory.
        /// </summary>
        public List<object> GetInputRate()
        {
            string sql = @"SELECT WorkOrder,
                               SUM(CASE WHEN InputType = 'ARate' THEN PlanQty ELSE 0 END) AS ARate,
                               SUM(CASE WHEN InputType = 'Fragement' THEN PlanQty ELSE 0 END) AS Fragement,
                               SUM(CASE WHEN InputType = 'StringBack' THEN PlanQty ELSE 0 END) AS StringBack,
                               SUM(CASE WHEN InputType = 'StackingBack' THEN PlanQty ELSE 0 END) AS StackingBack,
                               SUM(CASE WHEN InputType = 'OnceRate' THEN PlanQty ELSE 0 END) AS OnceRate
                        FROM daily_production_qty 
                        WHERE InputType IN ('ARate','Fragement','StringBack','StackingBack','OnceRate') AND active_flag = 1
                        GROUP BY WorkOrder ";
            // The sort reads the WorkOrder member of each returned item, so the column must keep
            // that name.
            var retObj = _assemblyStatusRepository.GetBySQL(sql).OrderByDescending(x => x.WorkOrder).ToList();
            return retObj;
        }
        /// <summary>
        /// One row per date and shift with the OnDuty and OutDuty totals. PlanDate is aliased
        /// StatisticsDate, which the in-memory sort below relies on.
        /// </summary>
        public List<object> GetInputNumber()
        {
            string sql = @"SELECT PlanDate as StatisticsDate,
                                ShiftType,
                                SUM(CASE WHEN InputType = 'OnDuty' THEN PlanQty ELSE 0 END) AS OnDuty,
                                SUM(CASE WHEN InputType = 'OutDuty' THEN PlanQty ELSE 0 END) AS OutDuty
                        FROM daily_production_qty 
                        WHERE InputType IN ('OnDuty','OutDuty') AND active_flag = 1
                        GROUP BY PlanDate,ShiftType ";
            var retObj = _assemblyStatusRepository.GetBySQL(sql).OrderByDescending(x => x.StatisticsDate).ToList();
            return retObj;
        }
        /// <summary>
        /// Pivots eight consumption types into one row per PlanDate, newest first, with missing
        /// types summing to 0. ShiftType is not grouped, so all shifts of a day are added together.
        /// </summary>
        public List<object> GetConsumption()
        {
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
            var retObj = _assemblyStatusRepository.GetBySQL(sql).OrderByDescending(x => x.StatisticsDate).ToList();
            return retObj;
        }
        /// <summary>
        /// Keyed on PlanDate and Shift for Investment rows. If no active row exists, one is
        /// inserted. Otherwise every active row with that date and shift is overwritten with the
        /// new work order, power grade and quantity, so a date and shift hold one plan whatever
        /// work order is sent.
        /// </summary>
        public string AddOrEditDailyProductionPlanData(DailyProductionPlanModel model)
        {
            DateTime now = DateTime.Now;
            string sql = @"SELECT * FROM [mes_main].[dbo].[daily_production_qty] WHERE PlanDate = '" + EscapeSqlValue(model.PlanDate) + "' AND InputType = 'Investment' AND ShiftType = '" + EscapeSqlValue(model.Shift) + "' AND active_flag = 1";
            // PlanQty is written as a quoted literal, the same way it is compared on update; the
            // read queries cast it back to int.
            string addSql = string.Format(@"INSERT INTO mes_main.dbo.daily_production_qty (PlanDate,WorkOrder,PowerGrade,PlanQty,ShiftType,InputType,CreateTime,active_flag) 
                        VALUES ('{0}','{1}','{2}','{3}','{4}','Investment','{5}',1)", EscapeSqlValue(model.PlanDate), EscapeSqlValue(model.WorkOrder), EscapeSqlValue(model.PowerGrade), EscapeSqlValue(model.PlanQty), EscapeSqlValue(model.Shift), now);
            var retObj = _assemblyStatusRepository.GetBySQL(sql);
            if (retObj.Count == 0)
            {
                if (_assemblyStatusRepository.ExecuteSql(addSql) <= 0)
                {
                    return "数据新增失败";
                }
            }
            else
            {
                // CreateTime is reset to now on update as well, so it records the last write
                // rather than the first.
                string updateSql = string.Format(@"UPDATE [mes_main].[dbo].[daily_production_qty] SET 
                        [WorkOrder] = '{0}', [PowerGrade] = '{1}', [PlanQty] = '{2}' ,[CreateTime] = '{3}'
                        WHERE PlanDate = '{4}' AND InputType = 'Investment' AND ShiftType = '{5}' AND active_flag = 1", EscapeSqlValue(model.WorkOrder), EscapeSqlValue(model.PowerGrade), EscapeSqlValue(model.PlanQty), now, EscapeSqlValue(model.PlanDate), EscapeSqlValue(model.Shift));
                if (_assemblyStatusRepository.ExecuteSql(updateSql) <= 0)
                {
                    return "数据更新失败";
                }
            }
            return "";
        }
        /// <summary>
        /// Same upsert as the production plan but for Packing rows, which store only date, shift
        /// and quantity.
        /// </summary>
        public string AddOrEditDailyPackingPlanData(DailyPackingPlanModel model)
        {
            DateTime now = DateTime.Now;
            string sql = @"SELECT * FROM [mes_main].[dbo].[daily_production_qty] WHERE PlanDate = '" + EscapeSqlValue(model.PlanDate) + "' AND InputType = 'Packing' AND ShiftType = '" + EscapeSqlValue(model.Shift) + "' AND active_flag = 1";
            string addSql = string.Format(@"INSERT INTO mes_main.dbo.daily_production_qty (PlanDate,PlanQty,ShiftType,InputType,CreateTime,active_flag) 
                        VALUES ('{0}','{1}','{2}','Packing','{3}',1)", EscapeSqlValue(model.PlanDate), EscapeSqlValue(model.PlanQty), EscapeSqlValue(model.Shift), now);
            var retObj = _assemblyStatusRepository.GetBySQL(sql);
            if (retObj.Count == 0)
            {
                if (_assemblyStatusRepository.ExecuteSql(addSql) <= 0)
                {
                    return "数据新增失败";
                }
            }
            else
            {
                string updateSql = string.Format(@"UPDATE [mes_main].[dbo].[daily_production_qty] SET 
                        [PlanQty] = '{0}',[CreateTime] = '{1}' 
                        WHERE PlanDate = '{2}' AND InputType = 'Packing' AND ShiftType = '{3}' AND active_flag = 1", EscapeSqlValue(model.PlanQty), now, EscapeSqlValue(model.PlanDate), EscapeSqlValue(model.Shift));
                if (_assemblyStatusRepository.ExecuteSql(updateSql) <= 0)
                {
                    return "数据更新失败";
                }
            }
            return "";
        }
        /// <summary>
        /// Stores five values per work order as five rows with different InputType. Existence is
        /// checked only on the ARate row, so when it exists the other four are updated rather than
        /// inserted.
        /// </summary>
        public string AddOrEditInputRate(InputRateModel model)
        {
            DateTime now = DateTime.Now;
            string workOrder = EscapeSqlValue(model.WorkOrder);
            string searchSql = @"SELECT * FROM daily_production_qty WHERE InputType = 'ARate' AND active_flag = 1 AND WorkOrder = '" + workOrder + "'";
            // All five rows go in one multi-row INSERT. The rate values are numbers placed
            // unquoted, while the work order and time are quoted.
            string addSql = string.Format(@"INSERT INTO daily_production_qty (WorkOrder,PlanQty,InputType,CreateTime,active_flag) VALUES 
                                                                ('{0}',{1},'ARate','{2}',1),
                                                                ('{3}',{4},'Fragement','{5}',1),
                                                                ('{6}',{7},'StringBack','{8}',1),
                                                                ('{9}',{10},'StackingBack','{11}',1),
                                                                ('{12}',{13},'OnceRate','{14}',1)", workOrder, model.ARate, now, workOrder,model.Fragement,now,workOrder,model.StringBack,now,workOrder,model.StackingBack,now,workOrder,model.OnceRate,now);
            var retObj = _assemblyStatusRepository.GetBySQL(searchSql);
            if (retObj.Count == 0)
            {
                if (_assemblyStatusRepository.ExecuteSql(addSql) <= 0)
                {
                    return "数据新增失败";
                }
            }
            else
            {
                // Five updates are sent as one batch, each expected to touch one row.
                string updateSql = string.Format(@"UPDATE daily_production_qty SET [PlanQty] = {0}, [CreateTime] = '{1}' WHERE [WorkOrder] = '{2}' AND [InputType] = 'ARate' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {3}, [CreateTime] = '{4}' WHERE [WorkOrder] = '{5}' AND [InputType] = 'Fragement' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {6}, [CreateTime] = '{7}' WHERE [WorkOrder] = '{8}' AND [InputType] = 'StringBack' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {9}, [CreateTime] = '{10}' WHERE [WorkOrder] = '{11}' AND [InputType] = 'StackingBack' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {12}, [CreateTime] = '{13}' WHERE [WorkOrder] = '{14}' AND [InputType] = 'OnceRate' AND [active_flag] = 1", model.ARate, now, workOrder,model.Fragement,now,workOrder,model.StringBack,now,workOrder,model.StackingBack,now,workOrder,model.OnceRate,now,workOrder);
                // A result below 5, e.g. when only four of the type rows exist for the work order,
                // is reported as a failure.
                if (_assemblyStatusRepository.ExecuteSql(updateSql) < 5)
                {
                    return "数据更新失败";
                }
            }
            return "";
        }
        /// <summary>
        /// Same pattern for staffing, with OnDuty and OutDuty rows per date and shift. Only the
        /// OnDuty row is checked to decide between insert and update.
        /// </summary>
        public string AddOrEditInputNumber(InputNumberModel model)
        {
            DateTime now = DateTime.Now;
            string statisticsDate = EscapeSqlValue(model.StatisticsDate);
            string shift = EscapeSqlValue(model.Shift);
            string searchSql = @"SELECT * FROM daily_production_qty WHERE InputType = 'OnDuty' AND active_flag = 1 AND PlanDate = '" + statisticsDate + "' And ShiftType = '"+shift+"'";
            // Both rows are written by one INSERT with the same date, shift and time.
            string addSql = string.Format(@"INSERT INTO daily_production_qty (PlanDate,PlanQty,InputType,CreateTime,active_flag,ShiftType) VALUES 
                                                                ('{0}',{1},'OnDuty','{2}',1,'{3}'),
                                                                ('{4}',{5},'OutDuty','{6}',1,'{7}')",statisticsDate,model.OnDuty,now,shift,statisticsDate,model.OutDuty,now,shift);
            var retObj = _assemblyStatusRepository.GetBySQL(searchSql);
            if (retObj.Count == 0)
            {
                if (_assemblyStatusRepository.ExecuteSql(addSql) <= 0)
                {
                    return "数据新增失败";
                }
            }
            else
            {
                string updateSql = string.Format(@"UPDATE daily_production_qty SET [PlanQty] = {0}, [CreateTime] = '{1}' WHERE [PlanDate] = '{2}' AND [InputType] = 'OnDuty' AND ShiftType = '{3}' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {4}, [CreateTime] = '{5}' WHERE [PlanDate] = '{6}' AND [InputType] = 'OutDuty' AND ShiftType = '{7}' AND [active_flag] = 1",model.OnDuty,now,statisticsDate,shift,model.OutDuty,now,statisticsDate,shift);
                // Two updates run in one batch, so a result below 2 means at least one of the rows
                // was missing and is reported as a failure.
                if (_assemblyStatusRepository.ExecuteSql(updateSql) < 2)
                {
                    return "数据更新失败";
                }
            }
            return "";
        }
        #endregion
    }
}
