using System;
using Apewer;
using Apewer.Source;
using Source = Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    #region 标签形式

    /// <summary>
    /// 标签形式
    /// 对应的实体类
    /// </summary>
    [Caption("标签形式")]
    [Source.Table("df_familys", "mes_main", AllProperties = true)]
    [SugarTable("df_familys","mes_main")]
    public class df_familys
    {
        /// <summary> 编码 </summary>
        [Caption("编码")]
        [SugarColumn(IsPrimaryKey = true)]
        public string family_code { get; set; }
        /// <summary> 描述 </summary>
        [Caption("描述")]
        public string descriptions { get; set; }
        /// <summary> 启用 </summary>
        [Caption("启用")]
        public byte active_flag { get; set; }
        /// <summary> 别名 </summary>
        [Caption("别名")]
        public string alias_name { get; set; }
        /// <summary> 创建时间 </summary>
        [Caption("创建时间")]
        public DateTime? CreateTime { get; set; }
    }

    #endregion

    #region 选项源
    /// <summary>
    /// 选项源
    /// 对应的实体类
    /// </summary>
    [Caption("选项源")]
    [Source.Table("df_source", "mes_main", AllProperties = true)]
    [SugarTable("df_source","mes_main")]
    public class df_source
    {
        /// <summary> ID </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true,IsIdentity = true)]
        public int source_id { get; set; }
        /// <summary> 组代码 </summary>
        [Caption("组代码")]
        public string source_group_name { get; set; }
        /// <summary> 组描述 </summary>
        [Caption("组描述")]
        public string source_group_desc { get; set; }
        /// <summary> 选项描述 </summary>
        [Caption("选项描述")]
        public string source_desc { get; set; }
        /// <summary> 选项值 </summary>
        [Caption("选项值")]
        public string source_value { get; set; }
        /// <summary> 第二组 </summary>
        [Caption("第二组")]
        public string snd_group { get; set; }
        /// <summary> 是否启用（1：启用，0：不启用） </summary>
        [Caption("是否启用（1：启用，0：不启用）")]
        public byte active_flag { get; set; }
    }

    #endregion

    #region 选项源组
    /// <summary>
    /// 选项源组
    /// 对应的实体类
    /// </summary>
    [Caption("选项源组")]
    [Source.Table("df_source_group", "mes_main", AllProperties = true)]
    [SugarTable("df_source_group","mes_main")]
    public class df_source_group
    {
        /// <summary> 组代码 </summary>
        [Caption("组代码")]
        [SugarColumn(IsPrimaryKey = true)]
        public string source_group_name { get; set; }
        /// <summary> 组描述 </summary>
        [Caption("组描述")]
        public string source_group_desc { get; set; }
        /// <summary> 启用 </summary>
        [Caption("启用")]
        public byte active_flag { get; set; }
        /// <summary> 默认空，产品属性prd ,wo为工单属性 </summary>
        [Caption("默认空，产品属性prd ,wo为工单属性")]
        public string source_group_type { get; set; }
        /// <summary> SQL </summary>
        [Caption("SQL")]
        [Source.Column(ColumnType.TEXT, 191)]
        public string sqlstring { get; set; }
        /// <summary> LangId </summary>
        [Caption("LangId")]
        [Source.Column("lang_id", ColumnType.INTEGER, 191)]
        public int lang_id { get; set; }
    }
    #endregion

    #region 编码规则选项
    /// <summary>
    /// 编码规则选项
    /// 对应的实体类
    /// </summary>
    [Caption("编码规则选项")]
    [Source.Table("df_code_option", "mes_main", AllProperties = true)]
    [SugarTable("df_code_option","mes_main")]
    public class df_code_option
    {
        /// <summary> 编码code用于区分 </summary>
        [Caption("编码code用于区分")]
        [SugarColumn(IsPrimaryKey = true)]
        public string source_group_name { get; set; }
        /// <summary> 描述用于显示 </summary>
        [Caption("描述用于显示")]
        public string source_group_desc { get; set; }
        /// <summary> sql语句用于值获取 </summary>
        [Caption("sql语句用于值获取")]
        public string sqlstring { get; set; }
        /// <summary> 启用 </summary>
        [Caption("启用")]
        public byte active_flag { get; set; }
    }
    #endregion

    #region 产品日志
    /// <summary>
    /// 产品日志
    /// 对应的实体类
    /// </summary>
    [Caption("产品日志")]
    [Source.Table("config_products_log", "mes_main", AllProperties = true)]
    [SugarTable("config_products_log","mes_main")]
    public class config_products_log
    {
        /// <summary> 产品代码 </summary>
        [Caption("产品代码")]
        public string product_code { get; set; }
        /// <summary> 标签形式 </summary>
        [Caption("标签形式")]
        public string family_code { get; set; }
        /// <summary> 组件绑定生产流程id </summary>
        [Caption("组件绑定生产流程id")]
        public short process_group_id { get; set; }
        /// <summary> 晶体类型 </summary>
        [Caption("晶体类型")]
        public long crys_type_id { get; set; }
        /// <summary> 栅线类型 </summary>
        [Caption("栅线类型")]
        public long busbar_type_id { get; set; }
        /// <summary> 电池片数量 </summary>
        [Caption("电池片数量")]
        public byte cell_qty { get; set; }
        /// <summary> 电池片颜色 </summary>
        [Caption("电池片颜色")]
        public short cell_color_id { get; set; }
        /// <summary> 板型 </summary>
        [Caption("板型")]
        public long mod_spec_id { get; set; }
        /// <summary> 组件重量 </summary>
        [Caption("组件重量")]
        public string mod_weight { get; set; }
        /// <summary> fg_code </summary>
        [Caption("fg_code")]
        public string fg_code { get; set; }
        /// <summary> 创建时间 </summary>
        [Caption("创建时间")]
        public DateTime create_date { get; set; }
        /// <summary> 修改时间 </summary>
        [Caption("修改时间")]
        public DateTime last_update { get; set; }
        /// <summary> 修改人 </summary>
        [Caption("修改人")]
        public string last_update_user { get; set; }
        /// <summary> 流程类型 </summary>
        [Caption("流程类型")]
        public short process_type { get; set; }
        /// <summary> 特性 </summary>
        [Caption("特性")]
        public short feature_code { get; set; }
        /// <summary> ID </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true,IsIdentity = true)]
        public int id { get; set; }
        /// <summary> 修改动作 </summary>
        [Caption("修改动作")]
        public string PerformActions { get; set; }
    }

    #endregion

    #region EBOM
    /// <summary>
    /// EBOM
    /// 对应的实体类
    /// </summary>
    [Caption("EBOM")]
    [Source.Table("config_bom", "mes_main", AllProperties = true)]
    [SugarTable("config_bom","mes_main")]
    public class config_bom
    {
        /// <summary> 产品代码 </summary>
        [Caption("产品代码")]
        public string product_code { get; set; }
        /// <summary> BomId </summary>
        [Caption("BomId")]
        public string bom_id { get; set; }
        /// <summary> 辅料料号 </summary>
        [Caption("辅料料号")]
        public string bom_part_nbr { get; set; }
        /// <summary> 是否为主料 </summary>
        [Caption("是否为主料")]
        public byte is_primary { get; set; }
        /// <summary> 主料料号 </summary>
        [Caption("主料料号")]
        public string primary_part { get; set; }
        /// <summary> 具体流程代码 </summary>
        [Caption("具体流程代码")]
        public string process_code { get; set; }
        /// <summary> 材料单耗 </summary>
        [Caption("材料单耗")]
        public decimal serial_requirement { get; set; }
        /// <summary> 材料单位 </summary>
        [Caption("材料单位")]
        public string uom { get; set; }
        /// <summary> 物料类别id </summary>
        [Caption("物料类别id")]
        public string part_type { get; set; }
        /// <summary> 物料类别描述 </summary>
        [Caption("物料类别描述")]
        public string part_type_desc { get; set; }
        /// <summary> 物料耗损 </summary>
        [Caption("物料耗损")]
        public decimal? lost_ratio { get; set; }
        /// <summary> 胶类型 </summary>
        [Caption("胶类型")]
        public string gluetype { get; set; }
    }

    #endregion

    #region MBOM
    /// <summary>
    /// MBOM
    /// 对应的实体类
    /// </summary>
    [Caption("MBOM")]
    [Source.Table("config_bom_mfg", "mes_main", AllProperties = true)]
    [SugarTable("config_bom_mfg","mes_main")]
    public class config_bom_mfg
    {
        /// <summary> 工单号 </summary>
        [Caption("工单号")]
        public string workorder { get; set; }
        /// <summary> 产品代码 </summary>
        [Caption("产品代码")]
        public string product_code { get; set; }
        /// <summary> BomId </summary>
        [Caption("BomId")]
        public string bom_id { get; set; }
        /// <summary> 辅料料号 </summary>
        [Caption("辅料料号")]
        public string bom_part_nbr { get; set; }
        /// <summary> 是否为主料 </summary>
        [Caption("是否为主料")]
        public byte is_primary { get; set; }
        /// <summary> 主料料号 </summary>
        [Caption("主料料号")]
        public string primary_part { get; set; }
        /// <summary> 具体流程代码 </summary>
        [Caption("具体流程代码")]
        public string process_code { get; set; }
        /// <summary> 单耗 </summary>
        [Caption("单耗")]
        public decimal serial_requirement { get; set; }
        /// <summary> 单位 </summary>
        [Caption("单位")]
        public string uom { get; set; }
        /// <summary> 物料类别id </summary>
        [Caption("物料类别id")]
        public string part_type { get; set; }
        /// <summary> 物料类别描述 </summary>
        [Caption("物料类别描述")]
        public string part_type_desc { get; set; }
        /// <summary> 消耗数量 </summary>
        [Caption("消耗数量")]
        public decimal? lost_ratio { get; set; }
        /// <summary> 实际编码 </summary>
        [Caption("实际编码")]
        public decimal? real_nbr { get; set; }
        /// <summary> 原始批号 </summary>
        [Caption("原始批号")]
        public string orig_batch_nbr { get; set; }
        /// <summary> 胶类型 </summary>
        [Caption("胶类型")]
        public string gluetype { get; set; }
        /// <summary> 供应商编码 </summary>
        [Caption("供应商编码")]
        public string supplier_code { get; set; }
    }

    #endregion

    #region 标准 BOM
    /// <summary>
    /// 标准 BOM
    /// 对应的实体类
    /// </summary>
    [Caption("标准 BOM")]
    [Source.Table("config_bom_id", "mes_main", AllProperties = true)]
    [SugarTable("config_bom_id","mes_main")]
    public class config_bom_id
    {
        /// <summary> BomId </summary>
        [Caption("BomId")]
        public string bom_id { get; set; }
        /// <summary> 辅料料号 </summary>
        [Caption("辅料料号")]
        public string bom_part_nbr { get; set; }
        /// <summary> 是否为主料 </summary>
        [Caption("是否为主料")]
        public byte is_primary { get; set; }
        /// <summary> 主料料号 </summary>
        [Caption("主料料号")]
        public string primary_part { get; set; }
        /// <summary> 单耗 </summary>
        [Caption("单耗")]
        public decimal serial_requirement { get; set; }
        /// <summary> 单位 </summary>
        [Caption("单位")]
        public string uom { get; set; }
        /// <summary> 物料类别id </summary>
        [Caption("物料类别id")]
        public string part_type { get; set; }
        /// <summary> 物料类别描述 </summary>
        [Caption("物料类别描述")]
        public string part_type_desc { get; set; }
        /// <summary> 消耗数量 </summary>
        [Caption("消耗数量")]
        public decimal? lost_ratio { get; set; }
        /// <summary> 胶类型 </summary>
        [Caption("胶类型")]
        public string gluetype { get; set; }
        /// <summary> 供应商 </summary>
        [Caption("供应商")]
        public string supplier { get; set; }

    }
    #endregion
}
