using Apewer;
using Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{

    /// <summary>
    /// 机台
    /// </summary>
    [Caption("机台")]
    [Table("config_workstation", "mes_main", AllProperties = true)]
    [SugarTable("config_workstation", "mes_main")]
    public class config_workstation
    {
        /// <summary>
        /// 机台号
        /// </summary>
        [Caption("机台号")]
        [SugarColumn(IsPrimaryKey = true)]
        public string wks_id { get; set; }
        /// <summary>
        /// 机台描述
        /// </summary>
        [Caption("机台描述")]
        public string wks_desc { get; set; }
        /// <summary>
        /// 流程编码
        /// </summary>
        [Caption("流程编码")]
        public string process_code { get; set; }
        /// <summary>
        /// 车间编码
        /// </summary>
        [Caption("车间编码")]
        public string area_code { get; set; }
        /// <summary>
        /// 线别 ID
        /// </summary>
        [Caption("线别 ID")]
        public string line_id { get; set; }
        /// <summary>
        /// 电池
        /// </summary>
        [Caption("电池")]
        public string work_cell_id { get; set; }
        /// <summary>
        /// 子线
        /// </summary>
        [Caption("子线")]
        public string sub_line_id { get; set; }
        /// <summary>
        /// 启用
        /// </summary>
        [Caption("启用")]
        public Byte active_flag { get; set; }
        /// <summary>
        /// 叠层对接 ICB Code）
        /// </summary>
        [Caption("叠层对接 ICB Code）")]
        public string icb_ecode { get; set; }
        /// <summary>
        /// 焊接虚拟 ID 前缀）
        /// </summary>
        [Caption("焊接虚拟 ID 前缀）")]
        public string M10_code { get; set; }
        /// <summary>
        /// AGV 编码
        /// </summary>
        [Caption("AGV 编码")]
        public string agv_code { get; set; }
        /// <summary>
        /// 申请入库启用报检
        /// </summary>
        [Caption("申请入库启用报检")]
        public Byte is_check { get; set; }
        /// <summary>
        /// 分档机线别
        /// </summary>
        [Caption("分档机线别")]
        public string separator_line_id { get; set; }

    }
}
