namespace WebMes_L8.Infrastructure.Entity.L8
{
    using System;
    using Apewer;
    using Apewer.Source;
    using SqlSugar;

    /// <summary>
    /// OEM 组件。
    /// </summary>
    [Caption("OEM 组件")]
    [Table("oem_assembly_status", "mes_main", AllProperties = true)]
    [SugarTable("oem_assembly_status", "mes_main")]
    public class oem_assembly_status
    {
        /// <summary>
        /// 组件序列号。
        /// </summary>
        [Caption("组件序列号")]
        [SugarColumn(IsPrimaryKey = true)]
        public String serial_nbr { get; set; }

        /// <summary>
        /// 组件状态。
        /// </summary>
        [Caption("组件状态")]
        public String serial_status { get; set; }

        /// <summary>
        /// 最终功率。
        /// </summary>
        [Caption("最终功率")]
        public String final_grade { get; set; }

        /// <summary>
        /// 创建时间。
        /// </summary>
        [Caption("创建时间")]
        public DateTime create_date { get; set; }

        /// <summary>
        /// 更新时间。
        /// </summary>
        [Caption("更新时间")]
        public DateTime last_update { get; set; }

        /// <summary>
        /// 工厂。
        /// </summary>
        [Caption("工厂")]
        public String plant_id { get; set; }

        /// <summary>
        /// 不良片位。
        /// </summary>
        [Caption("不良片位")]
        public String defect_location { get; set; }

        /// <summary>
        /// 不良明细。
        /// </summary>
        [Caption("不良明细")]
        public String defect_detail { get; set; }

        /// <summary>
        /// 确认人。
        /// </summary>
        [Caption("确认人")]
        public String confirm_user { get; set; }
    }
}
