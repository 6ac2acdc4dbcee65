/*
 * Maps rows of tables in the mes_main source onto plain classes, marked so that both the
 * Apewer.Source and SqlSugar mappers can read and write the same types, with Caption attributes
 * carrying display names. Most classes are bare property sets with no logic. Keys are declared
 * separately for each mapper, so a class can be keyed for SqlSugar without an Apewer key, and
 * wks_component uses a four-column SqlSugar key. Only MaterialBindingLog and wks_component_auto
 * run code: their constructors seed row values, and the log's stamp and lucid members convert
 * between long stamps and readable text. ComponentWksInfo inherits wks_component_auto's columns
 * and constructor.
 */
using System;
using SqlSugar;
using Apewer;
using Apewer.Source;
using WebMes_L8.Infrastructure;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 包装规则历史
    /// </summary>
	[Apewer.Caption(displayName: "包装规则历史")]
    [Apewer.Source.Table(Name = "config_pack_rule_hist", Source = "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("config_pack_rule_hist", "mes_main")]
    public partial class config_pack_rule_hist
    {
        /// <summary>
        /// ID
        /// </summary>
        [Apewer.Caption(displayName: "ID")]
        [Apewer.Source.PrimaryKey]
        [Apewer.Source.Incremental]
        [SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public long aiid { get; set; }

        /// <summary>
        /// 机台号
        /// </summary>
        [Apewer.Caption(displayName: "机台号")]
        public string wks_id { get; set; }

        /// <summary>
        /// 检查产品
        /// </summary>
        [Apewer.Caption(displayName: "检查产品")]
        public string check_product { get; set; }

        /// <summary>
        /// 检查工单
        /// </summary>
        [Apewer.Caption(displayName: "检查工单")]
        public string check_wo { get; set; }

        /// <summary>
        /// 检查功率
        /// </summary>
        [Apewer.Caption(displayName: "检查功率")]
        public string check_power { get; set; }

        /// <summary>
        /// 检查电流
        /// </summary>
        [Apewer.Caption(displayName: "检查电流")]
        public string check_current { get; set; }

        /// <summary>
        /// 检查颜色
        /// </summary>
        [Apewer.Caption(displayName: "检查颜色")]
        public string check_color { get; set; }

        /// <summary>
        /// 检查等级
        /// </summary>
        [Apewer.Caption(displayName: "检查等级")]
        public string check_grade { get; set; }

        /// <summary>
        /// 检查销售订单
        /// </summary>
        [Apewer.Caption(displayName: "检查销售订单")]
        public string check_so { get; set; }

        /// <summary>
        /// 检查玻璃供应商
        /// </summary>
        [Apewer.Caption(displayName: "检查玻璃供应商")]
        public string check_glass_supplier { get; set; }

        /// <summary>
        /// 检查玻璃厚度
        /// </summary>
        [Apewer.Caption(displayName: "检查玻璃厚度")]
        public string check_glass_thickness { get; set; }

        /// <summary>
        /// 检查边框厚度
        /// </summary>
        [Apewer.Caption(displayName: "检查边框厚度")]
        public string check_frame_thickness { get; set; }

        /// <summary>
        /// 检查接线盒长度
        /// </summary>
        [Apewer.Caption(displayName: "检查接线盒长度")]
        public string check_jbox_wirelength { get; set; }

        /// <summary>
        /// 包装数量
        /// </summary>
        [Apewer.Caption(displayName: "包装数量")]
        public int pack_qty { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        [Apewer.Caption(displayName: "更新时间")]
        public DateTime? last_update_time { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [Apewer.Caption(displayName: "操作人")]
        public string last_update_user { get; set; }

        /// <summary>
        /// 设备名
        /// </summary>
        [Apewer.Caption(displayName: "设备名")]
        public string last_update_machinename { get; set; }

        /// <summary>
        /// 检查电池片颜色
        /// </summary>
        [Apewer.Caption(displayName: "检查电池片颜色")]
        public string check_cell_color { get; set; }

        /// <summary>
        /// 检查降级
        /// </summary>
        [Apewer.Caption(displayName: "检查降级")]
        public string check_isDemotion_module { get; set; }

        /// <summary>
        /// 最小功率
        /// </summary>
        [Apewer.Caption(displayName: "最小功率")]
        public string MinPower { get; set; }

        /// <summary>
        /// 最大功率
        /// </summary>
        [Apewer.Caption(displayName: "最大功率")]
        public string MaxPower { get; set; }

        /// <summary>
        /// 功率等级
        /// </summary>
        [Apewer.Caption(displayName: "功率等级")]
        public string PowerGrade { get; set; }

        /// <summary>
        /// 是否优先使用工单规则
        /// </summary>
        [Apewer.Caption(displayName: "是否优先使用工单规则")]
        public int IsWoFrist { get; set; }

        /// <summary>
        /// 是否三码校验（龙启定制_目前只做页面限制，业务不做卡控）
        /// </summary>
        [Apewer.Caption(displayName: "是否三码校验（龙启定制_目前只做页面限制，业务不做卡控）")]
        public string check_threecode_test { get; set; }

        /// <summary>
        /// 丽瀑增加背板厂家卡控
        /// </summary>
        [Apewer.Caption(displayName: "丽瀑增加背板厂家卡控")]
        public string check_bksheet_supplier { get; set; }

        /// <summary>
        /// 丽瀑增加背板型号卡控
        /// </summary>
        [Apewer.Caption(displayName: "丽瀑增加背板型号卡控")]
        public string check_bksheet_moduletype { get; set; }

        /// <summary>
        /// 丽瀑增加电池片厂家卡控
        /// </summary>
        [Apewer.Caption(displayName: "丽瀑增加电池片厂家卡控")]
        public string check_cell_supplier { get; set; }

        /// <summary>
        /// 丽瀑增加电池片类型卡控
        /// </summary>
        [Apewer.Caption(displayName: "丽瀑增加电池片类型卡控")]
        public string check_cell_type { get; set; }

        /// <summary>
        /// 丽瀑增加电池片尺寸卡控
        /// </summary>
        [Apewer.Caption(displayName: "丽瀑增加电池片尺寸卡控")]
        public string check_cell_size { get; set; }

        /// <summary>
        /// 丽瀑增加电池片网版卡控
        /// </summary>
        [Apewer.Caption(displayName: "丽瀑增加电池片网版卡控")]
        public string check_cell_screenprintingplate { get; set; }

        /// <summary>
        /// 丽瀑增加电池片等级卡控
        /// </summary>
        [Apewer.Caption(displayName: "丽瀑增加电池片等级卡控")]
        public string check_cell_grade { get; set; }

        /// <summary>
        /// 扬州华鹏增加防伪码卡控
        /// </summary>
        [Apewer.Caption(displayName: "扬州华鹏增加防伪码卡控")]
        public string check_securityCode { get; set; }

        /// <summary>
        /// rfid卡控
        /// </summary>
        [Apewer.Caption(displayName: "rfid卡控")]
        public string check_rfid { get; set; }
    }

    /// <summary>
    /// 工单绑定子批号
    /// </summary>
	[Apewer.Caption(displayName: "工单绑定子批号")]
    [Apewer.Source.Table(Name = "MaterialBinding", Source = "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("MaterialBinding", "mes_main")]
    public partial class MaterialBinding
    {
        /// <summary>
        ///ID
        ///</summary>
        [Apewer.Caption(displayName: "ID")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int Id { get; set; }

        /// <summary>
        ///工单号
        ///</summary>
        [Apewer.Caption(displayName: "工单号")]
        public string WorkOrder { get; set; }

        /// <summary>
        ///子批号
        ///</summary>
        [Apewer.Caption(displayName: "子批号")]
        public string LotNbr { get; set; }

        /// <summary>
        ///物料类别
        ///</summary>
        [Apewer.Caption(displayName: "物料类别")]
        public string PartType { get; set; }

        /// <summary>
        ///流程代码
        ///</summary>
        [Apewer.Caption(displayName: "流程代码")]
        public string ProcessCode { get; set; }

    }

    /// <summary>
    /// 工单材料绑定日志记录
    /// </summary>
	[Apewer.Caption(displayName: "工单材料绑定日志记录")]
    [Apewer.Source.Table(Name = "material_binding_log", Source = "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("material_binding_log", "mes_main")]
    public partial class MaterialBindingLog : Apewer.Source.Record, Apewer.Source.IRecordStamp
	{
        /// <summary>
        /// 材料绑定日志
        /// </summary>
		[Apewer.Caption(displayName: "材料绑定日志")]
        public MaterialBindingLog() : base() 
        {
            // The base Record constructor runs first, and then Flag, which Record declares rather
            // than this class, is set to 1. Each newly built log object therefore starts with Flag
            // at 1, whatever the base constructor left there. Any later assignment, such as one
            // made while filling the object from a stored row, replaces this value, because it is
            // only the in-memory starting value set at construction.
            this.Flag = 1;
        }

        /// <summary>
        /// 主键id
        /// </summary>
		[Apewer.Caption(displayName: "主键id")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
		[Apewer.Source.Column("Id")]
		[Apewer.Source.Incremental, Apewer.Source.PrimaryKey]
		public int Id { get; set; }

        /// <summary>
        /// 工单号
        /// </summary>
		[Apewer.Caption(displayName: "工单号")]
        public string WorkOrder { get; set; }

        /// <summary>
        /// 子批号
        /// </summary>
		[Apewer.Caption(displayName: "子批号")]
        public string LotNbr { get; set; }

        /// <summary>
        /// 物料类别
        /// </summary>
		[Apewer.Caption(displayName: "物料类别")]
        public string PartType { get; set; }

        /// <summary>
        /// 物料明细信息
        /// </summary>
		[Apewer.Caption(displayName: "物料明细信息")]
        public string PartDetail { get; set; }

        /// <summary>
        /// 流程节点 M10
        /// </summary>
		[Apewer.Caption(displayName: "流程节点 M10")]
        public string ProcessCode { get; set; }

        /// <summary>
        /// 变更日期
        /// </summary>
		[Apewer.Caption(displayName: "变更日期")]
        public string LogDate { get; set; }

        /// <summary>
        /// 变更时间
        /// </summary>
		[Apewer.Caption(displayName: "变更时间")]
        public string LogTime { get; set; }

        /// <summary>
        /// 变更时间戳
        /// </summary>
		[Apewer.Caption(displayName: "变更时间戳")]
        public long LogStamp { get; set; }

        /// <summary>
        /// 车间
        /// </summary>
		[Apewer.Caption(displayName: "车间")]
        public string AreaCode { get; set; }

        /// <summary>
        /// 线别
        /// </summary>
		[Apewer.Caption(displayName: "线别")]
        public string Line { get; set; }

        /// <summary>
        /// 班组信息
        /// </summary>
		[Apewer.Caption(displayName: "班组信息")]
        public int ShiftType { get; set; }

        /// <summary>
        /// 变更类型 0初始化 1变更
        /// </summary>
		[Apewer.Caption(displayName: "变更类型 0初始化 1变更")]
        public int ChangeType { get; set; }

        /// <summary>
        /// 记录的创建时间，默认为本地时间
        /// </summary>
		[Apewer.Caption(displayName: "记录的创建时间，默认为本地时间")]
		public long Created { get; set; }

        /// <summary>
        /// 记录的更新时间，默认为本地时间
        /// </summary>
		[Apewer.Caption(displayName: "记录的更新时间，默认为本地时间")]
		public long Updated { get; set; }

		/// <summary>
		/// 获取 Created 和 Updated 属性的值
		/// </summary>
		[Apewer.Caption(displayName: "获取 Created 和 Updated 属性的值")]
		public long GenerateStamp()
		{
			// Reads the local clock through DateTime.Now rather than UTC, which matches the
			// local-time wording on Created and Updated, and turns it into a long with Apewer's
			// Stamp extension. Each call reads the clock again, so calling it once for Created and
			// again for Updated can give two different values; keep one result when both must
			// match. The method only returns the stamp and assigns nothing itself, so Created and
			// Updated change only when a caller stores the result in them.
			return DateTime.Now.Stamp();
		}

		/// <summary>
		/// 取得创建时间的日期
		/// “时间戳.Date()”的快捷方式。
		/// 格式为 "1970-01-01 00:00:00.000"
		/// </summary>
		public string CreatedLucid
		{
			// Evaluated on every read with no backing field, so the text always follows the
			// current Created value. A change to Created shows up here at once, and there is no
			// setter through which the text could drift from the stamp.
			get
			{
				// Created is turned into a DateTime by Apewer's DateTime extension on long and
				// then formatted by Lucid, giving text laid out like the pattern in the summary:
				// date, then hours, minutes, seconds and milliseconds.
				return this.Created.DateTime().Lucid();
			}
		}

		/// <summary>
		/// 更新时间
		/// </summary>
		[Apewer.Caption(displayName: "更新时间")]
		public string UpdatedLucid
		{
			// Like CreatedLucid, this is computed on each read and has no setter, so it cannot be
			// assigned directly; to change what it shows, change Updated.
			get
			{
				// Same conversion chain as CreatedLucid, applied to Updated instead. The two lucid
				// properties differ only in which stamp they read, so a change to the formatting
				// in one should be matched in the other to keep both in the same layout.
				return this.Updated.DateTime().Lucid();
			}
		}

	}

	/// <summary>
	/// 工单等级绑定
	/// </summary>
	[Apewer.Caption(displayName: "工单等级绑定")]
	[Apewer.Source.Table(Name = "config_WoGradeBindingPowerGrade", Source = "mes_main", AllProperties = true)]
	[SqlSugar.SugarTable("config_WoGradeBindingPowerGrade", "mes_main")]
	public partial class config_WoGradeBindingPowerGrade
	{
		/// <summary>
		/// id
		/// </summary>
		[Apewer.Caption(displayName: "id")]
		[SqlSugar.SugarColumn(IsPrimaryKey = true)]
		public int id { get; set; }

		/// <summary>
		/// 工单
		/// </summary>
		[Apewer.Caption(displayName: "工单")]
		public string workorder { get; set; }

		/// <summary>
		/// 最终等级
		/// </summary>
		[Apewer.Caption(displayName: "最终等级")]
		public string finalgrade { get; set; }

		/// <summary>
		/// 功率组id
		/// </summary>
		[Apewer.Caption(displayName: "功率组id")]
		public int power_group_grade_id { get; set; }

		/// <summary>
		/// 创建时间
		/// </summary>
		[Apewer.Caption(displayName: "创建时间")]
		public DateTime? create_date { get; set; }

		/// <summary>
		/// 创建者
		/// </summary>
		[Apewer.Caption(displayName: "创建者")]
		public string create_user { get; set; }

	}

	/// <summary>
	/// 机台号绑定子批
	/// </summary>
	[Apewer.Caption(displayName: "机台号绑定子批号")]
	[Apewer.Source.Table(Name = "wks_component", Source = "mes_main", AllProperties = true)]
	[SqlSugar.SugarTable("wks_component", "mes_main")]
	public partial class wks_component
	{
		/// <summary>
		/// 机台号
		/// </summary>
		[Apewer.Caption(displayName: "机台号")]
		[SqlSugar.SugarColumn(IsPrimaryKey = true)]
		public string wks_id { get; set; }

		/// <summary>
		/// 工单号
		/// </summary>
		[Apewer.Caption(displayName: "工单号")]
		[SqlSugar.SugarColumn(IsPrimaryKey = true)]
		public string workorder { get; set; }

		/// <summary>
		/// 物料类别
		/// </summary>
		[Apewer.Caption(displayName: "物料类别")]
		[SqlSugar.SugarColumn(IsPrimaryKey = true)]
		public string part_type { get; set; }

		/// <summary>
		/// 料号
		/// </summary>
		[Apewer.Caption(displayName: "料号")]
		[SqlSugar.SugarColumn(IsPrimaryKey = true)]
		public string part_nbr { get; set; }

		/// <summary>
		/// 子批号
		/// </summary>
		[Apewer.Caption(displayName: "子批号")]
		public string lot_nbr { get; set; }

		/// <summary>
		/// 子批状态
		/// </summary>
		[Apewer.Caption(displayName: "子批状态")]
		public byte lot_status { get; set; }

	}

	/// <summary>
	/// 机台号绑定子批
	/// </summary>
	[Apewer.Caption(displayName: "机台号绑定子批号")]
	[Apewer.Source.Table(Name = "wks_component_auto", Source = "mes_main", AllProperties = true)]
	[SqlSugar.SugarTable("wks_component_auto", "mes_main")]
	public partial class wks_component_auto
	{
		/// <summary>
		/// 默认构造
		/// </summary>
		public wks_component_auto() : base()
		{
			// This class names no base type, so base() is object's constructor and adds nothing.
			// _flag is set to 1 on each new instance, and ComponentWksInfo objects get the same
			// value because their implicit constructor calls this one first. Unlike
			// MaterialBindingLog, this constructor fills no time values: created stays 0 and
			// created_lucid stays null until something assigns them, and neither property derives
			// from the other.
			this._flag = 1;
			// Apewer.TextUtility.Key() is called once per construction, so each object, including
			// each ComponentWksInfo, holds the string from its own call rather than a shared one.
			// Because this happens in the constructor, any later assignment to _key, for example
			// while copying values from an existing row, overwrites the generated string.
			this._key = Apewer.TextUtility.Key();
		}

		/// <summary>
		/// 行标记
		/// </summary>
		[Apewer.Caption(displayName: "行标记")]
		[Apewer.Source.Column(ColumnType = Apewer.Source.ColumnType.NVarChar)]
		public long _flag { get; set; }

		/// <summary>
		/// 主键
		/// </summary>
		[Apewer.Caption(displayName: "主键")]
		[Apewer.Source.Column(ColumnType = Apewer.Source.ColumnType.NVarChar)]
		public string _key { get; set; }

		/// <summary>
		/// 机台号
		/// </summary>
		[Apewer.Caption(displayName: "机台号")]
		[Apewer.Source.Column(ColumnType = Apewer.Source.ColumnType.NVarChar)]
		public string wks_id { get; set; }

		/// <summary>
		/// 工单号
		/// </summary>
		[Apewer.Caption(displayName: "工单号")]
		[Apewer.Source.Column(ColumnType = Apewer.Source.ColumnType.NVarChar)]
		public string workorder { get; set; }

		/// <summary>
		/// 物料类别
		/// </summary>
		[Apewer.Caption(displayName: "物料类别")]
		[Apewer.Source.Column(ColumnType = Apewer.Source.ColumnType.NVarChar)]
		public string part_type { get; set; }

		/// <summary>
		/// 料号
		/// </summary>
		[Apewer.Caption(displayName: "料号")]
		[Apewer.Source.Column(ColumnType = Apewer.Source.ColumnType.NVarChar)]
		public string part_nbr { get; set; }

		/// <summary>
		/// 子批号
		/// </summary>
		[Apewer.Caption(displayName: "子批号")]
		[Apewer.Source.Column(ColumnType = Apewer.Source.ColumnType.NVarChar)]
		public string lot_nbr { get; set; }

		/// <summary>
		/// 创建时间，格式为本地毫秒时间戳
		/// </summary>
		[Apewer.Caption(displayName: "创建时间，格式为本地毫秒时间戳")]
		[Apewer.Source.Column(ColumnType = Apewer.Source.ColumnType.NVarChar)]
		public long created { get; set; }
		
		/// <summary>
		/// 创建时间，格式为“1970-01-01 00:00:00.000”
		/// </summary>
		[Apewer.Caption(displayName: "创建时间，格式为“1970-01-01 00:00:00.000”")]
		[Apewer.Source.Column(ColumnType = Apewer.Source.ColumnType.NVarChar)]
		public string created_lucid { get; set; }

	}


    /// <summary>
    /// 机台余料
    /// </summary>
    [Apewer.Caption(displayName: "机台余料")]
    [Apewer.Source.Table(AllProperties = true)]
    public partial class ComponentWksInfo : wks_component_auto
    {
        /// <summary>
        /// 余量
        /// </summary>
        [Apewer.Caption(displayName: "余量")]
        public double lot_qty_remaining { get; set; }
        /// <summary>
        /// 单耗
        /// </summary>
        [Apewer.Caption(displayName: "单耗")]
        public double serial_requirement { get; set; }
        /// <summary>
        /// 供应商编码
        /// </summary>
        [Apewer.Caption(displayName: "供应商编码")]
        public string supplier_code { get; set; }
    }



    /// <summary>
    /// 组件替换记录
    /// </summary>
	[Apewer.Caption(displayName: "组件替换记录")]
    [Apewer.Source.Table(Name = "pallets_module_replace", Source = "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("pallets_module_replace", "mes_main")]
    public partial class pallets_module_replace
    {
        /// <summary>
        /// ID
        /// </summary>
        [Apewer.Caption(displayName: "ID")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public long aiid { get; set; }

        /// <summary>
        /// 托盘号
        /// </summary>
        [Apewer.Caption(displayName: "托盘号")]
        public string pallet_nbr { get; set; }

        /// <summary>
        /// 原组件序列号
        /// </summary>
        [Apewer.Caption(displayName: "原组件序列号")]
        public string ori_serial_nbr { get; set; }

        /// <summary>
        /// 新组件序列号
        /// </summary>
        [Apewer.Caption(displayName: "新组件序列号")]
        public string new_serial_nbr { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        [Apewer.Caption(displayName: "说明")]
        public string comments { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        [Apewer.Caption(displayName: "时间")]
        public DateTime create_date { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [Apewer.Caption(displayName: "操作人")]
        public string Operator { get; set; }

        /// <summary>
        /// 操作设备
        /// </summary>
        [Apewer.Caption(displayName: "操作设备")]
        public string machine_name { get; set; }

    }
    /// <summary>
    /// 实例属性
    /// </summary>
    [Caption("实例属性")]
    [Apewer.Source.Table(Name = "df_instance_attribute", Source = "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("df_instance_attribute", "mes_main")]
    public partial class df_instance_attribute
    {
        /// <summary>
        /// 属性名
        /// </summary>
        [Caption("属性名")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true)]
        public string attribute_name { get; set; }

        /// <summary>
        /// 属性描述
        /// </summary>
        [Caption("属性描述")]
        public string attribute_desc { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        [Caption("编码")]
        public string string_code { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        [Caption("值")]
        public string string_value { get; set; }

    }


    /// <summary>
    /// 机台属性
    /// </summary>
    [Caption("机台属性")]
    [Apewer.Source.Table(Name = "config_workstation_attribute", Source = "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("config_workstation_attribute", "mes_main")]
    public partial class config_workstation_attribute
    {
        /// <summary>
        /// 机台号
        /// </summary>
        [Caption("机台号")]
        public string wks_id { get; set; }

        /// <summary>
        /// 属性名
        /// </summary>
        [Caption("属性名")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true)]
        public string attribute_name { get; set; }

        /// <summary>
        /// 属性描述
        /// </summary>
        [Caption("属性描述")]
        public string attribute_desc { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        [Caption("编码")]
        public string string_code { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        [Caption("值")]
        public string string_value { get; set; }

        /// <summary>
        /// 数值
        /// </summary>
        [Caption("数值")]
        public int? int_value { get; set; }

    }

    /// <summary>
    /// 回滚日志
    /// </summary>
	[Apewer.Caption(displayName: "回滚日志")]
    [Apewer.Source.Table(Name = "RollbackRecord", Source = "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("RollbackRecord", "mes_main")]
    public partial class RollbackRecord
    {
        /// <summary>
        ///ID
        ///</summary>
        [Apewer.Caption(displayName: "ID")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int Id { get; set; }

        /// <summary>
        ///操作站点
        ///</summary>
        [Apewer.Caption(displayName: "操作站点")]
        public string ProcessId { get; set; }

        /// <summary>
        ///操作方法
        ///</summary>
        [Apewer.Caption(displayName: "操作方法")]
        public string OperateMethod { get; set; }

        /// <summary>
        ///操作人
        ///</summary>
        [Apewer.Caption(displayName: "操作人")]
        public string OperateUser { get; set; }

        /// <summary>
        ///操作表
        ///</summary>
        [Apewer.Caption(displayName: "操作表")]
        public string OperateTable { get; set; }

        /// <summary>
        ///参数
        ///</summary>
        [Apewer.Caption(displayName: "参数")]
        public string OperateParam { get; set; }

        /// <summary>
        ///操作数量
        ///</summary>
        [Apewer.Caption(displayName: "操作数量")]
        public int OperateCount { get; set; }

        /// <summary>
        ///创建时间
        ///</summary>
        [Apewer.Caption(displayName: "创建时间")]
        public DateTime CreateTime { get; set; }

    }

    /// <summary>
    /// 防伪码
    /// </summary>
	[Apewer.Caption(displayName: "防伪码")]
    [Apewer.Source.Table(Name = "wks_SerialSecurityCode_Log", Source = "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("wks_SerialSecurityCode_Log", "mes_main")]
    public partial class wks_SerialSecurityCode_Log
    {
        /// <summary>
        ///ID
        ///</summary>
        [Apewer.Caption(displayName: "ID")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
		[Apewer.Source.Column("id")]
		[Apewer.Source.Incremental, Apewer.Source.PrimaryKey]
		public int id { get; set; }

        /// <summary>
        ///组件序列号
        ///</summary>
        [Apewer.Caption(displayName: "组件序列号")]
        public string serial_nbr { get; set; }

        /// <summary>
        ///防伪码
        ///</summary>
        [Apewer.Caption(displayName: "防伪码")]
        public string SecurityCode { get; set; }

        /// <summary>
        ///时间
        ///</summary>
        [Apewer.Caption(displayName: "时间")]
        public DateTime create_date { get; set; }

        /// <summary>
        ///机台号
        ///</summary>
        [Apewer.Caption(displayName: "机台号")]
        public string wks_id { get; set; }
        
        /// <summary>
        ///操作人
        ///</summary>
        [Apewer.Caption(displayName: "操作人")]
        public string Operator { get; set; }
        /// <summary>
        ///二维码
        ///</summary>
        [Apewer.Caption(displayName: "二维码")]
        public string qrCode { get; set; }
        /// <summary>
        ///铭牌
        ///</summary>
        [Apewer.Caption(displayName: "铭牌")]
        public string nameplateCode { get; set; }
        /// <summary>
        ///验证类型
        ///</summary>
        [Apewer.Caption(displayName: "验证类型")]
        public string valiType { get; set; }
        /// <summary>
        ///信息
        ///</summary>
        [Apewer.Caption(displayName: "信息")]
        public string Message { get; set; }
        /// <summary>
        /// 线别
        /// </summary>
        [Apewer.Caption(displayName: "线别")]
        public string line { get; set; }
        /// <summary>
        /// 
        /// 第二组件序列号
        /// </summary>
        [Apewer.Caption(displayName: "第二组件序列号")]
        public string second_serial_nbr { get; set; }
        /// <summary>
        /// 
        /// 第三组件序列号
        /// </summary>
        [Apewer.Caption(displayName: "第三组件序列号")]
        public string third_serial_nbr { get; set; }
        /// <summary>
        /// 校验结果
        /// </summary>
		[Apewer.Caption(displayName: "校验结果")]
        public string result { get; set; }
        /// <summary>
        /// 问题描述
        /// </summary>
		[Apewer.Caption(displayName: "问题描述")]
        public string morecode_message { get; set; }
        /// <summary>
        /// 铭牌机台号
        /// </summary>
		[Apewer.Caption(displayName: "铭牌机台号")]
        public string nameplate_wks_id { get; set; }
        /// <summary>
        /// 铭牌结果
        /// </summary>
		[Apewer.Caption(displayName: "铭牌结果")]
        public string nameplate_result { get; set; }
        /// <summary>
        /// 铭牌问题描述
        /// </summary>
		[Apewer.Caption(displayName: "铭牌问题描述")]
        public string nameplate_messsage { get; set; }
        /// <summary>
        /// 能耗机台号
        /// </summary>
		[Apewer.Caption(displayName: "能耗机台号")]
        public string energy_wks_id { get; set; }
        /// <summary>
        /// 能耗结果
        /// </summary>
		[Apewer.Caption(displayName: "能耗结果")]
        public string energy_result { get; set; }
        /// <summary>
        /// 能耗问题描述
        /// </summary>
		[Apewer.Caption(displayName: "能耗问题描述")]
        public string energy_messsage { get; set; }
        /// <summary>
        /// 颜色机台号
        /// </summary>
		[Apewer.Caption(displayName: "颜色机台号")]
        public string color_wks_id { get; set; }
        /// <summary>
        /// 颜色结果
        /// </summary>
		[Apewer.Caption(displayName: "颜色结果")]
        public string color_result { get; set; }
        /// <summary>
        /// 颜色问题描述
        /// </summary>
		[Apewer.Caption(displayName: "颜色问题描述")]
        public string color_messsage { get; set; }

    }

    /// <summary>
    /// 补打记录
    /// </summary>
	[Apewer.Caption(displayName: "补打记录")]
    [Apewer.Source.Table(Name = "ReprintRecord", Source = "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("ReprintRecord", "mes_main")]
    public partial class ReprintRecord
    {
        /// <summary>
        ///ID
        ///</summary>
        [Apewer.Caption(displayName: "ID")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int Id { get; set; }

        /// <summary>
        ///托盘号
        ///</summary>
        [Apewer.Caption(displayName: "托盘号")]
        public string PalletNbr { get; set; }

        /// <summary>
        ///标签
        ///</summary>
        [Apewer.Caption(displayName: "标签")]
        public string MarkLabel { get; set; }

        /// <summary>
        ///时间
        ///</summary>
        [Apewer.Caption(displayName: "时间")]
        public DateTime ReprintTime { get; set; }

        /// <summary>
        ///用户
        ///</summary>
        [Apewer.Caption(displayName: "用户")]
        public string ReprintUser { get; set; }

        /// <summary>
        ///补打电脑
        ///</summary>
        [Apewer.Caption(displayName: "补打电脑")]
        public string ReprintComputer { get; set; }

        /// <summary>
        ///原因
        ///</summary>
        [Apewer.Caption(displayName: "原因")]
        public string ReprintReason { get; set; }

    }
	/// <summary>
	/// 包装柜
	/// </summary>
	[Apewer.Caption(displayName: "柜")]
    [Apewer.Source.Table(Name = "pack_containers", Source = "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("pack_containers", "mes_main")]
    public partial class pack_containers
    {
        /// <summary>
        /// 柜号
        /// </summary>
        [Apewer.Caption(displayName: "柜号")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true)]
        public string container_nbr { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [Apewer.Caption(displayName: "数量")]
        public byte pack_qty { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        [Apewer.Caption(displayName: "时间")]
        public DateTime pack_date { get; set; }

        /// <summary>
        /// 产品编码
        /// </summary>
        [Apewer.Caption(displayName: "产品编码")]
        public string product_code { get; set; }

        /// <summary>
        /// 工单号
        /// </summary>
        [Apewer.Caption(displayName: "工单号")]
        public string workorder { get; set; }

        /// <summary>
        /// 拼柜规则
        /// </summary>
        [Apewer.Caption(displayName: "拼柜规则")]
        public string packRule { get; set; }

        /// <summary>
        /// 标签
        /// </summary>
        [Apewer.Caption(displayName: "标签")]
        public string mark_label { get; set; }

        /// <summary>
        /// 功率等级
        /// </summary>
        [Apewer.Caption(displayName: "功率等级")]
        public short? power_grade { get; set; }

        /// <summary>
        /// 最终等级
        /// </summary>
        [Apewer.Caption(displayName: "最终等级")]
        public string final_grade { get; set; }

        /// <summary>
        /// 电流等级
        /// </summary>
        [Apewer.Caption(displayName: "电流等级")]
        public string current_grade { get; set; }

        /// <summary>
        /// 组件颜色
        /// </summary>
        [Apewer.Caption(displayName: "组件颜色")]
        public string mod_color { get; set; }

        /// <summary>
        /// 柜状态
        /// </summary>
        [Apewer.Caption(displayName: "柜状态")]
        public byte? container_status { get; set; }

        /// <summary>
        /// 班次
        /// </summary>
        [Apewer.Caption(displayName: "班次")]
        public byte? shift_type { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [Apewer.Caption(displayName: "操作人")]
        public string Operator { get; set; }

        /// <summary>
        /// 原始工单
        /// </summary>
        [Apewer.Caption(displayName: "原始工单")]
        public string workorder_original { get; set; }
        /// <summary>
        /// 封柜数量,由柜号建立时前台确定中途不允许变化
        /// </summary>
        [Apewer.Caption(displayName: "封柜数量,由柜号建立时前台确定中途不允许变化")]
        public int closed_num { get; set; }
        /// <summary>
        /// 客户
        /// </summary>
        [Caption("客户")]
        public string customer_name { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        [Caption("地址")]
        public string address { get; set; }
        /// <summary>
        /// 销售订单
        /// </summary>
        [Caption("销售订单")]
        public string saleorder { get; set; }

    }

    /// <summary>
    /// 发货记录
    /// </summary>
	[Apewer.Caption(displayName: "发货记录")]
    [Apewer.Source.Table(Name = "DeliverGoods", Source = "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("DeliverGoods", "mes_main")]
    public partial class DeliverGoods
    {
        /// <summary>
        /// 柜号
        /// </summary>
        [Apewer.Caption(displayName: "柜号")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true)]
        public string containerNbr { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        [Apewer.Caption(displayName: "用户名")]
        public string userName { get; set; }

        /// <summary>
        /// 发货日期
        /// </summary>
        [Apewer.Caption(displayName: "发货日期")]
        public DateTime deliverDate { get; set; }
        /// <summary>
        /// 客户
        /// </summary>
        [Caption("客户")]
        public string customer { get; set; }

        
    }

    /// <summary>
    /// 入库
    /// </summary>
	[Apewer.Caption(displayName: "入库")]
    [Apewer.Source.Table(Name = "InBound", Source = "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("InBound", "mes_main")]
    public partial class InBound
    {
        /// <summary>
        ///托盘号
        ///</summary>
        [Apewer.Caption(displayName: "托盘号")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true)]
        public string PalletNbr { get; set; }

        /// <summary>
        ///用户名
        ///</summary>
        [Apewer.Caption(displayName: "用户名")]
        public string UserName { get; set; }

        /// <summary>
        ///时间
        ///</summary>
        [Apewer.Caption(displayName: "时间")]
        public DateTime CreateTime { get; set; }

    }

   
    /// <summary>
    /// 托盘回收表
    /// </summary>
	[Apewer.Caption(displayName: "托盘回收")]
    [Apewer.Source.Table(Name = "pallets_recyclable", Source = "mes_main", AllProperties = true)]
    [SqlSugar.SugarTable("pallets_recyclable", "mes_main")]
    public partial class pallets_recyclable
    {
        /// <summary>
        /// 托盘号
        /// </summary>
        [Apewer.Caption(displayName: "托盘号")]
        public string pallet_nbr { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        [Apewer.Caption(displayName: "时间")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true)]
        public DateTime del_time { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [Apewer.Caption(displayName: "操作人")]
        public string Operator { get; set; }

        /// <summary>
        /// 机器名
        /// </summary>
        [Apewer.Caption(displayName: "机器名")]
        public string machine_name { get; set; }

        /// <summary>
        /// 使用中
        /// </summary>
        [Apewer.Caption(displayName: "使用中")]
        public string in_use { get; set; }

        /// <summary>
        /// 机台号
        /// </summary>
        [Apewer.Caption(displayName: "机台号")]
        public string wks_id { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        [Apewer.Caption(displayName: "审核人")]
        public string audit_user { get; set; }
    }


}
