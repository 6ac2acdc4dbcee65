using Apewer;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
	/// <summary>组件信息聚合</summary>
	[Apewer.Source.Table("assembly_basis", "mes_main", AllProperties = true)]
	[SqlSugar.SugarTable("assembly_basis", "mes_main")]
	[Apewer.Caption("组件聚合信息")]
	public class assembly_basis
	{
		/// <summary>组件序列号</summary>
		[SqlSugar.SugarColumn(IsPrimaryKey = true)]
		[Apewer.Caption("组件序列号")]
		public string serial_nbr { get; set; }

		/// <summary>工单号</summary>
		[Apewer.Caption("工单号")]
		public string workorder { get; set; }

		/// <summary>产品编码</summary>
		[Apewer.Caption("产品编码")]
		public string product_code { get; set; }

		/// <summary>计划号</summary>
		[Apewer.Caption("计划号")]
		public string schedule_nbr { get; set; }

		/// <summary>电池片料号</summary>
		[Apewer.Caption("电池篇料号")]
		public string cell_part_nbr { get; set; }

		/// <summary>电池片批号</summary>
		[Apewer.Caption("电池片子批号")]
		public string cell_lot_nbr { get; set; }

		/// <summary>电池片原始供应商</summary>
		[Apewer.Caption("电池盘供应商")]
		public string cell_supplier_code { get; set; }

		/// <summary>玻璃料号</summary>
		[Apewer.Caption("玻璃料号")]
		public string glass_part_nbr { get; set; }

		/// <summary>玻璃原始供应商</summary>
		[Apewer.Caption("玻璃供应商")]
		public string glass_supplier_code { get; set; }

		/// <summary>玻璃批号</summary>
		[Apewer.Caption("玻璃子批号")]
		public string glass_lot_nbr { get; set; }

		/// <summary>EVA 料号</summary>
		[Apewer.Caption("EVA 料号")]
		public string eva_part_nbr { get; set; }

		/// <summary>EVA 供应商代码</summary>
		[Apewer.Caption("EVA 供应商")]
		public string eva_supplier_code { get; set; }

		/// <summary>EVA 子批号</summary>
		[Apewer.Caption("EVA 子批号")]
		public string eva_lot_nbr { get; set; }

		/// <summary>背板料号</summary>
		[Apewer.Caption("背板料号")]
		public string bks_part_nbr { get; set; }

		/// <summary>背板供应商</summary>
		[Apewer.Caption("背板供应商")]
		public string bks_supplier_code { get; set; }

		/// <summary>背板批次</summary>
		[Apewer.Caption("背板子批号")]
		public string bks_lot_nbr { get; set; }

		/// <summary>边框料号</summary>
		[Apewer.Caption("边框料号")]
		public string frame_part_nbr { get; set; }

		/// <summary>边框供应商</summary>
		[Apewer.Caption("边框供应商")]
		public string frame_supplier_code { get; set; }

		/// <summary>边框批次</summary>
		[Apewer.Caption("边框子批号")]
		public string frame_lot_nbr { get; set; }

		/// <summary>接线盒料号</summary>
		[Apewer.Caption("接线盒料号")]
		public string jbox_part_nbr { get; set; }

		/// <summary>接线盒供应商</summary>
		[Apewer.Caption("接线盒供应商")]
		public string jbox_supplier_code { get; set; }

		/// <summary>接线盒子批号</summary>
		[Apewer.Caption("接线盒子批号")]
		public string jbox_lot_nbr { get; set; }

		/// <summary>汇流条料号</summary>
		[Apewer.Caption("汇流条料号")]
		public string huiliu_part_nbr { get; set; }

		/// <summary>汇流条供应商</summary>
		[Apewer.Caption("汇流条供应商")]
		public string huiliu_supplier_code { get; set; }

		/// <summary>汇流条子批号</summary>
		[Apewer.Caption("汇流条子批号")]
		public string huiliu_lot_nbr { get; set; }

		/// <summary>互联条料号</summary>
		[Apewer.Caption("互联条料号")]
		public string hulian_part_nbr { get; set; }

		/// <summary>互联条供应商</summary>
		[Apewer.Caption("互联条供应商")]
		public string hulian_supplier_code { get; set; }

		/// <summary>互联条子批号</summary>
		[Apewer.Caption("互联条子批号")]
		public string hulian_lot_nbr { get; set; }

		/// <summary>胶料号</summary>
		[Apewer.Caption("胶料号")]
		public string glue_part_nbr { get; set; }

		/// <summary>胶供应商</summary>
		[Apewer.Caption("胶供应商")]
		public string glue_supplier_code { get; set; }

		/// <summary>胶批次</summary>
		[Apewer.Caption("胶子批号")]
		public string glue_lot_nbr { get; set; }

		/// <summary>焊料料号</summary>
		[Apewer.Caption("焊料料号")]
		public string solder_part_nbr { get; set; }

		/// <summary>焊料供应商</summary>
		[Apewer.Caption("焊料供应商")]
		public string solder_supplier_code { get; set; }

		/// <summary>订单需求号</summary>
		[Apewer.Caption("订单需求号")]
		public string pro_req_num { get; set; }
	}
}
