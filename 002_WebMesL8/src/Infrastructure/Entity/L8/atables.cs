using Apewer;
using Apewer.Source;
using Source = Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    #region 车间
    /// <summary>
    /// 车间
    /// 对应的实体类
    /// </summary>
    [Caption("车间")]
    [Source.Table("df_areas", "mes_main", AllProperties = true)]
    [SugarTable("df_areas","mes_main")]
    public class df_areas
    {
        /// <summary> 车间代码 </summary>
        [Caption("车间代码")]
        [SugarColumn(IsPrimaryKey = true)]
        public string area_code { get; set; }
        /// <summary> 车间描述（中文） </summary>
        [Caption("车间描述（中文）")]
        public string descriptions { get; set; }
        /// <summary> 工厂代码 </summary>
        [Caption("工厂代码")]
        public string plant_code { get; set; }
        /// <summary> 是否启用（1：启用，0：不启用） </summary>
        [Caption("是否启用（1：启用，0：不启用）")]
        public int active_flag { get; set; }
        /// <summary> 是否显示虚拟id </summary>
        [Caption("是否显示虚拟id")]
        public string show_virtual_id { get; set; }
        /// <summary> 是否进行焊接自动扣料 </summary>
        [Caption("是否进行焊接自动扣料")]
        public string weld_auto_consume { get; set; }
        /// <summary> 虚拟id接口 </summary>
        [Caption("虚拟id接口")]
        public string overlay_composer_url { get; set; }
        /// <summary> 焊接机机台号匹配规则 </summary>
        [Caption("焊接机机台号匹配规则")]
        public string m10_wks_match { get; set; }
        /// <summary> 用于erp对接部门字段 </summary>
        [Caption("用于erp对接部门字段")]
        public string erp_code { get; set; }
        /// <summary> 是否进行叠层自动扣料 </summary>
        [Caption("是否进行叠层自动扣料")]
        public string lamination_auto_consume { get; set; }
    }
    #endregion

    #region 产品流程
    /// <summary>
    /// 产品流程
    /// 对应的实体类
    /// </summary>
    [Caption("产品流程")]
    [Source.Table("config_product_process", "mes_main", AllProperties = true)]
    [SugarTable("config_product_process","mes_main")]
    public class config_product_process
    {
        /// <summary> 产品编码 </summary>
        [Caption("产品编码")]
        public string product_code { get; set; }
        /// <summary> 车间编码 </summary>
        [Caption("车间编码")]
        public string area_code { get; set; }
        /// <summary> 流程组 ID </summary>
        [Caption("流程组 ID")]
        public short process_group_id { get; set; }
        /// <summary> 启用 </summary>
        [Caption("启用")]
        public byte status_flag { get; set; }
        /// <summary> 流程类型 ID </summary>
        [Caption("流程类型 ID")]
        public int? ProcessTypeId { get; set; }
        /// <summary> 流程类型名称 </summary>
        [Caption("流程类型名称")]
        public string ProcessTypeName { get; set; }
    }

    #endregion

    #region 流程定义
    /// <summary>
    /// 流程定义
    /// 对应的实体类
    /// </summary>
    [Caption("流程定义")]
    [Source.Table("df_processes", "mes_main", AllProperties = true)]
    [SugarTable("df_processes","mes_main")]
    public class df_processes
    {
        /// <summary> 具体流程代码 </summary>
        [Caption("具体流程代码")]
        [SugarColumn(IsPrimaryKey = true)]
        public string process_code { get; set; }
        /// <summary> 具体流程描述（中文） </summary>
        [Caption("具体流程描述（中文）")]
        public string descriptions { get; set; }
        /// <summary> 是否启用（1：启用，0：不启用） </summary>
        [Caption("是否启用（1：启用，0：不启用）")]
        public byte? active_flag { get; set; }
        /// <summary> 可批量过站(用作判断是不是过站站点) </summary>
        [Caption("可批量过站(用作判断是不是过站站点)")]
        public byte? batch_visit_flag { get; set; }
        /// <summary> 流程顺序 </summary>
        [Caption("流程顺序")]
        public byte process_seq { get; set; }
        /// <summary> 顺序 </summary>
        [Caption("顺序")]
        [Source.Column("Seq", ColumnType.INTEGER, 191)]
        public int Seq { get; set; }
        /// <summary> 站点是否支持上传图片，0：不支持，1：支持 </summary>
        [Caption("站点是否支持上传图片，0：不支持，1：支持")]
        [Source.Column("is_pic_uploader", ColumnType.INTEGER, 191)]
        public int is_pic_uploader { get; set; }
        /// <summary> LangId </summary>
        [Caption("LangId")]
        [Source.Column("lang_id", ColumnType.INTEGER, 191)]
        public int lang_id { get; set; }
    }

    #endregion

    #region 线别
    /// <summary>
    /// 线别
    /// 对应的实体类
    /// </summary>
    [Caption("线别")]
    [Source.Table("df_lines", "mes_main", AllProperties = true)]
    [SugarTable("df_lines","mes_main")]
    public class df_lines
    {
        /// <summary> ID </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true)]
        public string line_id { get; set; }
        /// <summary> 描述 </summary>
        [Caption("描述")]
        public string descriptions { get; set; }
        /// <summary> 车间代码 </summary>
        [Caption("车间代码")]
        public string area_code { get; set; }
        /// <summary> 是否启用（1：启用，0：不启用） </summary>
        [Caption("是否启用（1：启用，0：不启用）")]
        public byte? active_flag { get; set; }
    }
    #endregion

    #region 流程顺序
    /// <summary>
    /// 流程顺序
    /// 对应的实体类
    /// </summary>
    [Caption("流程顺序")]
    [Source.Table("config_process", "mes_main", AllProperties = true)]
    [SugarTable("config_process","mes_main")]
    public class config_process
    {
        /// <summary> 产品流程ID </summary>
        [Caption("产品流程ID")]
        public short process_group_id { get; set; }
        /// <summary> 具体流程代码 </summary>
        [Caption("具体流程代码")]
        public string process_code { get; set; }
        /// <summary> 具体流程的序列号 </summary>
        [Caption("具体流程的序列号")]
        public byte? process_idx { get; set; }
    }

    #endregion

    #region 流程组
    /// <summary>
    /// 流程组
    /// 对应的实体类
    /// </summary>
    [Caption("流程组")]
    [Source.Table("config_process_group", "mes_main", AllProperties = true)]
    [SugarTable("config_process_group","mes_main")]
    public class config_process_group
    {
        /// <summary> 产品流程ID </summary>
        [Caption("产品流程ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public short process_group_id { get; set; }
        /// <summary> 产品流程描述 </summary>
        [Caption("产品流程描述")]
        public string descriptions { get; set; }
        /// <summary> 产品流程代码 </summary>
        [Caption("产品流程代码")]
        public string process_group_code { get; set; }
        /// <summary> 是否启用（1：启用，2：不启用） </summary>
        [Caption("是否启用（1：启用，2：不启用）")]
        public byte active_flag { get; set; }
        /// <summary> 是否启用自动补过站（1：启用，0：不启用） </summary>
        [Caption("是否启用自动补过站（1：启用，0：不启用）")]
        public byte is_makeup_station { get; set; }
    }
    #endregion

    #region 电池片横纵比例
    /// <summary>
    /// Cell layout for each cell count. cell_qty is the primary key, so each count has at most one
    /// row of columns, rows and head side. HeadPosition takes "left" or "right"; when it is empty,
    /// the head is taken to be on the right. config_products_log stores cell_qty as a byte, so only
    /// counts from 0 to 255 there can match a row here.
    /// </summary>
    [Caption("电池片横纵比例")]
    [Source.Table("config_Cell_qty", "mes_main", AllProperties = true)]
    [SugarTable("config_Cell_qty","mes_main")]
    public class config_Cell_qty
    {
        /// <summary> 电池片数量 </summary>
        [Caption("电池片数量")]
        [SugarColumn(IsPrimaryKey = true)]
        public int cell_qty { get; set; }
        /// <summary> 电池片列数量 </summary>
        [Caption("电池片列数量")]
        public int CellColumn { get; set; }
        /// <summary> 电池片行数 </summary>
        [Caption("电池片行数")]
        public int CellRow { get; set; }
        /// <summary> 电池片头部位置 left,right,默认头部在右边 </summary>
        [Caption("电池片头部位置 left,right,默认头部在右边")]
        public string HeadPosition { get; set; }
    }
    #endregion

    #region 铭牌等级卡控记录

    /// <summary>
    /// Nameplate grade rules, one row per grade type and value for a work order. The key is the
    /// identity id, not workorder, so one work order can hold several rows, and nothing here stops
    /// duplicates. The SqlSugar and Apewer attributes both mark id as an incrementing primary key.
    /// Keep them in step, or inserts through one mapper will try to write id themselves. printmode
    /// holds the option for not printing.
    /// </summary>
    [Caption("铭牌等级卡控记录")]
    [Source.Table("NameplateGradeTypeConfig", "mes_main", AllProperties = true)]
    [SugarTable("NameplateGradeTypeConfig","mes_main")]
    public class NameplateGradeTypeConfig
    {
        /// <summary> ID </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        [Source.PrimaryKey, Source.Incremental]
        public int id { get; set; }
        /// <summary> 工单号 </summary>
        [Caption("工单号")]
        public string workorder { get; set; }
        /// <summary> 等级类型 </summary>
        [Caption("等级类型")]
        public string gradetype { get; set; }
        /// <summary> 等级值 </summary>
        [Caption("等级值")]
        public string gradevalue { get; set; }
        /// <summary> 不打印选项 </summary>
        [Caption("不打印选项")]
        public string printmode { get; set; }
    }
    #endregion
}
