using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{

    /// <summary>
    /// 不良小类
    /// </summary>
    [Caption("不良小类")]
    [Table("config_defect_type", "mes_main", AllProperties = true)]
    [SugarTable("config_defect_type", "mes_main")]
    public class config_defect_type
    {
        /// <summary>
        /// 小类 ID
        /// </summary>
        [Caption("小类 ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int defect_type_id { get; set; }
        /// <summary>
        /// 小类名称
        /// </summary>
        [Caption("小类名称")]
        public string defect_type_name { get; set; }
        /// <summary>
        /// 小类描述
        /// </summary>
        [Caption("小类描述")]
        public string defect_type_desc { get; set; }
        /// <summary>
        /// 大类 ID
        /// </summary>
        [Caption("大类 ID")]
        public Int32 defect_group_id { get; set; }
        /// <summary>
        /// 启用
        /// </summary>
        [Caption("启用")]
        public Byte active_flag { get; set; }
        /// <summary>
        /// 需要换片
        /// </summary>
        [Caption("需要换片")]
        public Boolean need_ChangeCell_flag { get; set; }
        /// <summary>
        /// 来自 MesGroup 的记录
        /// </summary>
        [Caption("来自 MesGroup 的记录")]
        [Column("mesgroup_key", ColumnType.NVarChar, 191)]
        public string mesgroup_key { get; set; }
    }
}
