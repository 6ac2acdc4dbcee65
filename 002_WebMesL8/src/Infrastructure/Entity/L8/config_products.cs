using Apewer;
using Apewer.Source;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 产品
    /// </summary>

    [Caption("产品")]
    [Table("config_products", "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("config_products", "mes_main")]
    public class config_products
    {
        /// <summary>
        /// 产品代码
        /// </summary>
        [Caption("产品代码")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true)]
        public string product_code { get; set; }

        /// <summary>
        /// 标签形式
        /// </summary>
        [Caption("标签形式")]
        public string family_code { get; set; }

        /// <summary>
        /// 组件绑定生产流程id
        /// </summary>
        [Caption("组件绑定生产流程id")]
        public short process_group_id { get; set; }

        /// <summary>
        /// 晶体类型
        /// </summary>
        [Caption("晶体类型")]
        public long crys_type_id { get; set; }

        /// <summary>
        /// 晶体类型
        /// </summary>
        [Caption("晶体类型")]
        public string crys_type_desc { get; set; }

        /// <summary>
        /// 晶体类型
        /// </summary>
        [Caption("晶体类型")]
        public string crys_type_value { get; set; }

        /// <summary>
        /// 栅线类型
        /// </summary>
        [Caption("栅线类型")]
        public long busbar_type_id { get; set; }

        /// <summary>
        /// 栅线类型
        /// </summary>
        [Caption("栅线类型")]
        public string busbar_type_desc { get; set; }

        /// <summary>
        /// 栅线类型
        /// </summary>
        [Caption("栅线类型")]
        public string busbar_type_value { get; set; }

        /// <summary>
        /// 电池片数量
        /// </summary>
        [Caption("电池片数量")]
        public byte cell_qty { get; set; }

        /// <summary>
        /// 电池片数量
        /// </summary>
        [Caption("电池片数量")]
        public string cell_qty_desc { get; set; }

        /// <summary>
        /// 电池片数量
        /// </summary>
        [Caption("电池片数量")]
        public string cell_qty_value { get; set; }

        /// <summary>
        /// 电池片颜色
        /// </summary>
        [Caption("电池片颜色")]
        public short cell_color_id { get; set; }

        /// <summary>
        /// 电池片颜色
        /// </summary>
        [Caption("电池片颜色")]
        public string cell_color_desc { get; set; }

        /// <summary>
        /// 电池片颜色
        /// </summary>
        [Caption("电池片颜色")]
        public string cell_color_value { get; set; }

        /// <summary>
        /// 板型
        /// </summary>
        [Caption("板型")]
        public long mod_spec_id { get; set; }

        /// <summary>
        /// 组件规格
        /// </summary>
        [Caption("组件规格")]
        public string mod_spec_desc { get; set; }

        /// <summary>
        /// 组件规格
        /// </summary>
        [Caption("组件规格")]
        public string mod_spec_value { get; set; }

        /// <summary>
        /// 组件重量
        /// </summary>
        [Caption("组件重量")]
        public string mod_weight { get; set; }

        /// <summary>
        /// fg_code
        /// </summary>
        [Caption("fg_code")]
        public string fg_code { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Caption("创建时间")]
        public DateTime create_date { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [Caption("修改时间")]
        public DateTime last_update { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        [Caption("修改人")]
        public string last_update_user { get; set; }

        /// <summary>
        /// 流程类型
        /// </summary>
        [Caption("流程类型")]
        public short process_type { get; set; }

        /// <summary>
        /// 流程类型
        /// </summary>
        [Caption("流程类型")]
        public string process_type_desc { get; set; }

        /// <summary>
        /// 流程类型
        /// </summary>
        [Caption("流程类型")]
        public string process_type_value { get; set; }

        /// <summary>
        /// 特性
        /// </summary>
        [Caption("特性")]
        public short feature_code { get; set; }

        /// <summary>
        /// 特性
        /// </summary>
        [Caption("特性")]
        public string feature_code_desc { get; set; }

        /// <summary>
        /// 特性
        /// </summary>
        [Caption("特性")]
        public string feature_code_value { get; set; }

        /// <summary>
        /// 组件编码规则
        /// </summary>
        [Caption("组件编码规则")]
        public string SerialCodeRule { get; set; }

        /// <summary>
        /// 托盘编码规则
        /// </summary>
        [Caption("托盘编码规则")]
        public string PalletCodeRule { get; set; }

    }
}
