namespace WebMes_L8.Infrastructure.Entity.L8
{
    using Apewer;
    using Apewer.Source;
    using SqlSugar;

    /// <summary>
    /// 包装柜号前缀条码号。
    /// </summary>
    [Caption("包装柜号前缀条码号")]
    [Table("seq_ctrl_container_pallet", "mes_main", AllProperties = true)]
    [SugarTable("seq_ctrl_container_pallet", "mes_main")]
    public class seq_ctrl_container_pallet
    {
        /// <summary>
        /// 主键。
        /// </summary>
        [Caption("主键")]
        [PrimaryKey]
        public string _key { get; set; }

        /// <summary>
        /// 主柜号。
        /// </summary>
        [Caption("主柜号")]
        public string primary_container { get; set; }

        /// <summary>
        /// 当前柜号。
        /// </summary>
        [Caption("当前柜号")]
        public string now_container { get; set; }

        /// <summary>
        /// 序列号。
        /// </summary>
        [Caption("序列号")]
        public string nbr { get; set; }

        /// <summary>
        /// 时间。
        /// </summary>
        [Caption("时间")]
        public string create_date { get; set; }
    }
}
