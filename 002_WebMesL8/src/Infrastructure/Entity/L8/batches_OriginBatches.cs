using System;

using Apewer;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
	/// <summary>母批</summary>
	[Apewer.Source.Table("batches_OriginBatches", "mes_main", AllProperties = true)]
	[SqlSugar.SugarTable("batches_OriginBatches", "mes_main")]
	[Apewer.Caption("母批")]
	public class batches_OriginBatches
	{
		/// <summary>ID</summary>
		[Apewer.Source.PrimaryKey]
		[Apewer.Source.Incremental]
		[SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
		[Apewer.Caption("ID")]
		public int id { get; set; }

		/// <summary>工单号</summary>
		[Apewer.Caption("工单号")]
		public string workorder { get; set; }

		/// <summary>料号</summary>
		[Apewer.Caption("料号")]
		public string part_nbr { get; set; }

		/// <summary>批号</summary>
		[Apewer.Caption("批号")]
		public string orig_batch_nbr { get; set; }

		/// <summary>材料类别</summary>
		[Apewer.Caption("物料类别")]
		public string part_type { get; set; }

		/// <summary>单位</summary>
		[Apewer.Caption("单位")]
		public string uom { get; set; }

		/// <summary>数量</summary>
		[Apewer.Caption("发料数量")]
		public decimal originIssue_qty { get; set; }

		/// <summary>剩余量</summary>
		[Apewer.Caption("剩余数量")]
		public decimal surplus_qty { get; set; }

		/// <summary>使用数量</summary>
		[Apewer.Caption("使用数量")]
		public decimal used_qty { get; set; }

		/// <summary>损坏数量</summary>
		[Apewer.Caption("损坏数量(备用)")]
		public decimal? damage_qty { get; set; }

		/// <summary>ERP处理状态</summary>
		[Apewer.Caption("ERP/本地生成")]
		public string ERP_Flag { get; set; }

		/// <summary>备注</summary>
		[Apewer.Caption("备注")]
		public string remark { get; set; }

		/// <summary>操作人</summary>
		[Apewer.Caption("操作人")]
		public string @operator { get; set; }

		/// <summary>时间</summary>
		[Apewer.Caption("时间")]
		public DateTime? CreateDate { get; set; }

		/// <summary>供应商编码</summary>
		[Apewer.Caption("原材料原始供应商")]
		public string supplier_code { get; set; }

		/// <summary>供应商编码2</summary>
		[Apewer.Caption("原材料第二供应商")]
		public string second_supplier_code { get; set; }

		/// <summary>退库数量</summary>
		[Apewer.Caption("母批退库量")]
		public double back_qty { get; set; }

		/// <summary>胶类型</summary>
		[Apewer.Caption("胶类型")]
		public string gluetype { get; set; }

		/// <summary>WMS同步过来仓库名称</summary>
		[Apewer.Caption("WMS同步过来仓库名称")]
		public string StockName { get; set; }

		/// <summary>定制字段</summary>
		[Apewer.Caption("衡水英利定制字段")]
		public string is_ok { get; set; }

		/// <summary>片源批号</summary>
		[Apewer.Caption("片源批号")]
		public string base_lot_num { get; set; }
	}
}
