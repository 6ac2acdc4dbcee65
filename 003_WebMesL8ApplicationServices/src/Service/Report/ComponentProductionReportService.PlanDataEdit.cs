/*
 * Keeps daily figures in the daily_production_qty table, one row per date (or work order, or
 * shift) and InputType, and hides rows by setting active_flag to 0 instead of deleting them.
 * AddOrEditConsumption checks all eight consumption values as numbers first, then either inserts
 * the whole set for a date or updates it in place. The delete methods each soft-delete one group
 * of InputTypes picked by work order, date or date plus shift. All SQL is built as text, so every
 * string value passes through EscapeSqlValue and every quantity through TryFormatSqlNumber before
 * it is spliced in.
 */
using System;
using System.Globalization;
using System.Linq;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Application.Services.Service.Report
{
    public partial class ComponentProductionReportService : IComponentProductionReportService
    {
        /// <summary>
        /// 新增或编辑消耗与经费
        /// </summary>
        public string AddOrEditConsumption(ConsumptionModel model)
        {
            // One timestamp is taken once so all eight rows written in this call share the same
            // CreateTime.
            DateTime dateTime = DateTime.Now;
            string statisticsDate = EscapeSqlValue(model.StatisticsDate);
            // The order of this array fixes which InputType each value is stored under: index 0 is
            // SglTgtCsm and index 7 is Gas, matching both the INSERT and the UPDATE below.
            object[] quantities = { model.SglTgtCsm, model.SglActCsm, model.ActCsm, model.NoLdCsm, model.PrdDevCsm, model.PubDevCsm, model.WkCsm, model.Gas };
            string[] qty = new string[quantities.Length];
            for (int i = 0; i < quantities.Length; i++)
            {
                // A single value that fails the check stops the method before any SQL runs, so a
                // date's set is never partly written by this step.
                if (!TryFormatSqlNumber(quantities[i], out qty[i]))
                    return "数据格式错误";
            }
            // Only the active SglTgtCsm row for the date is looked up. Its presence is taken to
            // mean the full set of eight already exists, which decides between insert and update.
            string strSql = "SELECT * FROM daily_production_qty WHERE InputType = 'SglTgtCsm' AND active_flag = 1 AND PlanDate = '" + statisticsDate + "'";
            string strInsertSql = string.Format(@"INSERT INTO daily_production_qty (PlanDate,PlanQty,InputType,CreateTime,active_flag) VALUES 
                                                                ('{0}',{1},'SglTgtCsm','{2}',1),
                                                                ('{3}',{4},'SglActCsm','{5}',1),
                                                                ('{6}',{7},'ActCsm','{8}',1),
                                                                ('{9}',{10},'NoLdCsm','{11}',1),
                                                                ('{12}',{13},'PrdDevCsm','{14}',1),
                                                                ('{15}',{16},'PubDevCsm','{17}',1),
                                                                ('{18}',{19},'WkCsm','{20}',1),
                                                                ('{21}',{22},'Gas','{23}',1)", statisticsDate, qty[0], dateTime,
                                                                                         statisticsDate, qty[1], dateTime,
                                                                                         statisticsDate, qty[2], dateTime,
                                                                                         statisticsDate, qty[3], dateTime,
                                                                                         statisticsDate, qty[4], dateTime,
                                                                                         statisticsDate, qty[5], dateTime,
                                                                                         statisticsDate, qty[6], dateTime,
                                                                                         statisticsDate, qty[7], dateTime
                                                                                         );
            // When no active marker row is found, all eight rows are inserted in one statement.
            if (_assemblyStatusRepository.GetBySQL(strSql).ToList().Count() == 0)
            {
                int num = _assemblyStatusRepository.ExecuteSql(strInsertSql);
                if (num <= 0)
                    return "数据新增失败";
            }
            else
            {
                // Each UPDATE touches only active rows of its own InputType for the date. An
                // InputType with no active row is left unchanged rather than created.
                string strUpdateSql = string.Format(@"UPDATE daily_production_qty SET [PlanQty] = {0}, [CreateTime] = '{1}' WHERE [PlanDate] = '{2}' AND [InputType] = 'SglTgtCsm' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {3}, [CreateTime] = '{4}' WHERE [PlanDate] = '{5}' AND [InputType] = 'SglActCsm' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {6}, [CreateTime] = '{7}' WHERE [PlanDate] = '{8}' AND [InputType] = 'ActCsm' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {9}, [CreateTime] = '{10}' WHERE [PlanDate] = '{11}' AND [InputType] = 'NoLdCsm' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {12}, [CreateTime] = '{13}' WHERE [PlanDate] = '{14}' AND [InputType] = 'PrdDevCsm' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {15}, [CreateTime] = '{16}' WHERE [PlanDate] = '{17}' AND [InputType] = 'PubDevCsm' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {18}, [CreateTime] = '{19}' WHERE [PlanDate] = '{20}' AND [InputType] = 'WkCsm' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {21}, [CreateTime] = '{22}' WHERE [PlanDate] = '{23}' AND [InputType] = 'Gas' AND [active_flag] = 1",
                                                    qty[0], dateTime, statisticsDate,
                                                    qty[1], dateTime, statisticsDate,
                                                    qty[2], dateTime, statisticsDate,
                                                    qty[3], dateTime, statisticsDate,
                                                    qty[4], dateTime, statisticsDate,
                                                    qty[5], dateTime, statisticsDate,
                                                    qty[6], dateTime, statisticsDate,
                                                    qty[7], dateTime, statisticsDate
                    );
                int num = _assemblyStatusRepository.ExecuteSql(strUpdateSql);
                if (num < 2)
                    return "数据更新失败";
            }
            return "";
        }

        /// <summary>
        /// 删除日投入产出率
        /// </summary>
        public string DeleteInputRate(string WorkOrder)
        {
            // Rate rows are chosen by work order alone, so every date's ARate, Fragement,
            // StringBack, StackingBack and OnceRate rows for that order are deactivated together.
            string strSql = @"UPDATE daily_production_qty SET active_flag = 0 WHERE WorkOrder = '" + EscapeSqlValue(WorkOrder) + "' AND InputType IN ('ARate','Fragement','StringBack','StackingBack','OnceRate')";

            // A count of zero or less is reported as a failure, which includes a work order that
            // had no active rate rows.
            int num = _assemblyStatusRepository.ExecuteSql(strSql);
            if (num <= 0)
                return "删除失败";
            return "";
        }
        /// <summary>
        /// 删除日投入人数
        /// </summary>
        public string DeleteInputNumber(string datetime, string shift)
        {
            // The parsed value is only used to reject text that is not a date. The original
            // string, escaped, is what gets compared with PlanDate.
            if (!DateTime.TryParse(datetime, out DateTime _datetime))
                return "日期格式错误";
            // Both OnDuty and OutDuty rows for the date and shift are deactivated together.
            string strSql = @"UPDATE daily_production_qty SET active_flag = 0 WHERE PlanDate = '" + EscapeSqlValue(datetime) + "' AND ShiftType = '"+ EscapeSqlValue(shift) + "' AND InputType IN ('OnDuty','OutDuty')";

            int num = _assemblyStatusRepository.ExecuteSql(strSql);
            if (num <= 0)
                return "删除失败";
            return "";
        }

        /// <summary>
        /// 删除消耗与经费
        /// </summary>
        public string DeleteConsumption(string datetime)
        {
            if (!DateTime.TryParse(datetime, out DateTime _datetime))
                return "日期格式错误";
            // The list names the same eight InputTypes that AddOrEditConsumption writes, so a
            // date's whole consumption set is withdrawn at once.
            string strSql = @"UPDATE daily_production_qty SET active_flag = 0 WHERE PlanDate = '" + EscapeSqlValue(datetime) + "' AND InputType IN ('SglTgtCsm','SglActCsm','ActCsm','NoLdCsm','PrdDevCsm','PubDevCsm','WkCsm','Gas')";

            int num = _assemblyStatusRepository.ExecuteSql(strSql);
            if (num <= 0)
                return "删除失败";
            return "";
        }

        /// <summary>
        /// Formats with the invariant culture and trims the result, then accepts it only if it
        /// parses as a decimal. A null value gives an empty string and fails, as does "1,234"
        /// because thousands separators are not allowed. "12.5" and "1.5e3" pass, and their text is
        /// used in the SQL exactly as it stands.
        /// </summary>
        private static bool TryFormatSqlNumber(object value, out string text)
        {
            text = (Convert.ToString(value, CultureInfo.InvariantCulture) ?? "").Trim();
            return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        }
    }
}
