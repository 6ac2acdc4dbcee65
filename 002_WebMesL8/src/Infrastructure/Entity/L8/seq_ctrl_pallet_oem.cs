namespace WebMes_L8.Infrastructure.Entity.L8
{
    using System;
    using Apewer;
    using Apewer.Source;
    using SqlSugar;

    /// <summary>
    /// 包装条码号。
    /// </summary>
    [Caption("包装条码号")]
    [Table("seq_ctrl_pallet_oem", "mes_main", AllProperties = true)]
    [SugarTable("seq_ctrl_pallet_oem", "mes_main")]
    public class seq_ctrl_pallet_oem
    {
        /// <summary>
        /// 前缀。
        /// </summary>
        [Caption("前缀")]
        [SugarColumn(IsPrimaryKey = true)]
        public String pre_suffix { get; set; }

        /// <summary>
        /// 流水码。
        /// </summary>
        [Caption("流水码")]
        public Int16 seq_nbr { get; set; }
    }
}
