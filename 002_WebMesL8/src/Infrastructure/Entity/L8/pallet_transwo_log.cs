namespace WebMes_L8.Infrastructure.Entity.L8
{
    using System;
    using Apewer;
    using Apewer.Source;
    using SqlSugar;

    /// <summary>
    /// 转工单日志。
    /// </summary>
    [Caption("转工单日志")]
    [Table("pallet_transwo_log", "mes_main", AllProperties = true)]
    [SugarTable("pallet_transwo_log", "mes_main")]
    public class pallet_transwo_log
    {
        /// <summary>
        /// ID。
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        [PrimaryKey]
        [Incremental]
        public Int64 aiid { get; set; }

        /// <summary>
        /// 条码。
        /// </summary>
        [Caption("条码")]
        public System.String pallet_nbr { get; set; }

        /// <summary>
        /// 工单。
        /// </summary>
        [Caption("工单")]
        public System.String serial_nbr { get; set; }

        /// <summary>
        /// 原ex工单。
        /// </summary>
        [Caption("原ex工单")]
        public System.String original_ex_wo { get; set; }

        /// <summary>
        /// 新ex工单。
        /// </summary>
        [Caption("新ex工单")]
        public System.String new_ex_wo { get; set; }

        /// <summary>
        /// 创建时间。
        /// </summary>
        [Caption("创建时间")]
        public System.String create_date { get; set; }

        /// <summary>
        /// 操作人。
        /// </summary>
        [Caption("操作人")]
        public System.String username { get; set; }
    }
}
