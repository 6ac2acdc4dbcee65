using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 报检单号规则
    /// </summary>
    [SugarTable("seq_ctrl_checknbr", "mes_main"), Caption("报检单号规则")]
    [Table("seq_ctrl_checknbr", "mes_main", AllProperties = true)]
    public class seq_ctrl_checknbr
    {
        /// <summary>
        /// 车间编码
        /// </summary>
        [Caption("车间编码"), SugarColumn(IsPrimaryKey = true)]
        public string area_code { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        [Caption("日期")]
        public string date_code { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        [Caption("序号")]
        public int seq_nbr { get; set; }
    }
}
