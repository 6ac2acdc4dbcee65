using Apewer;
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 厂商
    /// </summary>

    [Caption("厂商")]
    [Table("customers", "mes_level4_iface", AllProperties = true)]
    [SqlSugar.SugarTable("customers", "mes_level4_iface")]
    public partial class customers
    {
        /// <summary>
        /// ID
        /// </summary>
        [Caption("ID")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true)]
        public string cust_id { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        [Caption("描述")]
        public string cust_desc { get; set; }

        /// <summary>
        /// 已启用
        /// </summary>
        [Caption("已启用")]
        public byte active_flag { get; set; }

        /// <summary>
        /// EL 等级
        /// </summary>
        [Caption("EL 等级")]
        public short? el_grade_id { get; set; }

        /// <summary>
        /// EL 等级
        /// </summary>
        [Caption("EL 等级")]
        public string el_grade_value { get; set; }

        /// <summary>
        /// 外观等级
        /// </summary>
        [Caption("外观等级")]
        public short? ex_grade_id { get; set; }

        /// <summary>
        /// 外观等级
        /// </summary>
        [Caption("外观等级")]
        public string ex_grade_value { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        [Caption("时间")]
        public short? freezing_time { get; set; }

        /// <summary>
        /// 启用接线盒控制
        /// </summary>
        [Caption("启用接线盒控制")]
        public byte jbox_control_flag { get; set; }

        /// <summary>
        /// 启用耐压控制
        /// </summary>
        [Caption("启用耐压控制")]
        public byte ny_control_flag { get; set; }

        /// <summary>
        /// 启用编码长度控制
        /// </summary>
        [Caption("启用编码长度控制")]
        public byte codelength_control_flag { get; set; }

        /// <summary>
        /// 编码长度
        /// </summary>
        [Caption("编码长度")]
        public long codelength { get; set; }

    }
}
