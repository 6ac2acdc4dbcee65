/*
 * Maps one row of the compose table through Apewer.Source attributes only, with VirtualId as the
 * key. Stamp and Lucid record the same last-update moment, once as milliseconds and once as
 * readable text, and nothing here keeps the two in step.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 排版。
    /// </summary>
    [Caption("排版"), Table("compose", "mes_level2_iface")]
    public class Compose : OneRecord
    {
        /// <summary>
        /// 最后更新，毫秒时间戳。
        /// </summary>
        [Caption("最后更新，毫秒时间戳。")]
        [Column("stamp", ColumnType.NVarChar, 191)]
        public long Stamp { get; set; }

        /// <summary>
        /// 最后更新，易读格式。
        /// </summary>
        [Caption("最后更新，易读格式。")]
        [Column("lucid", ColumnType.NVarChar, 191)]
        public string Lucid { get; set; }

        /// <summary>
        /// 虚拟 ID。
        /// </summary>
        [Caption("虚拟 ID。")]
        [PrimaryKey()]
        [Column("virtual_id", ColumnType.NVarChar, 191)]
        public string VirtualId { get; set; }

        /// <summary>
        /// 设备代码。
        /// </summary>
        [Caption("设备代码。")]
        [Column("device_code", ColumnType.NVarChar, 191)]
        public string DeviceCode { get; set; }
       

        /// <summary>
        /// The caption marks this as the layout machine's pass-through time, held as text in a
        /// column named Remark.
        /// </summary>
        [Caption("排版机过站时间")]
        [Column("Remark", ColumnType.NVarChar, 191)]
        public string Remark { get; set; }
    }
}
