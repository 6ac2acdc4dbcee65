/*
 * Describes one network barcode scanner's settings row in mes_main.config_netscanner: alias,
 * address, port, station number, user name and PLC. The SqlSugar and Apewer Table attributes name
 * the same table and schema, so both data layers read and write the same rows. Created and Updated
 * hold numeric stamps, and the Lucid properties turn them into readable text. GenerateStamp
 * supplies the IRecordStamp value from the local clock.
 */
using Apewer;
using Apewer.Source;
using System.ComponentModel.DataAnnotations;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [SqlSugar.SugarTable("config_netscanner", "mes_main"), Table("config_netscanner", "mes_main"), Caption("网络扫码枪配置")]
    public class ConfigNetScanner : Record, IRecordStamp
    {
        /// <summary>
        /// New instances start with Flag set to 1, the same starting value that AutoVisitBase and
        /// ConfigVirtualId use.
        /// </summary>
        public ConfigNetScanner()
        {
            this.Flag = 1;
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Caption("创建时间"), Column("_created", ColumnType.Int64, 191)]
        public long Created { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreatedLucid => global::Extensions.DateTime(Created).Lucid();

        /// <summary>
        /// 更新时间
        /// </summary>
        [Caption("更新时间"), Column("_updated", ColumnType.Int64, 191)]
        public long Updated { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public string UpdatedLucid => global::Extensions.DateTime(Updated).Lucid();

        /// <summary>
        /// Reads DateTime.Now, so the stamp follows the host's local time zone rather than UTC.
        /// </summary>
        public long GenerateStamp()
        {
            return System.DateTime.Now.Stamp();
        }

        /// <summary>
        /// 别名
        /// </summary>
        [Caption("别名"), Column("alias", ColumnType.Int64, 191)]
        public string alias { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        [Caption("地址"), Column("address", ColumnType.Int64, 191)]
        public string address { get; set; }

        /// <summary>
        /// 端口
        /// </summary>
        [Caption("端口"), Column("port", ColumnType.Int64, 191)]
        public long port { get; set; }

        /// <summary>
        /// 机台号
        /// </summary>
        [Caption("机台号"), Column("wks_id", ColumnType.Int64, 191)]
        public string wks_id { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        [Caption("用户名"), Column("username", ColumnType.Int64, 191)]
        public string username { get; set; }

        /// <summary>
        /// PLC
        /// </summary>
        [Caption("PLC"), Column("plc", ColumnType.Int64, 191)]
        public string plc { get; set; }
    }
}
