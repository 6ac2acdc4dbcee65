using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{

    /// <summary>
    /// 打印模板
    /// </summary>
    [Caption("打印模板")]
    [Table("config_marklabels", "mes_main", AllProperties = true)]
    [SugarTable("config_marklabels", "mes_main")]
    public class config_marklabels
    {
        /// <summary>
        /// ID
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true)]
        public string marklabel_id { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        [Caption("描述")]
        public string marklabel_desc { get; set; }
        /// <summary>
        /// 站点类型
        /// </summary>
        [Caption("站点类型")]
        public string station_type { get; set; }
        /// <summary>
        /// 工单号
        /// </summary>
        [Caption("工单号")]
        public string workorder { get; set; }
        /// <summary>
        /// 启用
        /// </summary>
        [Caption("启用")]
        public Byte active_flag { get; set; }
        /// <summary>
        /// 数据类型
        /// </summary>
        [Caption("数据类型")]
        public Byte data_type { get; set; }

    }
}
