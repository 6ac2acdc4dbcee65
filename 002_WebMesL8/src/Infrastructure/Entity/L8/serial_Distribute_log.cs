/*
 * Logs each barcode issued to a machine, with the work order, request time, machine, the raw API
 * request and response, a virtual number and a special marker field.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System.ComponentModel.DataAnnotations;


namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Table("serial_Distribute_log", "mes_main", AllProperties = true)]
    [SugarTable("serial_Distribute_log", "mes_main")]
    [Caption("条码下发记录", null, null)]
    public class serial_Distribute_log
    {

        /// <summary>
        /// The key is a string barcode, and neither
        /// library can generate a string value, so callers must set serial_nbr before inserting.
        /// </summary>
        [Caption("下发条码", null, null)]
        [PrimaryKey]
        [SugarColumn(IsPrimaryKey = true)]
        public string serial_nbr { get; set; }

        [Caption("工单", null, null)]
        public string workorder { get; set; }

        /// <summary>
        /// request_time is a string, not a DateTime, so ordering by it depends on its text format.
        /// </summary>
        [Caption("请求时间", null, null)]
        public string request_time { get; set; }

        [Caption("机台", null, null)]
        public string wks_id { get; set; }
        /// <summary>
        /// api_requset and api_response keep the exchanged interface payloads as text.
        /// </summary>
        [Caption("接口请求信息", null, null)]
        public string api_requset { get; set; }

        [Caption("接口返回信息", null, null)]
        public string api_response { get; set; }

        [Caption("虚拟编号", null, null)]
        public string vid { get; set; }
        [Caption("特殊标识字段", null, null)]
        public string last_barcode { get; set; }

    }
}
