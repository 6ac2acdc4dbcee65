using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{

    /// <summary>
    /// 不良大类
    /// </summary>
    [Caption("不良大类")]
    [Table("config_defect_group", "mes_main", AllProperties = true)]
    [SugarTable("config_defect_group", "mes_main")]
    public class config_defect_group
    {
        /// <summary>
        /// 大类 ID
        /// </summary>
        [Caption("大类 ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int defect_group_id { get; set; }
        /// <summary>
        /// 大类名称
        /// </summary>
        [Caption("大类名称")]
        public string defect_group_name { get; set; }
        /// <summary>
        /// 大类描述
        /// </summary>
        [Caption("大类描述")]
        public string defect_group_desc { get; set; }
        /// <summary>
        /// 启用
        /// </summary>
        [Caption("启用")]
        public Byte active_flag { get; set; }
        /// <summary>
        /// 来自 MesGroup 的记录
        /// </summary>
        [Caption("来自 MesGroup 的记录")]
        [Column("mesgroup_key", ColumnType.NVarChar, 191)]
        public string mesgroup_key { get; set; }
    }
}
