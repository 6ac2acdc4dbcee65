using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 拼柜条件
    /// </summary>
    [Caption("拼柜条件")]
    [Table("container_condition", "mes_main", AllProperties = true)]
    [SugarTable("container_condition", "mes_main")]
    public class container_condition
    {
        /// <summary>
        /// 机台号
        /// </summary>
        [Caption("机台号")]
        [SugarColumn(IsPrimaryKey = true)]
        public string wks_id { get; set; }

        /// <summary>
        /// 工单
        /// </summary>
        [Caption("工单")]
        public string wo_check { get; set; }

        /// <summary>
        /// 颜色
        /// </summary>
        [Caption("组件颜色")]
        public string color_check { get; set; }

        /// <summary>
        /// 功率
        /// </summary>
        [Caption("功率")]
        public string power_check { get; set; }

        /// <summary>
        /// 电流
        /// </summary>
        [Caption("电流")]
        public string current_check { get; set; }

        /// <summary>
        /// 等级
        /// </summary>
        [Caption("质量等级")]
        public string grade_check { get; set; }

        /// <summary>
        /// 长度
        /// </summary>
        [Caption("线盒长度")]
        public string jobxlength_check { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [Caption("数量")]
        public int count { get; set; }

        /// <summary>
        /// 修改用户
        /// </summary>
        [Caption("修改用户")]
        public string user_name { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Caption("创建时间")]
        public string create_time { get; set; }

        /// <summary>
        /// 最后更新时间
        /// </summary>
        [Caption("最后更新时间")]
        public string last_updatetime { get; set; }
    }
}
