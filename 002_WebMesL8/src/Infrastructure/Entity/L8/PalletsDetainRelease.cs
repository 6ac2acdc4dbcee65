/*
 * Holds one pallet detain/release record in mes_main, keyed through the inherited Record and
 * stamped with Created and Updated. Besides the pallet's packing data it carries pallet_status, an
 * operation status (its caption gives 1 as detained, which blocks warehouse-entry applications and
 * pallet deletion), a status-change code and the operator. pack_time is not assigned directly: it
 * is formatted from pack_date on every read, so writers must fill pack_date. pallet_qty is a Byte,
 * which limits the block count to 0–255, and statusChange maps to the column status_change.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 托盘扣留释放
    /// </summary>
    [Caption("托盘扣留释放")]
    [Table("pallets_detain_release", "mes_main", AllProperties = true)]
    [SugarTable("pallets_detain_release", "mes_main")]
    public class PalletsDetainRelease : Record, IRecordStamp, IRecord
    {
        public PalletsDetainRelease()
        {
            // Sets the inherited Flag to 1 on every newly constructed record, before any property
            // is assigned.
            Flag = 1;
        }

        /// <summary>
        /// Stamp stored as a long in column _created. CreatedLucid below turns it back into a
        /// DateTime and formats it.
        /// </summary>
        [Caption("创建时间")]
        [Column("_created", ColumnType.Number191)]
        public long Created { get; set; }

        /// <summary>
        /// Getter-only, so it cannot be assigned and always follows the current Created value.
        /// </summary>
        public string CreatedLucid { get => Created.DateTime().Lucid(); }

        /// <summary>
        /// Follows the same scheme as Created, stored in column _updated.
        /// </summary>
        [Caption("更新时间")]
        [Column("_updated", ColumnType.Number191)]
        public long Updated { get; set; }

        /// <summary>
        /// Getter-only view of Updated, formatted the same way as CreatedLucid.
        /// </summary>
        public string UpdatedLucid { get => Updated.DateTime().Lucid(); }

        /// <summary>
        /// 自动生成戳。
        /// </summary>
        public long GenerateStamp() => DateTime.Now.Stamp();

        /// <summary>
        /// 托盘号
        /// </summary>
        [Caption("托盘号")]
        [Column("pallet_nbr", ColumnType.Number191)]
        public string pallet_nbr { get; set; }

        /// <summary>
        /// 块数
        /// </summary>
        [Caption("块数")]
        [Column("pallet_qty", ColumnType.Number191)]
        public Byte pallet_qty { get; set; }

        /// <summary>
        /// 包装时间
        /// </summary>
        [Caption("包装时间")]
        [Column("pack_time", ColumnType.Number191)]
        public string pack_time { get => pack_date.Lucid(true, true, true, false); }

        /// <summary>
        /// 托盘打印时间
        /// </summary>
        [Caption("包装时间")]
        public DateTime pack_date { get; set; }

        /// <summary>
        /// 产品编码
        /// </summary>
        [Caption("产品编码")]
        [Column("product_code", ColumnType.Number191)]
        public string product_code { get; set; }

        /// <summary>
        /// 工单
        /// </summary>
        [Caption("工单号")]
        [Column("workorder", ColumnType.Number191)]
        public string workorder { get; set; }

        /// <summary>
        /// 功率等级
        /// </summary>
        [Caption("功率等级")]
        [Column("power_grade", ColumnType.Number191)]
        public short power_grade { get; set; }

        /// <summary>
        /// 等级
        /// </summary>
        [Caption("最终等级")]
        [Column("final_grade", ColumnType.Number191)]
        public string final_grade { get; set; }

        /// <summary>
        /// 电流等级
        /// </summary>
        [Caption("电流等级")]
        [Column("current_grade", ColumnType.Number191)]
        public string current_grade { get; set; }
        /// <summary>
        /// 电池盘颜色
        /// </summary>
        [Caption("电池盘颜色")]
        [Column("cell_color", ColumnType.Number191)]
        public string cell_color { get; set; }

        /// <summary>
        /// 托盘状态
        /// </summary>
        [Caption("托盘状态")]
        [Column("pallet_status", ColumnType.Number191)]
        public long pallet_status { get; set; }

        /// <summary>
        /// 托盘操作状态：
        /// 1：托盘扣留（禁止入库申请，删托）
        /// </summary>
        [Caption("托盘操作状态： 1：托盘扣留（禁止入库申请，删托）")]
        [Column("status", ColumnType.Number191)]
        public long status { get; set; }

        /// <summary>
        /// 状态变更原因
        /// </summary>
        [Caption("状态变更")]
        [Column("status_change", ColumnType.Number191)]
        public long statusChange { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [Caption("操作人")]
        [Column("user_name", ColumnType.Number191)]
        public string user_name { get; set; }

        /// <summary>
        /// 操作人昵称
        /// </summary>
        [Caption("昵称")]
        [Column("nick_name", ColumnType.Number191)]
        public string nick_name { get; set; }
    }
}
