/*
 * Maps rows of the mes_main schema to plain C# classes. Each class carries two sets of attributes,
 * Apewer.Source Table and SqlSugar SugarTable, so both libraries can read and write the same type,
 * and Caption attributes give each class and property a display label. The classes hold no logic.
 * Related tables are tied only by matching column names and types, such as power_grade_group_id
 * and power_grade on config_power, config_power_current and pack_pallets, or wks_visit_aiid,
 * captioned as the visit ID. Keys are declared per class with SugarColumn, with only the Apewer
 * attributes, or with both.
 */
using Apewer;
using Apewer.Source;
using System;
using SqlSugar;
using Source = Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.L8
{
	/// <summary>
	/// Shift time windows: each row pairs a station and a group with a BeginTime and an EndTime.
	/// The key and its auto-increment are declared only through the Apewer PrimaryKey and
	/// Incremental attributes, and no SugarColumn marks a key for SqlSugar here.
	/// </summary>
	[Caption("班次时间")]
	[Source.Table("ClassesTime", "mes_main", AllProperties = true)]
	[SugarTable("ClassesTime", "mes_main")]
	public class ClassesTime
	{
		[Caption("ID")]
		[Source.PrimaryKey]
		[Source.Incremental]
		public int Id { get; set; }
		
		/// <summary>
		/// Has the same caption as trace_workstation_visit.ProcessCode, and both store the station
		/// as a string.
		/// </summary>
		[Caption("站点")]
		public string Station { get; set; }
		
		[Caption("组")]
		public string Classes { get; set; }
		
		[Caption("起始时间")]
		public DateTime BeginTime { get; set; }
		
		[Caption("结束时间")]
		public DateTime EndTime { get; set; }
		
	}
	
	/// <summary>
	/// Current bands within a power grade. The key is power_grade_group_id, power_grade and
	/// current_grade together, so one group and grade can hold several current grades, each with
	/// its own lower and upper current.
	/// </summary>
	[Caption("功率电流")]
	[Source.Table("config_power_current", "mes_main", AllProperties = true)]
	[SugarTable("config_power_current", "mes_main")]
	public class config_power_current
	{
 	    [Caption("功率等级组")]
		[SugarColumn(IsPrimaryKey = true)]
		public short power_grade_group_id { get; set; }
 	    [Caption("功率等级")]
		[SugarColumn(IsPrimaryKey = true)]
		public short power_grade { get; set; }
 	    [Caption("电流成绩")]
		[SugarColumn(IsPrimaryKey = true)]
		public string current_grade { get; set; }
 	    /// <summary>
 	    /// Nothing here checks that lower_current is at most upper_current. decimal keeps the
 	    /// limits exact when compared.
 	    /// </summary>
 	    [Caption("电流下限")]
		public decimal lower_current { get; set; }
 	    [Caption("电流上限")]
		public decimal upper_current { get; set; }
 	}

	/// <summary>
	/// Power bands keyed by the pair power_grade_group_id and power_grade. These are the same two
	/// short columns that lead the key of config_power_current and appear on pack_pallets, so rows
	/// line up by equal values.
	/// </summary>
	[Caption("功率")]
	[Source.Table("config_power", "mes_main", AllProperties = true)]
	[SugarTable("config_power", "mes_main")]
	public class config_power
	{
 	    [Caption("功率等级组")]
		[SugarColumn(IsPrimaryKey = true)]
		public short power_grade_group_id { get; set; }
 	    [Caption("功率等级")]
		[SugarColumn(IsPrimaryKey = true)]
		public short power_grade { get; set; }
 	    [Caption("功率下限")]
		public decimal lower_power { get; set; }
 	    [Caption("功率上限")]
		public decimal upper_power { get; set; }
 	}
 	
 	/// <summary>
 	/// Material lots used per module at a workstation visit. aiid is a SqlSugar identity key, so
 	/// the database fills it on insert.
 	/// </summary>
 	[Caption("组件材料消耗")]
	[Source.Table("trace_componnet_lot", "mes_main", AllProperties = true)]
	[SugarTable("trace_componnet_lot", "mes_main")]
	public class trace_componnet_lot {
 	    [Caption("ID")]
		[SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
		public long aiid { get; set; }
 	    /// <summary>
 	    /// Its type is long, the same as trace_workstation_visit.aiid.
 	    /// </summary>
 	    [Caption("过站 ID")]
		public long wks_visit_aiid { get; set; }
 	    [Caption("组件序列号")]
		public string serial_nbr { get; set; }
 	    [Caption("机台号")]
		public string wks_id { get; set; }
 	    [Caption("过站时间")]
		public DateTime wks_visit_date { get; set; }
 	    [Caption("物料类别")]
		public string part_type { get; set; }
 	    [Caption("物料编码")]
		public string part_nbr { get; set; }
 	    [Caption("供应商编码")]
		public string supplier_code { get; set; }
 	    [Caption("子批号")]
		public string lot_nbr { get; set; }
 	}

	/// <summary>
	/// Log of box number changes per barcode and material type. Its key is declared only through
	/// the Apewer PrimaryKey and Incremental attributes.
	/// </summary>
	[Caption("箱号替换日志")]
	[Source.Table("box_replace_log", "mes_main", AllProperties = true)]
	[SugarTable("box_replace_log", "mes_main")]
	public class box_replace_log 
	{
 	    [Caption("ID")]
		[Source.PrimaryKey]
		[Source.Incremental]
		public long aiid { get; set; }
 	    [Caption("条码")]
		public string serial_nbr { get; set; }
 	    [Caption("原箱号")]
		public string old_lot_nbr { get; set; }
 	    [Caption("新箱号")]
		public string new_lot_nbr { get; set; }
 	    [Caption("材料类别")]
		public string part_type { get; set; }
 	    [Caption("操作时间")]
		public DateTime create_date { get; set; }
 	    [Caption("操作人")]
		public string username { get; set; }
 	}

	[Caption("QC")]
	[Source.Table("qc_visit", "mes_main", AllProperties = true)]
	[SugarTable("qc_visit", "mes_main")]
	public class qc_visit
	{
 	    /// <summary>
 	    /// SqlSugar identity key. Reference columns marked with ? are the ones meant to allow empty
 	    /// values.
 	    /// </summary>
 	    [Caption("ID")]
		[SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
		public long aiid { get; set; }
 	    [Caption("组件序列号")]
		public string serial_nbr { get; set; }
 	    [Caption("计划号")]
		public string schedule_nbr { get; set; }
 	    [Caption("组件状态")]
		public string serial_status { get; set; }
 	    [Caption("时间")]
		public DateTime create_date { get; set; }
 	    [Caption("组件品管状态MS:串返修，M返修,H扣留，PENDING待返，S报废，RL释放，")]
		public string? visit_type { get; set; }
 	    [Caption("操作人")]
		public string Operator { get; set; }
 	    [Caption("机台号")]
		public string wks_id { get; set; }
 	    [Caption("维修人")]
		public string? MendingOperator { get; set; }
 	    [Caption("原外观等级")]
		public string? original_exterior_grade { get; set; }
 	    [Caption("记录组件释放时的外观等级")]
		public string? exterior_grade { get; set; }
 	    [Caption("将每一次的扣留与释放放在一起，为报表提供查询便利")]
		public string? Mark { get; set; }
 	    [Caption("返工流程")]
		public string? ReworkPorcessCode { get; set; }
 	    [Caption("原el等级")]
		public string? original_el_grade { get; set; }
 	    [Caption("组件释放时的el等级")]
		public string? el_grade { get; set; }
 	    [Caption("扣留释放与不良明细进行绑定用")]
		public string? UniqueId { get; set; }
 	    /// <summary>
 	    /// A value type, so a new instance holds 0 until it is set, unlike the nullable grade
 	    /// columns around it.
 	    /// </summary>
 	    [Caption("换片数量")]
		public int changeNumber { get; set; }
 	    [Caption("换片批次")]
		public string changeLot { get; set; }
 	}
	
	/// <summary>
	/// Laminator pass records. They share the serial, schedule, machine, time, visit type, shift
	/// and operator columns of trace_workstation_visit and add scanner_id. They lack other_user,
	/// ClassTime, ProcessCode and ClassTypeName.
	/// </summary>
	[Caption("层压过站")]
	[Source.Table("trace_workstation_laminate_auto", "mes_main", AllProperties = true)]
	[SugarTable("trace_workstation_laminate_auto", "mes_main")]
	public class trace_workstation_laminate_auto 
	{
		[Caption("ID")]
		[SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
		public long aiid { get; set; }
		[Caption("组件序列号")]
		public string serial_nbr { get; set; }
		[Caption("计划号")]
		public string schedule_nbr { get; set; }
        [Caption("扫码枪")]
		public string scanner_id { get; set; }
		[Caption("机台号")]
		public string wks_id { get; set; }
		[Caption("过站时间")]
		public DateTime wks_visit_date { get; set; }
		[Caption("过站类型")]
		public string visit_type { get; set; }
		/// <summary>
		/// A byte here and in trace_workstation_visit, while pack_pallets stores shift_type as a
		/// nullable byte.
		/// </summary>
		[Caption("班次")]
		public byte shift_type { get; set; }
		[Caption("操作人")]
		public string Operator { get; set; }
           
    }
       
	/// <summary>
	/// General workstation pass records. Their long identity aiid has the same type as the
	/// wks_visit_aiid column in trace_componnet_lot and trace_componnet_eqppara.
	/// </summary>
	[Caption("过站")]
	[Source.Table("trace_workstation_visit", "mes_main", AllProperties = true)]
	[SugarTable("trace_workstation_visit", "mes_main")]
	public class trace_workstation_visit {
 	    [Caption("ID")]
		[SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
		public long aiid { get; set; }
 	    [Caption("组件序列号")]
		public string serial_nbr { get; set; }
 	    [Caption("计划号")]
		public string schedule_nbr { get; set; }
 	    [Caption("机台号")]
		public string wks_id { get; set; }
 	    [Caption("过站时间")]
		public DateTime wks_visit_date { get; set; }
 	    [Caption("过站类型")]
		public string visit_type { get; set; }
 	    [Caption("班次")]
		public byte shift_type { get; set; }
 	    [Caption("操作人")]
		public string Operator { get; set; }
 	    [Caption("其它用户")]
		public string other_user { get; set; }
 	    /// <summary>
 	    /// Nullable, so a visit row can exist without a shift time.
 	    /// </summary>
 	    [Caption("班次时间")]
		public DateTime? ClassTime { get; set; }
 	    [Caption("站点")]
		public string ProcessCode { get; set; }
 	    [Caption("班组时间类型")]
		public string ClassTypeName { get; set; }
 	}

	/// <summary>
	/// Equipment parameters at a visit, one row per parameter name. Standard and current values are
	/// both strings, so any numeric comparison needs parsing first.
	/// </summary>
	[Caption("材料设备参数")]
	[Source.Table("trace_componnet_eqppara", "mes_main", AllProperties = true)]
	[SugarTable("trace_componnet_eqppara", "mes_main")]
	public class trace_componnet_eqppara {
 	    [Caption("ID")]
		[SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
		public long aiid { get; set; }
 	    [Caption("过站 ID")]
		public long wks_visit_aiid { get; set; }
 	    [Caption("组件序列号")]
		public string serial_nbr { get; set; }
 	    [Caption("机台号")]
		public string wks_id { get; set; }
 	    [Caption("过站时间")]
		public DateTime wks_visit_date { get; set; }
 	    [Caption("参数名")]
		public string ParaName { get; set; }
 	    [Caption("标准值")]
		public string StandardValues { get; set; }
 	    [Caption("当前值")]
		public string CurrentValues { get; set; }
 	}

	/// <summary>
	/// Defect records per module. The identity aiid is int here, not the long used by the trace
	/// tables.
	/// </summary>
	[Caption("不良记录")]
	[Source.Table("defects", "mes_main", AllProperties = true)]
	[SugarTable("defects", "mes_main")]
	public class defects 
	{
 	    [Caption("ID")]
		[SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
		public int aiid { get; set; }
 	    [Caption("颜色")]
		public string color { get; set; }
 	    [Caption("组件序列号")]
		public string serial_nbr { get; set; }
 	    [Caption("机台号")]
		public string wks_id { get; set; }
 	    [Caption("时间")]
		public DateTime create_date { get; set; }
 	    /// <summary>
 	    /// Stored as a plain int id with no key attribute tying it to another table here.
 	    /// </summary>
 	    [Caption("不良小类")]
		public int defect_type_id { get; set; }
 	    [Caption("备注")]
		public string? remark { get; set; }
 	    [Caption("不良片位")]
		public string? defect_position { get; set; }
 	    [Caption("对应标准")]
		public string? according_std { get; set; }
 	    [Caption("操作人")]
		public string Operator { get; set; }
 	    [Caption("流程代码")]
		public string? process_code { get; set; }
 	    [Caption("流程描述")]
		public string? process_code_desc { get; set; }
 	    [Caption("不良片数")]
		public int? defect_cell_qty { get; set; }
 	    [Caption("将每一次的扣留与释放放在一起，为报表提供查询便利")]
		public string? Mark { get; set; }
 	    [Caption("在校验GetCheckDataByWks获取qc_visit列表时会报错。UniqueId不存在，故注销该字段")]
		public string? UniqueId { get; set; }
 	    [Caption("接线盒位置")]
		public string? jbox_position { get; set; }
 	    [Caption("接线盒供应商")]
		public string? jbox_supplier { get; set; }
 	    [Caption("流程模型")]
		public string? process_model { get; set; }
 	    [Caption("不良类型（区分正反面。正面：CYHLCHECKZUPLOAD；背面：CYHLCHECKFUPLOAD）")]
		public string? defect_type { get; set; }
 	}
	
	/// <summary>
	/// Cell fragment counts entered per shift, machine, area, line and cell or module type. The
	/// class derives from Apewer's Record. It declares Id as key and auto-increment for both
	/// libraries at once.
	/// </summary>
	[Caption("碎片录入")]
	[SugarTable("defect_fragment_import", "mes_main")]
	[Source.Table("defect_fragment_import", "mes_main", AllProperties = true)]
	public class DefectFragmentImport : Record
	{
		[Caption("ID")]
		[SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
		[Source.Column("Id", (ColumnType)0, 191)]
		[Source.Incremental]
		[Source.PrimaryKey]
		public int Id { get; set; }
		/// <summary>
		/// Kept as a string, not a DateTime, so sorting and filtering by shift date follow the text
		/// format of the stored value.
		/// </summary>
		[Caption("班组时间")]
		public string ShiftDate { get; set; } //班组时间
		[Caption("机台号")]
		public string WksId { get; set; } //机台号
		[Caption("车间key")]
		public string AreaCode { get; set; } //车间key
		[Caption("线别key")]
		public string LineCode { get; set; } //线别key
		[Caption("班组key")]
		public string ShiftType { get; set; } //班组key
		[Caption("电池厂家key")]
		public string CellSupplier { get; set; } //电池厂家key
		[Caption("电池尺寸key")]
		public string CellSize { get; set; } //电池尺寸key
		[Caption("电池类型key")]
		public string CellType { get; set; } //电池类型key
		[Caption("组件型号key")]
		public string ModSize { get; set; } //组件型号key
		[Caption("电池片投入量")]
		public int CellInput { get; set; } //电池片投入量
		[Caption("来料不良")]
		public int PurchaseDefect { get; set; }  //来料不良
		[Caption("机损片数")]
		public int MachineDefect { get; set; }  //机损
		[Caption("人为损坏")]
		public int ArtificialDefect { get; set; } //人为
		/// <summary>
		/// The three sums are stored columns, not computed ones, so whoever writes the row must
		/// keep them consistent. Example: PurchaseDefect 3, MachineDefect 2 and ArtificialDefect 1
		/// give WeldBefore 6. BunchBackDefect 4 and LaminateDefect 1 give WeldAfter 5. TotalDefect
		/// is then 6 + 5 = 11.
		/// </summary>
		[Caption("焊前 =来料不良+机损+人为")]
		public int WeldBefore { get; set; }  //焊前 =来料不良+机损+人为
		[Caption("串返")]
		public int BunchBackDefect { get; set; }
		[Caption("叠返")]
		public int LaminateDefect { get; set; }
		[Caption("焊后 =串返+叠返")]
		public int WeldAfter { get; set; } //焊后 =串返+叠返
		[Caption("总数 =焊前+焊后")]
		public int TotalDefect { get; set; }  //总数 =焊前+焊后
	}
	
	[Caption("托盘")]
	[Source.Table("pack_pallets", "mes_main", AllProperties = true)]
	[SugarTable("pack_pallets", "mes_main")]
	public partial class pack_pallets 
	{
 	    /// <summary>
 	    /// The pallet number string alone is the key.
 	    /// </summary>
 	    [Caption("托盘号")]
		[SugarColumn(IsPrimaryKey = true)]
		public string pallet_nbr { get; set; }
 	    [Caption("机台号")]
		public string wks_id { get; set; }
 	    /// <summary>
 	    /// As a byte, the module count is limited to 0 through 255.
 	    /// </summary>
 	    [Caption("组件块数")]
		public byte pallet_qty { get; set; }
 	    [Caption("包装开始时间")]
		public DateTime pack_date { get; set; }
 	    [Caption("产品编码")]
		public string product_code { get; set; }
 	    [Caption("工单号")]
		public string workorder { get; set; }
 	    [Caption("标签")]
		public string mark_label { get; set; }
 	    /// <summary>
 	    /// Shares its name and short type with the key columns of config_power. Here
 	    /// power_grade_group_id is nullable, while in those tables it is part of the key.
 	    /// </summary>
 	    [Caption("功率等级")]
		public short power_grade { get; set; }
 	    [Caption("最终等级")]
		public string final_grade { get; set; }
 	    [Caption("电流等级")]
		public string current_grade { get; set; }
 	    [Caption("电池片颜色")]
		public string cell_color { get; set; }
 	    [Caption("tpt_type")]
		public short? tpt_type { get; set; }
 	    [Caption("is_bond")]
		public byte? is_bond { get; set; }
 	    [Caption("bonded_code")]
		public string bonded_code { get; set; }
 	    [Caption("pitch_hole")]
		public string pitch_hole { get; set; }
 	    [Caption("接线盒类型")]
		public string jbox_type { get; set; }
 	    [Caption("晶体类型")]
		public string cell_crys_type_id { get; set; }
 	    [Caption("0:正在包装（打开），1：已封箱（满箱）,包装完成，2:已申请入库 ， 3：已入库，4：已拼柜;5:已出货")]
		public byte pallet_status { get; set; }
 	    [Caption("柜号")]
		public string container_nbr { get; set; }
 	    [Caption("入库操作人")]
		public string stock_in_operator { get; set; }
 	    [Caption("入库仓库库位")]
		public string stock_in_location { get; set; }
 	    [Caption("shelve_code")]
		public string shelve_code { get; set; }
 	    [Caption("原始工单号")]
		public string workorder_original { get; set; }
 	    [Caption("包装规则")]
		public string packrule_string { get; set; }
 	    [Caption("原始产品编码")]
		public string product_code_original { get; set; }
 	    [Caption("班次")]
		public byte? shift_type { get; set; }
 	    [Caption("功率等级组")]
		public short? power_grade_group_id { get; set; }
 	    [Caption("组件颜色")]
		public string mod_color { get; set; }
 	    [Caption("包装完成时间")]
		public DateTime? end_time { get; set; }
 	    [Caption("报检单号")]
		public string check_nbr { get; set; }
 	    [Caption("托盘报检状态：G合格，NG不合格，RC重新审核,（注暂时只用于英利总部代工厂审核）")]
		public string check_status { get; set; }
 	    [Caption("托盘站点")]
		public byte pallet_station { get; set; }
 	    [Caption("边框长度")]
		public string frame_length_desc { get; set; }
 	    [Caption("OBD 报检")]
		public string oba_spot_check { get; set; }
 	    [Caption("降级包装")]
		public bool? is_DownshiftPack { get; set; }
 	    [Caption("完整数量")]
		public int? FullNumber { get; set; }
 	    /// <summary>
 	    /// The Apewer Column attribute maps this property to the column name operators. Entries are
 	    /// split on '|', so a nickname that contains '|' cannot be told apart from two operators.
 	    /// </summary>
 	    [Caption("操作人，以 | 分隔，只保留 nickname")]
		[Source.Column("operators", (ColumnType)9, 191)]
		public string Operators { get; set; }
 	    [Caption("托盘操作状态： 1：托盘扣留（禁止入库申请，删托）")]
		public long detention_status { get; set; }
 	    [Caption("叠托托盘号")]
		public string? stack_pallet_no { get; set; }
 	    /// <summary>
 	    /// Non-nullable, unlike end_time, so a new instance holds DateTime.MinValue until a time is
 	    /// set.
 	    /// </summary>
 	    [Caption("入库时间")]
		public DateTime WarehousTime { get; set; }
 	    [Caption("申请时间")]
		public DateTime WarehousApplyTime { get; set; }
 	    [Caption("物料编码")]
		public string? material_code { get; set; }
 	}
 	
 	[Caption("工单属性下拉")]
    [Source.Table("WoAttributeOption", "mes_main", AllProperties = true)]
	[SugarTable("WoAttributeOption", "mes_main")]
	public class WoAttributeOption 
 	{
 	    /// <summary>
 	    /// SqlSugar identity key, matched by WoAttributeData.AttributeId.
 	    /// </summary>
 	    [Caption("ID")]
		[SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
		public int Id { get; set; }
 	    [Caption("属性名称")]
		public string Name { get; set; }
 	    [Caption("属性代码")]
		public string Code { get; set; }
 	    [Caption("创建时间")]
		public DateTime CreateTime { get; set; }
 	    [Caption("创建人")]
		public string CreateUser { get; set; }
 	    [Caption("上次修改时间")]
		public DateTime LastEditTime { get; set; }
 	    [Caption("上次修改人")]
		public string LastEditUser { get; set; }
 	    /// <summary>
 	    /// Holds SQL text as data. Nothing in this class runs it.
 	    /// </summary>
 	    [Caption("sql语句")]
		public string? Sqlstring { get; set; }
 	    [Caption("1:生码 2，包装")]
		public int Type { get; set; }
 	    [Caption("提示信息")]
		public string? Message { get; set; }
 	}

  	[Caption("工单属性数据")]
    [Source.Table("WoAttributeData", "mes_main", AllProperties = true)]
	[SugarTable("WoAttributeData", "mes_main")]
	public partial class WoAttributeData 
 	{
 	    /// <summary>
 	    /// Attribute values per work order, under their own identity Id. AttributeId is an int that
 	    /// links each row to a WoAttributeOption.Id.
 	    /// </summary>
 	    [Caption("ID")]
		[SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
		public int Id { get; set; }
 	    [Caption("属性Id（绑定AttributeOption表）")]
		public int AttributeId { get; set; }
 	    [Caption("工单号")]
		public string WorkOrder { get; set; }
 	    [Caption("属性代码描述")]
		public string Description { get; set; }
 	    [Caption("属性代码")]
		public string Code { get; set; }
 	    [Caption("属性值")]
		public string Value { get; set; }
 	    [Caption("属性值描述")]
		public string? ValueDesc { get; set; }
 	    [Caption("创建时间")]
		public DateTime CreateTime { get; set; }
 	    [Caption("创建人")]
		public string CreateUser { get; set; }
 	    /// <summary>
 	    /// An int flag. Nothing here rejects values other than the 0 and 1 named in the caption.
 	    /// </summary>
 	    [Caption("必选 0:非必选，1：必选")]
		public int IsMaster { get; set; }
 	}
 	
 	/// <summary>
 	/// Workstation occupancy. wks_id alone is the key, so each machine has at most one row. The
 	/// flag, time, user and IP columns describe its latest state.
 	/// </summary>
 	[Caption("机台使用记录")]
	[Source.Table("config_workstation_idle", "mes_main", AllProperties = true)]
	[SugarTable("config_workstation_idle", "mes_main")]
	public class config_workstation_idle {
 	    [Caption("机台号")]
		[SugarColumn(IsPrimaryKey = true)]
		public string wks_id { get; set; }
 	    /// <summary>
 	    /// A byte flag with no range check in this class.
 	    /// </summary>
 	    [Caption("空闲")]
		public byte idle_flag { get; set; }
 	    [Caption("更新时间")]
		public DateTime last_update { get; set; }
 	    [Caption("占用人")]
		public string? last_user { get; set; }
 	    [Caption("用户名")]
		public string? username { get; set; }
 	    [Caption("IP")]
		public string? ip { get; set; }
 	}
}
