using System;

using Apewer;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
	/// <summary>包装规则</summary>
	[Apewer.Source.Table("config_pack_rule", "mes_main", AllProperties = true)]
	[SqlSugar.SugarTable("config_pack_rule", "mes_main")]
	[Apewer.Caption("包装规则")]
	public partial class config_pack_rule
	{
		/// <summary>包装线体</summary>
		[SqlSugar.SugarColumn(IsPrimaryKey = true)]
		[Apewer.Caption("机台号")]
		public string wks_id { get; set; }

		/// <summary>规则参数：单托组件块数</summary>
		[Apewer.Caption("组件块数")]
		public int pack_qty { get; set; }

		/// <summary>最后更新时间</summary>
		[Apewer.Caption("更新时间")]
		public System.DateTime? last_update_time { get; set; }

		/// <summary>最后更新用户</summary>
		[Apewer.Caption("操作人")]
		public string last_update_user { get; set; }

		/// <summary>最后更新设备</summary>
		[Apewer.Caption("设备名")]
		public string last_update_machinename { get; set; }

		/// <summary>最小功率</summary>
		[Apewer.Caption("最小功率")]
		public string MinPower { get; set; }

		/// <summary>最大功率</summary>
		[Apewer.Caption("最大功率")]
		public string MaxPower { get; set; }

		/// <summary>功率等级</summary>
		[Apewer.Caption("功率等级")]
		public string PowerGrade { get; set; }

		/// <summary>是否优先使用工单规则</summary>
		[Apewer.Caption("是否优先使用工单规则")]
		public int IsWoFrist { get; set; }

		/// <summary>检查产品</summary>
		[Apewer.Caption("检查产品")]
		public string check_product { get; set; } = "N";

		/// <summary>检查工单</summary>
		[Apewer.Caption("检查工单")]
		public string check_wo { get; set; } = "N";

		/// <summary>检查功率</summary>
		[Apewer.Caption("检查功率")]
		public string check_power { get; set; } = "N";

		/// <summary>检查电流</summary>
		[Apewer.Caption("检查电流")]
		public string check_current { get; set; } = "N";

		/// <summary>检查颜色</summary>
		[Apewer.Caption("检查颜色")]
		public string check_color { get; set; } = "N";

		/// <summary>检查等级</summary>
		[Apewer.Caption("检查等级")]
		public string check_grade { get; set; } = "N";

		/// <summary>检查销售订单</summary>
		[Apewer.Caption("检查销售订单")]
		public string check_so { get; set; } = "N";

		/// <summary>检查玻璃供应商</summary>
		[Apewer.Caption("检查玻璃供应商")]
		public string check_glass_supplier { get; set; } = "N";

		/// <summary>检查玻璃厚度</summary>
		[Apewer.Caption("检查玻璃厚度")]
		public string check_glass_thickness { get; set; } = "N";

		/// <summary>检查边框厚度</summary>
		[Apewer.Caption("检查边框厚度")]
		public string check_frame_thickness { get; set; } = "N";

		/// <summary>检查接线盒长度</summary>
		[Apewer.Caption("检查接线盒长度")]
		public string check_jbox_wirelength { get; set; } = "N";

		/// <summary>检查电池片颜色</summary>
		[Apewer.Caption("检查电池片颜色")]
		public string check_cell_color { get; set; } = "N";

		/// <summary>检查是否降级</summary>
		[Apewer.Caption("检查降级")]
		public string check_isDemotion_module { get; set; } = "N";

		/// <summary>是否三码校验（目前只做页面限制，业务不做卡控）</summary>
		[Apewer.Caption("是否三码校验（龙启定制_目前只做页面限制，业务不做卡控）")]
		public string check_threecode_test { get; set; } = "N";

		/// <summary>背板厂家卡控</summary>
		[Apewer.Caption("背板厂家卡控")]
		public string check_bksheet_supplier { get; set; } = "N";

		/// <summary>背板型号卡控</summary>
		[Apewer.Caption("背板型号卡控")]
		public string check_bksheet_moduletype { get; set; } = "N";

		/// <summary>电池片厂家卡控</summary>
		[Apewer.Caption("电池片厂家卡控")]
		public string check_cell_supplier { get; set; } = "N";

		/// <summary>电池片类型卡控</summary>
		[Apewer.Caption("电池片类型卡控")]
		public string check_cell_type { get; set; } = "N";

		/// <summary>电池片尺寸卡控</summary>
		[Apewer.Caption("电池片尺寸卡控")]
		public string check_cell_size { get; set; } = "N";

		/// <summary>电池片网版卡控</summary>
		[Apewer.Caption("电池片网版卡控")]
		public string check_cell_screenprintingplate { get; set; } = "N";

		/// <summary>电池片等级卡控</summary>
		[Apewer.Caption("电池片等级卡控")]
		public string check_cell_grade { get; set; } = "N";

		/// <summary>防伪码卡控</summary>
		[Apewer.Caption("防伪码卡控")]
		public string check_securityCode { get; set; } = "N";

		/// <summary>rfid卡控</summary>
		[Apewer.Caption("rfid卡控")]
		public string check_rfid { get; set; } = "N";

		/// <summary>接线盒图片卡控</summary>
		[Apewer.Caption("线盒图片卡控")]
		public string check_jboxpic { get; set; } = "N";

		/// <summary>IV图片卡控</summary>
		[Apewer.Caption("IV图片卡控")]
		public string check_ivpic { get; set; } = "N";

		/// <summary>耐压卡控</summary>
		[Apewer.Caption("耐压卡控")]
		public string check_ny { get; set; } = "N";

		/// <summary>三码校验卡控(二码+IV)</summary>
		[Apewer.Caption("三码检验卡控")]
		public string check_sm { get; set; } = "N";
	}
}
