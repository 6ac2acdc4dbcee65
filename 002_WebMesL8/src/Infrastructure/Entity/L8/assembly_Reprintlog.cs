using System;

using Apewer;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
	/// <summary>组件生码补打原因</summary>
	[Apewer.Source.Table("assembly_Reprintlog", "mes_main", AllProperties = true)]
	[SqlSugar.SugarTable("assembly_Reprintlog", "mes_main")]
	[Apewer.Caption("补打日志")]
	public class assembly_Reprintlog
	{
		/// <summary>ID</summary>
		[SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
		[Apewer.Caption("ID")]
		public int ID { get; set; }

		/// <summary>序列号</summary>
		[Apewer.Caption("组件序列号")]
		public string serial_nbr { get; set; }

		/// <summary>打印模板</summary>
		[Apewer.Caption("打印模板")]
		public string PrintTemplate { get; set; }

		/// <summary>流程</summary>
		[Apewer.Caption("流程")]
		public string process_name { get; set; }

		/// <summary>时间</summary>
		[Apewer.Caption("创建时间")]
		public System.DateTime create_date { get; set; }

		/// <summary>操作人</summary>
		[Apewer.Caption("OP ID")]
		public string op_id { get; set; }

		/// <summary>客户端名称</summary>
		[Apewer.Caption("PC ID")]
		public string pc_id { get; set; }

		/// <summary>补打原因</summary>
		[Apewer.Caption("原因")]
		public string Reason { get; set; }
	}
}
