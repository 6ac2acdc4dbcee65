/*
 * Maps one row of the mes_main config_mat_cell_attr_log table for the Apewer and SqlSugar data
 * layers. It has the same shape as config_mat_attr_log but has no part_type. A row holds a cell
 * lot's attribute value and value code beside their new counterparts, with the user and time.
 */
using System;

using Apewer;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
	/// <summary>电池属性值日志</summary>
	[Apewer.Source.Table("config_mat_cell_attr_log", "mes_main", AllProperties = true)]
	[SqlSugar.SugarTable("config_mat_cell_attr_log", "mes_main")]
	[Apewer.Caption("电池属性值日志")]
	public partial class config_mat_cell_attr_log
	{
		/// <summary>料号</summary>
		[Apewer.Caption("料号")]
		public string part_nbr { get; set; }

		/// <summary>子批号</summary>
		[Apewer.Caption("子批号")]
		public string lot_nbr { get; set; }

		/// <summary>属性代码</summary>
		[Apewer.Caption("属性代码")]
		public string attr_code { get; set; }

		/// <summary>物料具体信息</summary>
		[Apewer.Caption("属性值")]
		public string attr_value { get; set; }

		/// <summary>属性值代码</summary>
		[Apewer.Caption("属性值代码")]
		public string attr_valuecode { get; set; }

		/// <summary>
		/// New attribute value, stored next to attr_value so that both versions stay in one row.
		/// </summary>
		[Apewer.Caption("新属性值")]
		public string attr_value_new { get; set; }

		/// <summary>
		/// New value code, matched with attr_valuecode just as attr_value_new matches attr_value.
		/// </summary>
		[Apewer.Caption("新属性值代码")]
		public string attr_valuecode_new { get; set; }

		/// <summary>用户</summary>
		[Apewer.Caption("用户")]
		public string userid { get; set; }

		/// <summary>时间</summary>
		[Apewer.Caption("时间")]
		public DateTime? inserttime { get; set; }
	}
}
