/*
 * Holds a stringer production report for a work order, production date and shift, mapped to
 * StringerProduction in mes_main both for Apewer, with all properties as columns, and for
 * SqlSugar.
 */
using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.MesMain
{
    /// <summary>串焊生产数据 </summary>
    [Caption("串焊生产数据"), Table("StringerProduction", "mes_main", AllProperties = true), SugarTable("StringerProduction", "mes_main")]
    public class StringerProduction
    {
        /// <summary>
        /// The attributes of both mappers mark Id as a database-generated identity key.
        /// </summary>
        [PrimaryKey, Incremental, Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int Id { get; set; }

        [Caption("工单")]
        public string WorkOrder { get; set; }

        [Caption("生产日期")]
        public DateTime ProductDate { get; set; }

        [Caption("班次")]
        public string Shift { get; set; }

        /// <summary>
        /// The counts are nullable integers, so a report may leave any of them out.
        /// </summary>
        [Caption("不良串数(串)")]
        public int? BadStringCount { get; set; }

        [Caption("返修组件数(块)")]
        public int? RepairModuleCount { get; set; }

        [Caption("串焊机投入片数(整片)")]
        public int? InputPieces { get; set; }

        [Caption("串焊产能(块)")]
        public int? Capacity { get; set; }

        /// <summary>
        /// Losses are decimals rather than integers, so fractional whole-piece amounts can be
        /// stored.
        /// </summary>
        [Caption("废损(整片)")]
        public decimal? WasteLoss { get; set; }

        [Caption("工损(整片)")]
        public decimal? WorkLoss { get; set; }

        [Caption("上传时间")]
        public DateTime CreateTime { get; set; }

        [Caption("上传人")]
        public string CreateUser { get; set; }

        [Caption("标记")]
        public long Flag { get; set; }
    }
}
