using System;

using Apewer;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
	/// <summary>条码段记录</summary>
	[Apewer.Source.Table("rule_seq_ctrl_assembly_ALL", "mes_main", AllProperties = true)]
	[SqlSugar.SugarTable("rule_seq_ctrl_assembly_ALL", "mes_main")]
	[Apewer.Caption("条码段记录")]
	public class rule_seq_ctrl_assembly_ALL
	{
		/// <summary>前缀</summary>
		[Apewer.Caption("前缀")]
		public string prefix { get; set; }

		/// <summary>后缀</summary>
		[Apewer.Caption("后缀")]
		public string suffix { get; set; }

		/// <summary>流水码</summary>
		[Apewer.Caption("流水码")]
		public int WaterCode { get; set; }

		/// <summary>起始</summary>
		[Apewer.Caption("起始")]
		public int BeginLot { get; set; }

		/// <summary>结束</summary>
		[Apewer.Caption("结束")]
		public int EndLot { get; set; }

		/// <summary>时间</summary>
		[Apewer.Caption("时间")]
		public System.DateTime CreatTime { get; set; }

		/// <summary>操作人</summary>
		[Apewer.Caption("操作人")]
		public string CreatUser { get; set; }
	}
}
