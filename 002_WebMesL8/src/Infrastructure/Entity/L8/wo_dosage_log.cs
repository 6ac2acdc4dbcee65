/*
 * Maps wo_dosage_log in mes_main, with one row each time a work order's quantities are increased.
 * Each row stores the previous value and the added amount for the plan, warning and work order
 * counts, along with who made the change and when.
 */
using Apewer;
using Apewer.Source;
using Source = Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Source.Table("wo_dosage_log", "mes_main", AllProperties = true)]
    [Caption("工单加量日志")]
    [SqlSugar.SugarTable("wo_dosage_log", "mes_main")]
    public class wo_dosage_log
    {
        /// <summary>
        /// A 64-bit identity key in both mappings, so inserts let the database assign it.
        /// </summary>
        [Caption("ID")]
        [Source.PrimaryKey]
        [Source.Incremental]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public long Id { set; get; }

        [Caption("工单号")]
        public string Workorder { set; get; }

        [Caption("之前计划数")]
        public int bef_plan_num { set; get; }

        [Caption("新增计划数")]
        public int add_plan_num { set; get; }

        [Caption("之前预警数")]
        public int bef_warn_num { set; get; }

        [Caption("新增预警数")]
        public int add_warn_num { set; get; }

        [Caption("之前工单数")]
        public int bef_wo_num { set; get; }

        [Caption("新增工单数")]
        public int add_wo_num { set; get; }

        [Caption("创建人")]
        public string creator { set; get; }

        [Caption("时间")]
        public DateTime? time { set; get; }
    }
}
