using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 排版历史。
    /// </summary>
    [Caption("排版历史"), Table("compose_hist","mes_level2_iface")]
    public class ComposeHistory : OneRecord
    {
        /// <summary>
        /// 设备代码。
        /// </summary>
        [Caption("设备代码。")]
        [Column("device_code", ColumnType.NVarChar, 191)]
        public string DeviceCode { get; set; }

        /// <summary>
        /// 虚拟 ID。
        /// </summary>
        [Caption("虚拟 ID。")]
        [Column("virtual_id", ColumnType.NVarChar, 191)]
        public string VirtualId { get; set; }

        /// <summary>
        /// 串 ID。
        /// </summary>
        [Caption("串 ID。")]
        [Column("string_id", ColumnType.NVarChar, 191)]
        public string StringId { get; set; }

        /// <summary>
        /// Scada2_XNPBJ_Data 中的 ID 值。
        /// </summary>
        [Caption("Scada2_XNPBJ_Data 中的 ID 值。")]
        [PrimaryKey()]
        [Column("id", ColumnType.NVarChar, 191)]
        public long Id { get; set; }

        /// <summary>
        /// 设备代码
        /// </summary>
        [Caption("设备代码")]
        [Column("equipmentcode", ColumnType.NVarChar, 191)]
        public string EquipmentCode { get; set; }

        /// <summary>
        /// 读取时间
        /// </summary>
        [Caption("读取时间")]
        [Column("readtime_stamp", ColumnType.NVarChar, 191)]
        public long ReadTimeStamp { get; set; }

        /// <summary>
        /// 读取时间
        /// </summary>
        [Caption("读取时间")]
        [Column("readtime_lucid", ColumnType.NVarChar, 191)]
        public string ReadTimeLucid { get; set; }

        /// <summary>
        /// 1-运行  2-手动  3-故障  4-急停 5-空闲
        /// </summary>
        [Caption("1-运行  2-手动  3-故障  4-急停 5-空闲")]
        [Column("status", ColumnType.NVarChar, 191)]
        public long Status { get; set; }

        /// <summary>
        /// 设备当前状态 1运行；2宕机；3报警；4暂停
        /// </summary>
        [Caption("设备当前状态 1运行；2宕机；3报警；4暂停")]
        [Column("zr1800", ColumnType.NVarChar, 191)]
        public long ZR1800 { get; set; }

        /// <summary>
        /// 线号
        /// </summary>
        [Caption("线号")]
        [Column("zr1801", ColumnType.NVarChar, 191)]
        public string ZR1801 { get; set; }

        /// <summary>
        /// 上层进玻璃ID
        /// </summary>
        [Caption("上层进玻璃ID")]
        [Column("zr1000", ColumnType.NVarChar, 191)]
        public string ZR1000 { get; set; }

        /// <summary>
        /// 下层进玻璃ID
        /// </summary>
        [Caption("下层进玻璃ID")]
        [Column("zr1020", ColumnType.NVarChar, 191)]
        public string ZR1020 { get; set; }

        /// <summary>
        /// 上层出玻璃ID
        /// </summary>
        [Caption("上层出玻璃ID")]
        [Column("zr1500", ColumnType.NVarChar, 191)]
        public string ZR1500 { get; set; }

        /// <summary>
        /// 出组件玻璃ID
        /// </summary>
        [Caption("出组件玻璃ID")]
        [Column("zr1520", ColumnType.NVarChar, 191)]
        public string ZR1520 { get; set; }

        /// <summary>
        /// 下层出玻璃ID
        /// </summary>
        [Caption("下层出玻璃ID")]
        [Column("zr1540", ColumnType.NVarChar, 191)]
        public string ZR1540 { get; set; }

        /// <summary>
        /// 电池串ID字符串
        /// </summary>
        [Caption("电池串ID字符串")]
        [Column("zr21000", ColumnType.NVarChar, 191)]
        public string ZR21000 { get; set; }
    }
}
