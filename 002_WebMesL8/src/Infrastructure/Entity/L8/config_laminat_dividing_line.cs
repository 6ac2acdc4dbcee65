/*
 * Maps laminator line-splitting configuration: for each work order it holds the area, line and
 * destination that its modules are routed to.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System.ComponentModel.DataAnnotations;


namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Table("config_laminat_dividing_line", "mes_main", AllProperties = true)]
    [SugarTable("config_laminat_dividing_line", "mes_main")]
    [Caption("层压分线配置", null, null)]
    public class config_laminat_dividing_line
    {
        /// <summary>
        /// workorder is the SqlSugar primary key, so each work order has at most one configuration
        /// row under that mapping.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        [Caption("工单号", null, null)]
        public string workorder { get; set; }
        [Caption("车间编码", null, null)]
        public string areacode { get; set; }
        [Caption("车间名称", null, null)]
        public string areaName { get; set; }
        [Caption("线别编码", null, null)]
        public string linecode { get; set; }
        [Caption("线别名称", null, null)]
        public string linename { get; set; }
        [Caption("目的地", null, null)]
        public string destination { get; set; }
    }
}
