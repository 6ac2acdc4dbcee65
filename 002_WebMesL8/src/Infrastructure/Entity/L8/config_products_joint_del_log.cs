using Apewer;
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 关联产品
    /// </summary>

    [Caption("关联产品")]
    [Table("config_products_joint_del_log", "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("config_products_joint_del_log", "mes_main")]
    public class config_products_joint_del_log
    {
        /// <summary>
        /// 联产品
        /// </summary>
        [Caption("联产品")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true)]
        public string joint_product { get; set; }

        /// <summary>
        /// 功率档
        /// </summary>
        [Caption("功率档")]
        public string power_grade { get; set; }

        /// <summary>
        /// 组件等级
        /// </summary>
        [Caption("组件等级")]
        public string final_grade { get; set; }

        /// <summary>
        /// 主产品编码
        /// </summary>
        [Caption("主产品编码")]
        public string product_code { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Caption("创建时间")]
        public string createtime { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [Caption("创建人")]
        public string creater { get; set; }

    }
}
