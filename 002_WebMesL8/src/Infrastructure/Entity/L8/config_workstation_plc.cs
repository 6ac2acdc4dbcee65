/*
 * Maps per-workstation PLC connection settings: type, IP, port, name and the addresses of the
 * heartbeat, arrival, result and barcode signals, all as strings.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System.ComponentModel.DataAnnotations;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// PLC 配置。
    /// </summary>
    [Table("config_workstation_plc", "mes_main", AllProperties = true)]
    [SugarTable("config_workstation_plc", "mes_main")]
    [Caption("PLC 配置", null, null)]
    public class config_workstation_plc : Record
    {
        /// <summary>
        /// The constructor sets the inherited Flag to 1, so every instance created through it
        /// starts with that value until a caller changes it.
        /// </summary>
        public config_workstation_plc()
        {
            Flag = 1;
        }

        [Caption("机台号", null, null)]
        public string wks_id { get; set; }

        [Caption("PLC 类型", null, null)]
        public string plc_type { get; set; }
        [Caption("PLC IP", null, null)]
        public string plc_ip { get; set; }
        [Caption("PLC 端口", null, null)]
        public string plc_port { get; set; }
        [Caption("PLC 名称", null, null)]
        public string plc_name { get; set; }
        /// <summary>
        /// The signal fields hold PLC address text, not signal values.
        /// </summary>
        [Caption("心跳信号地址", null, null)]
        public string plc_heart { get; set; }
        [Caption("到位信号地址", null, null)]
        public string plc_arrived { get; set; }

        [Caption("结果信号地址", null, null)]
        public string plc_result { get; set; }

        [Caption("条码地址", null, null)]
        public string plc_barcode { get; set; }

    }
}
