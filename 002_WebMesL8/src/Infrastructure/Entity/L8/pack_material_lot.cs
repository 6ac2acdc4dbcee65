using System;

using Apewer;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
	/// <summary>子批</summary>
	[Apewer.Source.Table("pack_material_lot", "mes_main", AllProperties = true)]
	[SqlSugar.SugarTable("pack_material_lot", "mes_main")]
	[Apewer.Caption("子批")]
	public class pack_material_lot
	{
		/// <summary>子批号</summary>
		[SqlSugar.SugarColumn(IsPrimaryKey = true)]
		[Apewer.Source.PrimaryKey]
		[Apewer.Caption("子批号")]
		public string lot_nbr { get; set; }

		/// <summary>数量</summary>
		[Apewer.Caption("数量")]
		public decimal? lot_qty { get; set; }

		/// <summary>时间</summary>
		[Apewer.Caption("时间")]
		public System.DateTime create_date { get; set; }

		/// <summary>料号</summary>
		[Apewer.Caption("料号")]
		public string part_nbr { get; set; }

		/// <summary>供应商</summary>
		[Apewer.Caption("供应商")]
		public string supplier_code { get; set; }

		/// <summary>原材料第二供应商</summary>
		[Apewer.Caption("第二供应商")]
		public string second_supplier_code { get; set; }

		/// <summary>供应商批次</summary>
		[Apewer.Caption("供应商批次号")]
		public string supplier_lot { get; set; }

		/// <summary>母批号</summary>
		[Apewer.Caption("母批号")]
		public string orig_batch_nbr { get; set; }

		/// <summary>工单</summary>
		[Apewer.Source.PrimaryKey]
		[Apewer.Caption("工单号")]
		public string workorder { get; set; }

		/// <summary>计划号</summary>
		[Apewer.Caption("计划号")]
		public string schedule_nbr { get; set; }

		/// <summary>机台号</summary>
		[Apewer.Caption("机台号")]
		public string wks_id { get; set; }

		/// <summary>单位</summary>
		[Apewer.Caption("单位")]
		public string uom { get; set; }

		/// <summary>剩余数量</summary>
		[Apewer.Caption("剩余量")]
		public decimal? lot_qty_remaining { get; set; }

		/// <summary>单耗</summary>
		[Apewer.Caption("单耗")]
		public decimal serial_requirement { get; set; }

		/// <summary>操作人</summary>
		[Apewer.Caption("操作人")]
		public string @operator { get; set; }

		/// <summary>预警数量</summary>
		[Apewer.Caption("预警数量")]
		public decimal? damage_qty { get; set; }

		/// <summary>标记</summary>
		[Apewer.Caption("标记")]
		public string mark { get; set; }

		/// <summary>机损数量</summary>
		[Apewer.Caption("机损数量")]
		public long mcn { get; set; }

		/// <summary>ng数量</summary>
		[Apewer.Caption("ng数量")]
		public long ngn { get; set; }

		/// <summary>用与原材料分批显示与否，0:显示，1:不显示</summary>
		[Apewer.Caption("用与原材料分批显示与否，0:显示，1:不显示")]
		public int is_show { get; set; }

		/// <summary>退库数量</summary>
		[Apewer.Caption("退库数量")]
		public double back_qty { get; set; }

		/// <summary>胶类型</summary>
		[Apewer.Caption("胶类型")]
		public string gluetype { get; set; }

		/// <summary>数据来源</summary>
		[Apewer.Caption("数据来源")]
		public string source { get; set; }
	}
}
