using System;

using Apewer;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
	/// <summary>合批日志记录</summary>
	[Apewer.Source.Table("MergeLot_Log", "mes_main", AllProperties = true)]
	[SqlSugar.SugarTable("MergeLot_Log", "mes_main")]
	[Apewer.Caption("合批日志记录")]
	public class MergeLot_Log
	{
		/// <summary>ID</summary>
		[Apewer.Source.PrimaryKey]
		[Apewer.Source.Incremental]
		[SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
		[Apewer.Caption("ID")]
		public long ID { get; set; }

		/// <summary>用户</summary>
		[Apewer.Caption("用户")]
		public string Username { get; set; }

		/// <summary>创建时间</summary>
		[Apewer.Caption("时间")]
		public System.DateTime Create_Date { get; set; }

		/// <summary>主批次号</summary>
		[Apewer.Caption("主批次")]
		public string Main_Batch { get; set; }

		/// <summary>被合批次</summary>
		[Apewer.Caption("被合批次")]
		public string Passive_Batch { get; set; }

		/// <summary>数量</summary>
		[Apewer.Caption("数量")]
		public string Lot_Qty { get; set; }

		/// <summary>工单号</summary>
		[Apewer.Caption("工单号")]
		public string WorkOrder { get; set; }
	}
}
