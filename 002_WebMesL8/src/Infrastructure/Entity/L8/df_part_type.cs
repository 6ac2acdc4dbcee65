using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 物料类别。
    /// </summary>
    [Caption("物料类别"), Table("df_part_type", "mes_level4_iface", AllProperties = true), SugarTable("df_part_type", "mes_level4_iface")]
    public class df_part_type
    {
        /// <summary>
        /// 物料类别。
        /// </summary>
        [Caption("物料类别"), SugarColumn(IsPrimaryKey = true)]
        public string part_type { get; set; }

        /// <summary>
        /// 描述。
        /// </summary>
        [Caption("描述")]
        public string descriptions { get; set; }

        /// <summary>
        /// 已启用。
        /// </summary>
        [Caption("已启用")]
        public byte active_flag { get; set; }

        /// <summary>
        /// 单位。
        /// </summary>
        [Caption("单位")]
        public string part_type_uom { get; set; }

        /// <summary>
        /// 类别分组
        /// </summary>
        [Caption("类别分组")]
        public string managerType { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        [Caption("排序")]
        public int? Sort { get; set; }

        /// <summary>
        /// ERP
        /// </summary>
        [Caption("ERP")]
        public string erp_code { get; set; }

        /// <summary>
        /// 此字段有值时，表示当前物料类别来自 ERP，内容为对应的 MES 物料类别。
        /// </summary>
        [Caption("此字段有值时，表示当前物料类别来自 ERP，内容为对应的 MES 物料类别。")]
        public string erp_part_type { get; set; }

    }

}
