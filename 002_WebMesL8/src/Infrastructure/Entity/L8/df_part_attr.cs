using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 物料属性。
    /// </summary>
    [Caption("物料属性"), Table("df_part_attr", "mes_level4_iface", AllProperties = true), SugarTable("df_part_attr", "mes_level4_iface")]
    public class df_part_attr
    {
        /// <summary>
        /// 物料类别。
        /// </summary>
        [Caption("物料类别")]
        public string part_type { get; set; }

        /// <summary>
        /// 描述。
        /// </summary>
        [Caption("描述")]
        public string descriptions { get; set; }
        
        /// <summary>
        /// 属性代码。
        /// </summary>
        [Caption("属性代码"), SugarColumn(IsPrimaryKey = true)]
        public string attr_code { get; set; }

        /// <summary>
        /// 属性名称。
        /// </summary>
        [Caption("属性名称")]
        public string attr_name { get; set; }

        /// <summary>
        /// 已启用。
        /// </summary>
        [Caption("已启用")]
        public byte active_flag { get; set; }
    }
}
