using System;
using Apewer;
using Apewer.Source;
using Microsoft.AspNetCore.Http;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 物料批次。
    /// </summary>
    [Caption("物料批次")]
    [Table("defects_lot", "mes_main", AllProperties = true)]
    [SugarTable("defects_lot", "mes_main")]
    public class defects_lot
    {
        /// <summary>
        /// ID。
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public Int32 aiid { get; set; }

        /// <summary>
        /// 母批号。
        /// </summary>
        [Caption("母批号")]
        public String Original_Batch_Nbr { get; set; }

        /// <summary>
        /// 子批号。
        /// </summary>
        [Caption("子批号")]
        public String lot_nbr { get; set; }

        /// <summary>
        /// 料号。
        /// </summary>
        [Caption("料号")]
        public String part_nbr { get; set; }

        /// <summary>
        /// 电池片供应商。
        /// </summary>
        [Caption("电池片供应商")]
        public String cell_supplier { get; set; }

        /// <summary>
        /// 电池片功率。
        /// </summary>
        [Caption("电池片功率")]
        public String cell_power { get; set; }

        /// <summary>
        /// 不良小类。
        /// </summary>
        [Caption("不良小类")]
        public Int32 defect_type_id { get; set; }

        /// <summary>
        /// 不良片数。
        /// </summary>
        [Caption("不良片数")]
        public Int32 defect_cell_qty { get; set; }

        /// <summary>
        /// 操作人。
        /// </summary>
        [Caption("操作人")]
        public String operators_name { get; set; }

        /// <summary>
        /// 时间。
        /// </summary>
        [Caption("时间")]
        public DateTime operators_date { get; set; }

    }
}
