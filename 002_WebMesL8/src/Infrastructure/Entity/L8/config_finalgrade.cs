using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 等级关系
    /// </summary>
    [Caption("等级关系")]
    [Table("config_finalgrade", "mes_main", AllProperties = true)]
    [SugarTable("config_finalgrade", "mes_main")]
    public partial class config_finalgrade
    {
        /// <summary>
        /// 客户
        /// </summary>
        [Caption("客户")]
        [SugarColumn(IsPrimaryKey = true)]
        public string customer { get; set; }
        /// <summary>
        /// 外观等级
        /// </summary>
        [Caption("外观等级")]
        [SugarColumn(IsPrimaryKey = true)]
        public string exterior_grade { get; set; }
        /// <summary>
        /// EL 等级
        /// </summary>
        [Caption("EL 等级")]
        [SugarColumn(IsPrimaryKey = true)]
        public string el_grade { get; set; }
        /// <summary>
        /// 最终等级
        /// </summary>
        [Caption("最终等级")]
        public string final_grade { get; set; }
        /// <summary>
        /// 最终等级代码
        /// </summary>
        [Caption("最终等级代码")]
        public string final_gradecode { get; set; }
        /// <summary>
        /// 有值时，表示此记录来自 MesGroup 的下发
        /// </summary>
        [Caption("有值时，表示此记录来自 MesGroup 的下发")]
        public string mesgroup_key { get; set; }
    }
}
