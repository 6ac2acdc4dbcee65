using Apewer;
using Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 分档机线别
    /// </summary>
	[SugarTable("separator_lines", "mes_level2_iface")]
    [Table("separator_lines", "mes_level2_iface", AllProperties = true)]
    [Caption("分档机线别")]
    public class separator_lines
    {
        /// <summary>
        /// 分档机线别
        /// </summary>
        [Caption("分档机线别")]
        public string line_id { get; set; }

        /// <summary>
        /// 分档机线别描述
        /// </summary>
        [Caption("分档机线别描述")]
        public string line_desc { get; set; }

        /// <summary>
        /// 车间编码
        /// </summary>
        [Caption("车间编码")]
        public string area_code { get; set; }

        /// <summary>
        /// 已启用
        /// </summary>
        [Caption("已启用")]
        public byte active_flag { get; set; }

        /// <summary>
        /// 默认分档位置
        /// </summary>
        [Caption("默认分档位置")]
        public string default_position { get; set; }
    }

    /// <summary>
    /// 排版机和焊接机对应关系（用于焊接扣料）
    /// </summary>
	[SugarTable("machine_map", "mes_level2_iface")]
    [Table("machine_map", "mes_level2_iface", AllProperties = true)]
    [Caption("排版机和焊接机对应关系（用于焊接扣料）")]
    public class machine_map
    {
        /// <summary>
        /// 排版机机台号
        /// </summary>
        [Caption("排版机机台号")]
        public string PBJwks_id { get; set; }

        /// <summary>
        /// 焊接机机台号
        /// </summary>
        [Caption("焊接机机台号")]
        public string HJJwks_id { get; set; }
    }

    /// <summary>
    /// 分档记录表
    /// </summary>
	[SugarTable("separator_request_log", "mes_level2_iface")]
    [Table("separator_request_log", "mes_level2_iface", AllProperties = true)]
    [Caption("分档记录表")]
    public class separator_request_log
    {
        /// <summary>
        /// ID
        /// </summary>
        [PrimaryKey]
        [Incremental]
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public long aiid { get; set; }

        /// <summary>
        /// 组件序列号
        /// </summary>
        [Caption("组件序列号")]
        public string serial_nbr { get; set; }

        /// <summary>
        /// 分档机线别
        /// </summary>
        [Caption("分档机线别")]
        public string line_id { get; set; }

        /// <summary>
        /// 档位
        /// </summary>
        [Caption("档位")]
        public string return_value { get; set; }

        /// <summary>
        /// 请求时间
        /// </summary>
        [Caption("请求时间")]
        public string request_time { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        [Caption("错误信息")]
        public string error_msg { get; set; }

        /// <summary>
        /// 使用的分档规则
        /// </summary>
        [Caption("使用的分档规则")]
        public string rule_string { get; set; }

        /// <summary>
        /// 垛位顺序
        /// </summary>
        [Caption("垛位顺序")]
        public int pack_seq { get; set; }

        /// <summary>
        /// 包装托盘
        /// </summary>
        [Caption("包装托盘")]
        public string pack_pallet { get; set; }

        /// <summary>
        /// 调用参数
        /// </summary>
        [Caption("调用参数")]
        [Column(ColumnType.NVarChar, 191)]
        public string request_body { get; set; }
    }

    /// <summary>
    /// 分档包装表
    /// </summary>
	[SugarTable("separator_pack_log", "mes_level2_iface")]
    [Table("separator_pack_log", "mes_level2_iface", AllProperties = true)]
    [Caption("分档包装表")]
    public class separator_pack_log
    {
        /// <summary>
        /// ID
        /// </summary>
        [PrimaryKey]
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true)]
        public string aiid { get; set; }

        /// <summary>
        /// 组件序列号
        /// </summary>
        [Caption("组件序列号")]
        public string serial_nbr { get; set; }

        /// <summary>
        /// 线别
        /// </summary>
        [Caption("线别")]
        public string line_id { get; set; }

        /// <summary>
        /// 垛位
        /// </summary>
        [Caption("垛位")]
        public string return_value { get; set; }

        /// <summary>
        /// 分档规则
        /// </summary>
        [Caption("分档规则")]
        public string rule_string { get; set; }

        /// <summary>
        /// 垛位顺序
        /// </summary>
        [Caption("垛位顺序")]
        public int pack_seq { get; set; }

        /// <summary>
        /// 包装托盘
        /// </summary>
        [Caption("包装托盘")]
        public string pack_pallet { get; set; }

        /// <summary>
        /// 请求时间
        /// </summary>
        [Caption("请求时间")]
        public string request_time { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        [Caption("错误信息")]
        public string error_msg { get; set; }

        /// <summary>
        /// 有效性标记
        /// </summary>
        [Caption("有效性标记")]
        public byte flag { get; set; }
    }

    /// <summary>
    /// 分档机位置
    /// </summary>
	[SugarTable("separator_positions", "mes_level2_iface")]
    [Table("separator_positions", "mes_level2_iface", AllProperties = true)]
    [Caption("分档机位置")]
    public class separator_positions
    {
        /// <summary>
        /// ID
        /// </summary>
        [Caption("ID")]
        public string separator_pos_id { get; set; }

        /// <summary>
        /// 位置描述
        /// </summary>
        [Caption("位置描述")]
        public string separator_pos_desc { get; set; }

        /// <summary>
        /// 分档机线别
        /// </summary>
        [Caption("分档机线别")]
        public string line_id { get; set; }

        /// <summary>
        /// 档位
        /// </summary>
        [Caption("档位")]
        public string return_value { get; set; }

        /// <summary>
        /// 已启用
        /// </summary>
        [Caption("已启用")]
        public byte active_flag { get; set; }

        /// <summary>
        /// 每个位置满拖数量.默认为0
        /// </summary>
        [Caption("每个位置满拖数量.默认为0")]
        public long full_qty { get; set; }
    }

    /// <summary>
    /// 分档机规则
    /// </summary>
	[SugarTable("Ruler_SeparatorRuleSetting", "mes_level2_iface")]
    [Table("Ruler_SeparatorRuleSetting", "mes_level2_iface", AllProperties = true)]
    [Caption("分档机规则")]
    public class Ruler_SeparatorRuleSetting
    {
        /// <summary>
        /// ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        [PrimaryKey]
        [Incremental]
        [Caption("ID")]
        public int id { get; set; }

        /// <summary>
        /// 工单号
        /// </summary>
        [Caption("工单号")]
        public string workorder { get; set; }

        /// <summary>
        /// 组件状态
        /// </summary>
        [Caption("组件状态")]
        public string Serial_status { get; set; }

        /// <summary>
        /// EL 等级
        /// </summary>
        [Caption("EL 等级")]
        public string El_Grade { get; set; }

        /// <summary>
        /// 外观等级
        /// </summary>
        [Caption("外观等级")]
        public string Exterior_grade { get; set; }

        /// <summary>
        /// 最终等级
        /// </summary>
        [Caption("最终等级")]
        public string Final_grade { get; set; }

        /// <summary>
        /// 功率等级
        /// </summary>
        [Caption("功率等级")]
        public string Power_grade { get; set; }

        /// <summary>
        /// 电流等级
        /// </summary>
        [Caption("电流等级")]
        public string Current_grade { get; set; }

        /// <summary>
        /// 车间
        /// </summary>
        [Caption("车间")]
        public string Work_areas { get; set; }

        /// <summary>
        /// 分档机线别
        /// </summary>
        [Caption("分档机线别")]
        public string Separator_lines { get; set; }

        /// <summary>
        /// 档位
        /// </summary>
        [Caption("档位")]
        public string Separator_positions { get; set; }

        /// <summary>
        /// 组件颜色
        /// </summary>
        [Caption("组件颜色")]
        public string Module_Color { get; set; }

        /// <summary>
        /// 电池片颜色
        /// </summary>
        [Caption("电池片颜色")]
        public string Battery_Color { get; set; }

        /// <summary>
        /// 工单设置温度
        /// </summary>
        [Caption("工单设置温度")]
        public string Temp_Gear { get; set; }

        /// <summary>
        /// 三码校验
        /// </summary>
        [Caption("三码校验")]
        public string MoreCode_Check { get; set; }

        /// <summary>
        /// 铭牌检验
        /// </summary>
        [Caption("铭牌检验")]
        public string Nameplate_detection { get; set; }

        /// <summary>
        /// 能效校验
        /// </summary>
        [Caption("能效校验")]
        public string Energy_detection { get; set; }

        /// <summary>
        /// 铭牌颜色校验
        /// </summary>
        [Caption("铭牌颜色校验")]
        public string Color_detection { get; set; }

        /// <summary>
        /// 接线盒等级
        /// </summary>
        [Caption("接线盒等级")]
        public string Jxh_grade { get; set; }

        /// <summary>
        /// 耐压结果
        /// </summary>
        [Caption("耐压结果")]
        public string ny_result { get; set; }
    }
    /// <summary>
    /// 分档机配置操作日志
    /// </summary>
	[SugarTable("Ruler_SeparatorRuleSetting_Log", "mes_level2_iface")]
    [Table("Ruler_SeparatorRuleSetting_Log", "mes_level2_iface", AllProperties = true)]
    [Caption("分档机配置操作日志")]
    public class Ruler_SeparatorRuleSetting_Log
    {
        /// <summary>
        /// ID
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        /// <summary>
        /// 工单号
        /// </summary>
		[Caption("工单号")]
        public string workorder { get; set; }

        /// <summary>
        /// 组件状态
        /// </summary>
		[Caption("组件状态")]
        public string Serial_status { get; set; }

        /// <summary>
        /// EL 等级
        /// </summary>
		[Caption("EL 等级")]
        public string El_Grade { get; set; }

        /// <summary>
        /// 外观等级
        /// </summary>
		[Caption("外观等级")]
        public string Exterior_grade { get; set; }

        /// <summary>
        /// 最终等级
        /// </summary>
		[Caption("最终等级")]
        public string Final_grade { get; set; }

        /// <summary>
        /// 功率等级
        /// </summary>
		[Caption("功率等级")]
        public string Power_grade { get; set; }

        /// <summary>
        /// 电流等级
        /// </summary>
		[Caption("电流等级")]
        public string Current_grade { get; set; }

        /// <summary>
        /// 车间
        /// </summary>
		[Caption("车间")]
        public string Work_areas { get; set; }

        /// <summary>
        /// 分档机线别
        /// </summary>
		[Caption("分档机线别")]
        public string Separator_lines { get; set; }

        /// <summary>
        /// 档位
        /// </summary>
		[Caption("档位")]
        public string Separator_positions { get; set; }

        /// <summary>
        /// 组件颜色
        /// </summary>
		[Caption("组件颜色")]
        public string Module_Color { get; set; }
        /// <summary>
        /// 电池片颜色
        /// </summary>
		[Caption("电池片颜色")]
        public string Battery_Color { get; set; }

        /// <summary>
        /// 工单设置温度
        /// </summary>
		[Caption("工单设置温度")]
        public string Temp_Gear { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
		[Caption("创建时间")]
        public string Create_time { get; set; }

        /// <summary>
        /// 操作
        /// </summary>
		[Caption("操作")]
        public string Operate { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
		[Caption("操作人")]
        public string Operator { get; set; }

        /// <summary>
        /// 三码校验
        /// </summary>
		[Caption("三码校验")]
        public string MoreCode_Check { get; set; }

        /// <summary>
        /// 铭牌检验
        /// </summary>
        [Caption("铭牌检验")]
        public string Nameplate_detection { get; set; }

        /// <summary>
        /// 能效校验
        /// </summary>
        [Caption("能效校验")]
        public string Energy_detection { get; set; }

        /// <summary>
        /// 铭牌颜色校验
        /// </summary>
        [Caption("铭牌颜色校验")]
        public string Color_detection { get; set; }

        /// <summary>
        /// 接线盒等级
        /// </summary>
        [Caption("接线盒等级")]
        public string Jxh_grade { get; set; }

        /// <summary>
        /// 不良类型
        /// </summary>
        [Caption("不良类型")]
        public string Defect_Group_String { get; set; }

        /// <summary>
        /// EL不良小类
        /// </summary>
        [Caption("EL不良小类")]
        public string Defect_type_String { get; set; }

        /// <summary>
        /// 耐压结果
        /// </summary>
        [Caption("耐压结果")]
        public string ny_result { get; set; }

    }

    /// <summary>
    /// 分档机配置不良类型关联
    /// </summary>
	[SugarTable("Ruler_SeparatorRuleSetting_defect_group", "mes_level2_iface")]
    [Table("Ruler_SeparatorRuleSetting_defect_group", "mes_level2_iface", AllProperties = true)]
    [Caption("分档机配置不良类型关联")]
    public class Ruler_SeparatorRuleSetting_defect_group
    {
        /// <summary>
        /// ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        [PrimaryKey]
        [Incremental]
        [Caption("ID")]
        public int id { get; set; }

        /// <summary>
        /// 配置 ID
        /// </summary>
        [Caption("配置 ID")]
        public int setting_id { get; set; }

        /// <summary>
        /// 不良大类 ID
        /// </summary>
        [Caption("不良大类 ID")]
        public int defect_group_id { get; set; }

        /// <summary>
        /// 不良大类名称
        /// </summary>
        [Caption("不良大类名称")]
        public string defect_group_name { get; set; }

        /// <summary>
        /// EL不良小类 ID
        /// </summary>
        [Caption("EL不良小类 ID")]
        public int defect_type_id { get; set; }

        /// <summary>
        /// EL不良小类名称
        /// </summary>
        [Caption("EL不良小类名称")]
        public string defect_type_name { get; set; }
    }

    /// <summary>
    /// IV 机台属性
    /// </summary>
	[SugarTable("config_wks_attribute", "mes_level2_iface")]
    [Table("config_wks_attribute", "mes_level2_iface", AllProperties = true)]
    [Caption("IV 机台属性")]
    public class config_wks_attribute
    {
        /// <summary>
        /// 机台号
        /// </summary>
        [Caption("机台号")]
        public string wks_id { get; set; }

        /// <summary>
        /// 参数名称
        /// </summary>
        [Caption("参数名称")]
        public string parm_name { get; set; }

        /// <summary>
        /// 参数描述
        /// </summary>
        [Caption("参数描述")]
        public string parm_desc { get; set; }

        /// <summary>
        /// 字符串值
        /// </summary>
        [Caption("字符串值")]
        public string parm_value_string { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        [Caption("更新时间")]
        public DateTime? parm_value_date { get; set; }

        /// <summary>
        /// 整数值
        /// </summary>
        [Caption("整数值")]
        public int? parm_value_int { get; set; }
    }

    /// <summary>
    /// IV
    /// </summary>
	[SugarTable("iv", "mes_level2_iface")]
    [Table("iv", "mes_level2_iface", AllProperties = true)]
    [Caption("IV")]
    public class iv
    {
        /// <summary>
        /// 组件序列号
        /// </summary>
        [Caption("组件序列号")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public string serial_nbr { get; set; }

        /// <summary>
        /// 机台号
        /// </summary>
        [Caption("机台号")]
        public string wks_id { get; set; }

        /// <summary>
        /// 测试时间
        /// </summary>
        [Caption("测试时间")]
        public DateTime wks_visit_date { get; set; }

        /// <summary>
        /// 最大功率
        /// </summary>
        [Caption("最大功率")]
        public decimal? pmax { get; set; }

        /// <summary>
        /// 开路电压
        /// </summary>
        [Caption("开路电压")]
        public decimal? voc { get; set; }

        /// <summary>
        /// 短路电流
        /// </summary>
        [Caption("短路电流")]
        public decimal? isc { get; set; }

        /// <summary>
        /// 填充因子
        /// </summary>
        [Caption("填充因子")]
        public decimal? ff { get; set; }

        /// <summary>
        /// 峰值电压
        /// </summary>
        [Caption("峰值电压")]
        public decimal? vpm { get; set; }

        /// <summary>
        /// 峰值电流
        /// </summary>
        [Caption("峰值电流")]
        public decimal? ipm { get; set; }

        /// <summary>
        /// 串联电阻
        /// </summary>
        [Caption("串联电阻")]
        public float? rs { get; set; }

        /// <summary>
        /// 并联电阻
        /// </summary>
        [Caption("并联电阻")]
        public float? rsh { get; set; }

        /// <summary>
        /// 转换效率
        /// </summary>
        [Caption("转换效率")]
        public float? eff { get; set; }

        /// <summary>
        /// （由 IV 设备定义）
        /// </summary>
        [Caption("（由 IV 设备定义）")]
        public decimal? env_temp { get; set; }

        /// <summary>
        /// （由 IV 设备定义）
        /// </summary>
        [Caption("（由 IV 设备定义）")]
        public decimal? surf_temp { get; set; }

        /// <summary>
        /// （由 IV 设备定义）
        /// </summary>
        [Caption("（由 IV 设备定义）")]
        public decimal? temp { get; set; }

        /// <summary>
        /// IV 文件路径
        /// </summary>
        [Caption("IV 文件路径")]
        public string ivfile_path { get; set; }

        /// <summary>
        /// （由 IV 设备定义）
        /// </summary>
        [Caption("（由 IV 设备定义）")]
        public string sun_ref { get; set; }

        /// <summary>
        /// （由 IV 设备定义）
        /// </summary>
        [Caption("（由 IV 设备定义）")]
        public string std_isc { get; set; }

        /// <summary>
        /// （由 IV 设备定义）
        /// </summary>
        [Caption("（由 IV 设备定义）")]
        public string isnew { get; set; }

        /// <summary>
        /// （由 IV 设备定义）
        /// </summary>
        [Caption("（由 IV 设备定义）")]
        public int? Insol { get; set; }

        /// <summary>
        /// （由 IV 设备定义）
        /// </summary>
        [Caption("（由 IV 设备定义）")]
        public string sweep_time { get; set; }

        /// <summary>
        /// （由 IV 设备定义）
        /// </summary>
        [Caption("（由 IV 设备定义）")]
        public string sweep_direction { get; set; }

        /// <summary>
        /// （由 IV 设备定义）
        /// </summary>
        [Caption("（由 IV 设备定义）")]
        public string sweep_mode { get; set; }

        /// <summary>
        /// （由 IV 设备定义）
        /// </summary>
        [Caption("（由 IV 设备定义）")]
        public string lti { get; set; }

        /// <summary>
        /// （由 IV 设备定义）
        /// </summary>
        [Caption("（由 IV 设备定义）")]
        public string isc_moncell { get; set; }

        /// <summary>
        /// 用户
        /// </summary>
        [Caption("用户")]
        public string Operator { get; set; }

        /// <summary>
        /// 工装信息
        /// </summary>
        [Caption("工装信息")]
        public string jigname { get; set; }

        /// <summary>
        /// 参考电池温度
        /// </summary>
        [Caption("参考电池温度")]
        public string retemp { get; set; }

        /// <summary>
        /// 是否修正光强
        /// </summary>
        [Caption("是否修正光强")]
        public string irrcali { get; set; }
    }

    /// <summary>
    /// 耐压记录
    /// </summary>
	[SugarTable("YD9860_Data", "mes_level2_iface")]
    [Table("YD9860_Data", "mes_level2_iface", AllProperties = true)]
    [Caption("耐压记录")]
    public class YD9860_Data
    {
        /// <summary>
        /// ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        [Caption("ID")]
        public int id { get; set; }

        /// <summary>
        /// 组件序列号
        /// </summary>
        [Caption("组件序列号")]
        public string barcode { get; set; }

        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string line_no { get; set; }

        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string para1 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string set11 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string test11 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string set2hi1 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string set2lo1 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string test21 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string result1 { get; set; }

        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string para2 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string set12 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string test12 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string set2hi2 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string set2lo2 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string test22 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string result2 { get; set; }

        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string para3 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string set13 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string test13 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string set2hi3 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string set2lo3 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string test23 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string result3 { get; set; }

        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string para4 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string set14 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string test14 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string set2hi4 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string set2lo4 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string test24 { get; set; }
        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string result4 { get; set; }

        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string start { get; set; }

        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string finish { get; set; }

        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string total_sec { get; set; }

        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public string result { get; set; }

        /// <summary>
        /// （由设备定义）
        /// </summary>
        [Caption("（由设备定义）")]
        public DateTime create_time { get; set; }
    }
}
