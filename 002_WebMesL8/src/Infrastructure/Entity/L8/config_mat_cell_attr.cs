using Apewer;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
	/// <summary>电池片物料属性</summary>
	[Apewer.Source.Table("config_mat_cell_attr", "mes_main", AllProperties = true)]
	[SqlSugar.SugarTable("config_mat_cell_attr", "mes_main")]
	[Apewer.Caption("电池片物料属性")]
	public partial class config_mat_cell_attr
	{
		/// <summary>子批号</summary>
		[SqlSugar.SugarColumn(IsPrimaryKey = true)]
		[Apewer.Caption("子批号")]
		public string lot_nbr { get; set; }

		/// <summary>料号</summary>
		[Apewer.Caption("料号")]
		public string part_nbr { get; set; }

		/// <summary>属性代码</summary>
		[SqlSugar.SugarColumn(IsPrimaryKey = true)]
		[Apewer.Caption("属性代码")]
		public string attr_code { get; set; }

		/// <summary>物料具体信息</summary>
		[Apewer.Caption("属性值")]
		public string attr_value { get; set; }

		/// <summary>属性值代码</summary>
		[Apewer.Caption("属性值编码")]
		public string attr_valuecode { get; set; }
	}
}
