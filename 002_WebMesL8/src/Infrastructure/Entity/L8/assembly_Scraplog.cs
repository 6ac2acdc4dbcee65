using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{

    /// <summary>
    /// 组件报废
    /// </summary>
    [Caption("组件报废")]
    [Table("assembly_Scraplog", "mes_main", AllProperties = true)]
    [SugarTable("assembly_Scraplog", "mes_main")]
    public class assembly_Scraplog
    {
        /// <summary>
        /// ID
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        /// <summary>
        /// 组件序列号
        /// </summary>
        [Caption("组件序列号")]
        public string serial_nbr { get; set; }
        /// <summary>
        /// 工单号
        /// </summary>
        [Caption("工单号")]
        public string workorder { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        [Caption("创建日期")]
        public DateTime create_date { get; set; }
        /// <summary>
        /// 报废日期
        /// </summary>
        [Caption("报废日期")]
        public DateTime scrap_date { get; set; }
        /// <summary>
        /// 操作 ID
        /// </summary>
        [Caption("操作 ID")]
        public string op_id { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        [Caption("状态")]
        public string status { get; set; }

    }
}
