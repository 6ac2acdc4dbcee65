/*
 * Maps the mes_main seq_ctrl_assembly_oem table. SqlSugar keys it on presuffix, one string that
 * holds both prefix and suffix, and an integer serial number sits beside it.
 */
using Apewer;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
	/// <summary>生码前后缀与生码数</summary>
	[Apewer.Source.Table("seq_ctrl_assembly_oem", "mes_main", AllProperties = true)]
	[SqlSugar.SugarTable("seq_ctrl_assembly_oem", "mes_main")]
	[Apewer.Caption("生码前后缀与生码数")]
	public class seq_ctrl_assembly_oem
	{
		/// <summary>前缀、后缀</summary>
		[SqlSugar.SugarColumn(IsPrimaryKey = true)]
		[Apewer.Caption("前缀、后缀")]
		public string presuffix { get; set; }

		/// <summary>流水码</summary>
		[Apewer.Caption("流水码")]
		public int seq_nbr
		{
			// A plain auto-property, so the stored serial number is limited to the Int32 range.
			get; set;
		}
	}
}
