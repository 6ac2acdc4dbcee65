/*
 * Maps one barcode reading row in the data_barcode table of the mes_level2_iface database, under
 * both Apewer (Table, Column, PrimaryKey) and SqlSugar (SugarTable, SugarColumn) attributes. Only
 * the Apewer Column attributes name the columns explicitly. The SqlSugar side marks just the table
 * and the primary key. The constructor fills _key and _flag, so every new instance starts with a
 * key and flag 1.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 数据条码识读表
    /// </summary>
    [Caption("装框过站序列号记录")]
    [Table(name: "data_barcode", database: "mes_level2_iface", AllProperties = true)]
    [SugarTable("data_barcode", "mes_level2_iface")]
    public class DataBarCode
    {
        /// <summary>
        /// The primary key under both mappings, given length 191 on the Apewer side.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        [Column("_key", default(ColumnType), 191)]
        [PrimaryKey]
        [Caption("主键")]
        public string _key { get; set; }

        /// <summary>
        /// A long, set to 1 by the constructor.
        /// </summary>
        [Caption("行标记")]
        [Column(length: 191)]
        public long _flag { get; set; }

        /// <summary>
        /// 数据id
        /// </summary>
        [Caption("数据id")]
        [Column(name: "id", length: 191)]
        public long Id { get; set; }

        /// <summary>
        /// 条码1
        /// </summary>
        [Caption("barcode1")]
        [Column(name: "barcode1", length: 191)]
        public string Barcode1 { get; set; }

        /// <summary>
        /// 条码2
        /// </summary>
        [Caption("barcode2")]
        [Column(name: "barcode2", length: 191)]
        public string Barcode2 { get; set; }

        /// <summary>
        /// 条码3
        /// </summary>
        [Caption("barcode3")]
        [Column(name: "barcode3", length: 191)]
        public string Barcode3 { get; set; }

        /// <summary>
        /// 条码4
        /// </summary>
        [Caption("barcode4")]
        [Column(name: "barcode4", length: 191)]
        public string Barcode4 { get; set; }

        /// <summary>
        /// 条码5
        /// </summary>
        [Caption("barcode5")]
        [Column(name: "barcode5", length: 191)]
        public string Barcode5 { get; set; }

        /// <summary>
        /// 设备代码
        /// </summary>
        [Caption("设备代码")]
        [Column(name: "equipmentcode", length: 191)]
        public string EquipmentCode { get; set; }

        /// <summary>
        /// 机台号
        /// </summary>
        [Caption("机台号")]
        [Column(name: "wks_id", length: 191)]
        public string WksId { get; set; }

        /// <summary>
        /// 时间戳
        /// </summary>
        [Caption("时间戳")]
        [Column(name: "readtime_stamp", length: 191)]
        public long ReadTimeStamp { get; set; }

        /// <summary>
        /// 记录时间
        /// </summary>
        [Caption("记录时间")]
        [Column(name: "readtime_lucid", length: 191)]
        public string ReadTimeLucid { get; set; }

        /// <summary>
        /// 状态。-1：失败，0：排队中，1：成功
        /// </summary>
        [Caption("状态")]
        [Column(name: "status", length: 191)]
        public long Status { get; set; }

        /// <summary>
        /// Runs for every new row, so callers get a fresh key and flag 1 without setting them.
        /// </summary>
        public DataBarCode()
        {
            _flag = 1;
            // TextUtility.Key() is called once per instance, so each constructed row gets its own
            // key.
            _key = TextUtility.Key();
        }
    }
}
