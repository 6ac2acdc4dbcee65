using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{

    /// <summary>
    /// 不良流程
    /// </summary>
    [Caption("不良流程")]
    [Table("config_defect_process", "mes_main", AllProperties = true)]
    [SugarTable("config_defect_process", "mes_main")]
    public class config_defect_process
    {
        /// <summary>
        /// 不良小类 ID
        /// </summary>
        [Caption("不良小类 ID")]
        public Int32 defect_type_id { get; set; }
        /// <summary>
        /// 流程代码
        /// </summary>
        [Caption("流程代码")]
        public string process_code { get; set; }
        /// <summary>
        /// 标记
        /// </summary>
        [Caption("标记")]
        public Int32 flag { get; set; }
    }
}
