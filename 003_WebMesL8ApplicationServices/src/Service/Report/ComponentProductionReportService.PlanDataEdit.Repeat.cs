/*
 * Stores and soft-deletes per-date energy figures, per-work-order rate entries and per-shift
 * attendance entries as rows in daily_production_qty, each tagged by an InputType code. Every
 * method builds raw SQL text and runs it through _assemblyStatusRepository. Text values pass
 * through EscapeSqlText and numbers through SqlNumber before being spliced in. An empty string
 * means success, and a short message is returned on failure. Deletes only clear active_flag, so
 * every lookup and update filters on active_flag = 1.
 */
using Apewer;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System;
using System.Globalization;
using System.Net.Sockets;
using WebMes_L8.Application.ClassStruct;
using WebMes_L8.Application.DTO.Base;
using WebMes_L8.Application.Helper.DateHelper;
using WebMes_L8.Application.Resources;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Core.MCode;
using WebMes_L8.Core.Process.MCode;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.ViewModel.DTO;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IProcess;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Report
{
    public partial class ComponentProductionReportService : IComponentProductionReportService
    {
        //插入 or 更新单班、实际、定额、空模、生产设备、公共设备、外电
        public string AddOrEditConsumption(ConsumptionModel model)
        {
            // One timestamp is taken once so that all eight inserted or updated rows carry the
            // same CreateTime.
            DateTime dateTime = DateTime.Now;
            // The date is only quote-escaped here and is not parsed, unlike in the delete methods,
            // so it is written into PlanDate exactly as the caller supplied it.
            string statisticsDate = EscapeSqlText(model.StatisticsDate);
            string sql = "SELECT * FROM daily_production_qty WHERE InputType = 'SglTgtCsm' AND active_flag = 1 AND PlanDate = '" + statisticsDate + "'";
            string sql1 = $@"INSERT INTO daily_production_qty (PlanDate,PlanQty,InputType,CreateTime,active_flag) VALUES 
                                                                ('{statisticsDate}',{SqlNumber(model.SglTgtCsm)},'SglTgtCsm','{dateTime}',1),
                                                                ('{statisticsDate}',{SqlNumber(model.SglActCsm)},'SglActCsm','{dateTime}',1),
                                                                ('{statisticsDate}',{SqlNumber(model.ActCsm)},'ActCsm','{dateTime}',1),
                                                                ('{statisticsDate}',{SqlNumber(model.NoLdCsm)},'NoLdCsm','{dateTime}',1),
                                                                ('{statisticsDate}',{SqlNumber(model.PrdDevCsm)},'PrdDevCsm','{dateTime}',1),
                                                                ('{statisticsDate}',{SqlNumber(model.PubDevCsm)},'PubDevCsm','{dateTime}',1),
                                                                ('{statisticsDate}',{SqlNumber(model.WkCsm)},'WkCsm','{dateTime}',1),
                                                                ('{statisticsDate}',{SqlNumber(model.Gas)},'Gas','{dateTime}',1)";
            // Only the SglTgtCsm row is probed, and its presence is taken to mean the date already
            // has its active set of consumption rows. That decides between inserting all eight
            // rows and updating them.
            if (_assemblyStatusRepository.GetBySQL(sql).Count == 0)
            {
                // The eight rows go in as one multi-row INSERT, and a result of zero or less
                // affected rows is reported as an insert failure.
                if (_assemblyStatusRepository.ExecuteSql(sql1) <= 0) return "数据新增失败";
            }
            else
            {
                // The eight UPDATE statements are sent as one batch, each matching a single
                // InputType on the same PlanDate among active rows only.
                string sql2 = $@"UPDATE daily_production_qty SET [PlanQty] = {SqlNumber(model.SglTgtCsm)}, [CreateTime] = '{dateTime}' WHERE [PlanDate] = '{statisticsDate}' AND [InputType] = 'SglTgtCsm' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {SqlNumber(model.SglActCsm)}, [CreateTime] = '{dateTime}' WHERE [PlanDate] = '{statisticsDate}' AND [InputType] = 'SglActCsm' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {SqlNumber(model.ActCsm)}, [CreateTime] = '{dateTime}' WHERE [PlanDate] = '{statisticsDate}' AND [InputType] = 'ActCsm' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {SqlNumber(model.NoLdCsm)}, [CreateTime] = '{dateTime}' WHERE [PlanDate] = '{statisticsDate}' AND [InputType] = 'NoLdCsm' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {SqlNumber(model.PrdDevCsm)}, [CreateTime] = '{dateTime}' WHERE [PlanDate] = '{statisticsDate}' AND [InputType] = 'PrdDevCsm' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {SqlNumber(model.PubDevCsm)}, [CreateTime] = '{dateTime}' WHERE [PlanDate] = '{statisticsDate}' AND [InputType] = 'PubDevCsm' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {SqlNumber(model.WkCsm)}, [CreateTime] = '{dateTime}' WHERE [PlanDate] = '{statisticsDate}' AND [InputType] = 'WkCsm' AND [active_flag] = 1
                                 UPDATE daily_production_qty SET [PlanQty] = {SqlNumber(model.Gas)}, [CreateTime] = '{dateTime}' WHERE [PlanDate] = '{statisticsDate}' AND [InputType] = 'Gas' AND [active_flag] = 1";
                if (_assemblyStatusRepository.ExecuteSql(sql2) < 2) return "数据更新失败";
            }
            return "";
        }

        //删除合格率内容
        public string DeleteInputRate(string WorkOrder)
        {
            // Soft-deletes the five rate InputTypes for the work order. If no active row matches,
            // zero rows are affected and a failure message is returned.
            string sql = "UPDATE daily_production_qty SET active_flag = 0 WHERE WorkOrder = '" + EscapeSqlText(WorkOrder) + "' AND InputType IN ('ARate','Fragement','StringBack','StackingBack','OnceRate')";
            if(_assemblyStatusRepository.ExecuteSql(sql) <= 0) return "删除失败";
            return "";
        }

        public string DeleteInputNumber(string datetime,string shift)
        {
            // Rejects text that DateTime.TryParse cannot read before any SQL is built. The
            // original string, not the parsed value, is still what gets compared with PlanDate.
            if (!DateTime.TryParse(datetime, out _)) return "日期格式错误";
            string sql = "UPDATE daily_production_qty SET active_flag = 0 WHERE PlanDate = '" + EscapeSqlText(datetime) + "' AND ShiftType = '" + EscapeSqlText(shift) + "' AND InputType IN ('OnDuty','OutDuty')";
            if (_assemblyStatusRepository.ExecuteSql(sql) <= 0) return "删除失败";
            return "";
        }
        /// <summary>
        /// Deactivates the same eight InputTypes that AddOrEditConsumption writes for the given
        /// date, after the same date-format check. A later AddOrEditConsumption call for that date
        /// then finds no active row and inserts afresh.
        /// </summary>
        public string DeleteConsumption(string datetime)
        {
            if (!DateTime.TryParse(datetime, out _)) return "日期格式错误";
            string sql = "UPDATE daily_production_qty SET active_flag = 0 WHERE PlanDate = '" + EscapeSqlText(datetime) + "' AND InputType IN ('SglTgtCsm','SglActCsm','ActCsm','NoLdCsm','PrdDevCsm','PubDevCsm','WkCsm','Gas')";
            if (_assemblyStatusRepository.ExecuteSql(sql) <= 0) return "删除失败";
            return "";
        }

        /// <summary>
        /// Doubles every single quote so the text stays inside a SQL string literal, e.g. O'Neil
        /// becomes O''Neil. A null value becomes an empty string through Convert.ToString.
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Renders a value as a SQL numeric literal that is independent of the server's culture, so
        /// 1.5 is always written with a dot.
        /// </summary>
        private static string SqlNumber(object value)
        {
            // A null value becomes the SQL keyword NULL rather than an empty slot, which keeps the
            // INSERT and UPDATE text well formed.
            if (value == null) return "NULL";
            // A value that cannot convert to decimal throws here, so the calling method fails
            // before any SQL is run.
            return Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
    }
}
