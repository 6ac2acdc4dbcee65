/*
 * Maps one pallet-replacement record within a container to the closetIn_pallets_replace table in
 * the mes_main schema, with attributes read by both the Apewer and SqlSugar mappings. aiid is
 * marked as the SqlSugar primary key without IsIdentity, so SqlSugar sends the caller's value on
 * insert rather than treating it as database-generated.
 */
using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 拼柜替换记录。
    /// </summary>
    [Caption("拼柜替换记录")]
    [Table("closetIn_pallets_replace", "mes_main", AllProperties = true)]
    [SugarTable("closetIn_pallets_replace", "mes_main")]
    public class closetIn_pallets_replace
    {

        /// <summary>
        /// The empty parameterless constructor lets the ORMs create instances when reading rows;
        /// until set, strings are null, aiid is 0 and create_date is DateTime.MinValue.
        /// </summary>
        public closetIn_pallets_replace()
        {

        }

        /// <summary>
        /// ID。
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true)]
        public Int64 aiid { get; set; }

        /// <summary>
        /// 柜号。
        /// </summary>
        [Caption("柜号")]
        public String container_nbr { get; set; }

        /// <summary>
        /// 原托盘号。
        /// </summary>
        [Caption("原托盘号")]
        public String ori_pallet_nbr { get; set; }

        /// <summary>
        /// 新托盘号。
        /// </summary>
        [Caption("新托盘号")]
        public String new_pallet_nbr { get; set; }

        /// <summary>
        /// 备注。
        /// </summary>
        [Caption("备注")]
        public String comments { get; set; }

        /// <summary>
        /// 替换时间。
        /// </summary>
        [Caption("替换时间")]
        public DateTime create_date { get; set; }

        /// <summary>
        /// 操作人。
        /// </summary>
        [Caption("操作人")]
        public String Operator { get; set; }

        /// <summary>
        /// 机器名。
        /// </summary>
        [Caption("机器名")]
        public String machine_name { get; set; }
    }
}
