/*
 * Describes barcode requests and replies. BarCodeRequest names a start barcode, an end barcode and
 * a workstation. BarCodeScrapRequest passes the barcodes to scrap as one string, together with a
 * user id. BarCodeResponse returns an error text beside a list of BarCodeInfo rows.
 */
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    public class BarCodeModel
    {
        public string FixedValue { get; set; }
        public string WaterCode { get; set; }
        public string Suffix { get; set; }
        public string BadMsg { get; set; }
    }

    public class BarCodeRequest
    {
        public string StartBarCode { get; set; }

        public string EndBarCode { get; set; }
        public string CurrentWks { get; set; }
    }

    public class BarCodeScrapRequest
    {
        public string BarCodes { get; set; }

        public string UserId { get; set; }
    }

    public class BarCodeResponse
    {
        public string BadMsg { get; set; }

        /// <summary>
        /// Stays null until it is assigned, so a reader must handle a missing list as well as an
        /// empty one.
        /// </summary>
        public List<BarCodeInfo> list { get; set; }
    }

    public class BarCodeInfo
    {
        public string serial_nbr { get; set; }
        public string workorder { get; set; }
        public string create_date { get; set; }
        /// <summary>
        /// An int, so a reply without an index binds 0 rather than null.
        /// </summary>
        public int process_idx { get; set; }
        public string process_code { get; set; }
        public string current_workstation { get; set; }
        public string next_process_code { get; set; }
        public string next_workstation { get; set; }
        public string serial_statusCode { get; set; }
        public string serial_status { get; set; }
    }
}
