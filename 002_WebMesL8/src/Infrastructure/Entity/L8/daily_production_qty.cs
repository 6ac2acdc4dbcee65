/*
 * Maps daily plan entries per date, work order, power grade and shift. InputType selects which
 * metric a row plans, such as planned input, A-grade rate, fragment rate or packing plan.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System;
using System.ComponentModel.DataAnnotations;


namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Table("daily_production_qty", "mes_main", AllProperties = true)]
    [SugarTable("daily_production_qty", "mes_main")]
    [Caption("生产日计划数", null, null)]
    public class daily_production_qty
    {

        [Caption("ID", null, null)]
        [PrimaryKey, Incremental]
        public int Id { get; set; }

        [Caption("计划日期", null, null)]
        public string PlanDate { get; set; }

        [Caption("工单号", null, null)]
        public string WorkOrder { get; set; }

        [Caption("功率档", null, null)]
        public string PowerGrade { get; set; }

        /// <summary>
        /// PlanQty is text and, depending on InputType, holds either a count or a rate.
        /// </summary>
        [Caption("计划数量", null, null)]
        public string PlanQty { get; set; }

        [Caption("班次", null, null)]
        public string ShiftType { get; set; }

        [Caption("录入类型   Investment 计划投入 ARate A品率 Fragement 碎片率 StringBack 串返率 StackingBack 叠返率 OnceRate 一次通过率 Packing 包装计划 EnergyConsume 能耗", null, null)]
        public string InputType { get; set; }

        [Caption("创建时间", null, null)]
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// active_flag is an int marking whether the row is enabled.
        /// </summary>
        [Caption("启用", null, null)]
        public int active_flag { get; set; }

    }
}
