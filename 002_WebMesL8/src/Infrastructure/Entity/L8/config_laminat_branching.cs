using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{

    /// <summary>
    /// 层压分线
    /// </summary>
    [Caption("层压分线")]
    [Table("config_laminat_branching", "mes_main", AllProperties = true)]
    [SugarTable("config_laminat_branching", "mes_main")]
    public class config_laminat_branching
    {
        /// <summary>
        /// 工单号
        /// </summary>
        [Caption("工单号")]
        [SugarColumn(IsPrimaryKey = true)]
        public string workorder { get; set; }
        /// <summary>
        /// 车间编码
        /// </summary>
        [Caption("车间编码")]
        public string areacode { get; set; }
        /// <summary>
        /// 车间描述
        /// </summary>
        [Caption("车间描述")]
        public string areaName { get; set; }
        /// <summary>
        /// 线别编码
        /// </summary>
        [Caption("线别编码")]
        public string linecode { get; set; }
        /// <summary>
        /// 线别名称
        /// </summary>
        [Caption("线别名称")]
        public string linename { get; set; }

    }
}
