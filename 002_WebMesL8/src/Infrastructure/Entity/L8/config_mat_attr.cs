using Apewer;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
	/// <summary>物料属性</summary>
	[Apewer.Source.Table("config_mat_attr", "mes_main", AllProperties = true)]
	[SqlSugar.SugarTable("config_mat_attr", "mes_main")]
	[Apewer.Caption("物料属性")]
	public class config_mat_attr
	{
		/// <summary>料号</summary>
		[SqlSugar.SugarColumn(IsPrimaryKey = true)]
		[Apewer.Caption("料号")]
		public string part_nbr { get; set; }

		/// <summary>材料类别(对应product_type表)</summary>
		[Apewer.Caption("材料类型")]
		public string part_type { get; set; }

		/// <summary>属性代码</summary>
		[SqlSugar.SugarColumn(IsPrimaryKey = true)]
		[Apewer.Caption("属性代码")]
		public string attr_code { get; set; }

		/// <summary>物料具体信息</summary>
		[Apewer.Caption("材料具体信息")]
		public string attr_value { get; set; }

		/// <summary>属性值代码</summary>
		[Apewer.Caption("属性值代码")]
		public string attr_valuecode { get; set; }
	}
}
