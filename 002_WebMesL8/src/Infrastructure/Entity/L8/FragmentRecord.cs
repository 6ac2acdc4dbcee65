/*
 * Maps one row of the FragmentRecord table, captioned as a fragment report record, holding loss
 * quantities per analysis date, area, shift and line alongside fragment rate, target rate and
 * yield. Losses and quantities are double while the three rates are decimal, so rate values keep
 * exact decimal digits rather than binary floating-point ones.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System;
using System.ComponentModel.DataAnnotations;


namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Table("FragmentRecord", "mes_main", AllProperties = true)]
    [SugarTable("FragmentRecord", "mes_main")]
    [Caption("碎片报表记录", null, null)]
    public class FragmentRecord
    {

        /// <summary>
        /// The key carries only Apewer's PrimaryKey and Incremental attributes; unlike several
        /// sibling entities it has no SugarColumn attribute.
        /// </summary>
        [Caption("ID", null, null)]
        [PrimaryKey, Incremental]
        public int Id { get; set; }

        [Caption("分析日期", null, null)]
        public DateTime StatisticsDate { get; set; }

        [Caption("车间编码", null, null)]
        public string AreaCode { get; set; }

        /// <summary>
        /// ShiftType is an int here, while daily_production_qty stores its shift as a string.
        /// </summary>
        [Caption("班次", null, null)]
        public int ShiftType { get; set; }

        [Caption("来料损耗", null, null)]
        public double MaterialLoss { get; set; }

        [Caption("机器损耗", null, null)]
        public double MachineLoss { get; set; }

        [Caption("焊接损耗", null, null)]
        public double StringLoss { get; set; }

        [Caption("层压容量", null, null)]
        public double LaminatedCapacity { get; set; }

        [Caption("电池盘消耗", null, null)]
        public double CellCost { get; set; }

        [Caption("叠层消耗", null, null)]
        public double FoldLoss { get; set; }

        [Caption("碎片率", null, null)]
        public decimal FragmentRate { get; set; }

        [Caption("目标碎片率", null, null)]
        public decimal TargetRate { get; set; }

        [Caption("时间", null, null)]
        public DateTime CreateTime { get; set; }

        [Caption("线别", null, null)]
        public string ProductionLine { get; set; }

        [Caption("领料量", null, null)]
        public double PickingQuantity { get; set; }

        [Caption("投入量", null, null)]
        public double InputQuantity { get; set; }

        [Caption("人为损", null, null)]
        public double ArtificialLoss { get; set; }

        [Caption("良率", null, null)]
        public decimal Yield { get; set; }
    }
}
