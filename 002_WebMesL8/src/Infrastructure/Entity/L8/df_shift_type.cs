using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 班组表
    /// </summary>
    [Caption("班组表")]
    [Table("df_shift_type", "mes_main", AllProperties = true)]
    [SugarTable("df_shift_type", "mes_main")]
    public class df_shift_type
    {
        /// <summary>
        /// 类型
        /// </summary>
        [Caption("类型")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public byte shift_type { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        [Caption("描述")]
        public string descriptions { get; set; }
        /// <summary>
        /// 启用
        /// </summary>
        [Caption("启用")]
        public byte active_flag { get; set; }
        /// <summary>
        /// 起始时间
        /// </summary>
        [Caption("起始时间")]
        public string shift_time { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        [Caption("结束时间")]
        public string end_time { get; set; }
        /// <summary>
        /// 跨天
        /// </summary>
        [Caption("跨天")]
        public bool? is_nextday { get; set; }
    }


    /// <summary>
    /// 班次表
    /// </summary>
    [Caption("班次表")]
    [Table("shift", "mes_main", AllProperties = true)]
    [SugarTable("shift", "mes_main")]
    public class Shift
    {
        /// <summary>
        /// 唯一关联字段
        /// </summary>
        [Caption("唯一关联字段")]

        public string Code { get; set; }
        /// <summary>
        /// 显示名称，用于选项，如：下拉框、报表
        /// </summary>
        [Caption("显示名称，用于选项，如：下拉框、报表")]

        public string Name { get; set; }
        /// <summary>
        /// 说明信息/注释
        /// </summary>
        [Caption("说明信息/注释")]

        public string Description { get; set; }
        /// <summary>
        /// 启用
        /// </summary>
        [Caption("启用")]

        public int active_flag { get; set; }
        /// <summary>
        /// 开始时间秒数，表示距离排班日0时秒数
        /// </summary>
        [Caption("开始时间秒数，表示距离排班日0时秒数")]

        public long StartSeconds { get; set; }
        /// <summary>
        /// 结束时间秒数
        /// </summary>
        [Caption("结束时间秒数")]

        public long EndSeconds { get; set; }

    }
}
