using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 托盘流水码。
    /// </summary>
    [Caption("托盘流水码")]
    [Table("seq_ctrl_pallet", "mes_main", AllProperties = true)]
    [SugarTable("seq_ctrl_pallet", "mes_main")]
    public class seq_ctrl_pallet
    {
        /// <summary>
        /// 车间编码。
        /// </summary>
        [Caption("车间编码")]
        [SugarColumn(IsPrimaryKey = true)]
        public string area_code { get; set; }

        /// <summary>
        /// 时间。
        /// </summary>
        [Caption("时间")]
        public string last_date { get; set; }

        /// <summary>
        /// 流水码。
        /// </summary>
        [Caption("流水码")]
        public Int16 seq_nbr { get; set; }
    }
}
