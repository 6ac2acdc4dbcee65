using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{

    /// <summary>
    /// 其它参数定义
    /// </summary>
    [Caption("其它参数定义")]
    [Table("df_miscellaneous", "mes_main", AllProperties = true)]
    [SugarTable("df_miscellaneous", "mes_main")]
    public class df_miscellaneous
    {
        /// <summary>
        /// ID
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true)]
        public string miscellaneous_id { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        [Caption("描述")]
        public string miscellaneous_desc { get; set; }
        /// <summary>
        /// 启用
        /// </summary>
        [Caption("启用")]
        public Byte active_flag { get; set; }

    }
}
