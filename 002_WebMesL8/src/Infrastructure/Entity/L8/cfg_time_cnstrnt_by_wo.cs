using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{

    /// <summary>
    /// QTime 工单
    /// </summary>
    [Caption("QTime 工单")]
    [Table("cfg_time_cnstrnt_by_wo", "mes_main", AllProperties = true)]
    [SugarTable("cfg_time_cnstrnt_by_wo", "mes_main")]
    public class cfg_time_cnstrnt_by_wo
    {
        /// <summary>
        /// 工单号
        /// </summary>
        [Caption("工单号")]
        [SugarColumn(IsPrimaryKey = true)]
        public string workorder { get; set; }
        /// <summary>
        /// 机台类型
        /// </summary>
        [Caption("机台类型")]
        [SugarColumn(IsPrimaryKey = true)]
        public string wks_type { get; set; }
        /// <summary>
        /// 限定类型
        /// </summary>
        [Caption("限定类型")]
        public string constraint_type { get; set; }
        /// <summary>
        /// 限定时间
        /// </summary>
        [Caption("限定时间")]
        public Int32 constraint_time { get; set; }
        /// <summary>
        /// 最终时间
        /// </summary>
        [Caption("最终时间")]
        public Int32 time_last { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [Caption("单位")]
        public string uom { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        [Caption("说明")]
        public string comments { get; set; }
        /// <summary>
        /// 启用
        /// </summary>
        [Caption("启用")]
        public string active_flag { get; set; }

    }
}
