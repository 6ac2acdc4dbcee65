using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{

    /// <summary>
    /// 设备参数
    /// </summary>
    [Caption("设备参数")]
    [Table("df_eqp_paraconfig", "mes_main", AllProperties = true)]
    [SugarTable("df_eqp_paraconfig", "mes_main")]
    public class df_eqp_paraconfig
    {
        /// <summary>
        /// 设备 ID
        /// </summary>
        [Caption("设备 ID")]
        public string EqpID { get; set; }
        /// <summary>
        /// 参数名称
        /// </summary>
        [Caption("参数名称")]
        public string ParaName { get; set; }
        /// <summary>
        /// 标准值
        /// </summary>
        [Caption("标准值")]
        public string StandardValues { get; set; }
        /// <summary>
        /// 当前值
        /// </summary>
        [Caption("当前值")]
        public string CurrentValues { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        [Caption("更新时间")]
        public DateTime LastUpDateTime { get; set; }

    }
}
