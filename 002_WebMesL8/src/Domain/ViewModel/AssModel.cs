/*
 * Declares four classes that only hold values and run no logic. The nameplate and validation
 * holders start RepeatTime and repeatTime at 1, and several validation strings start as empty
 * text, so a request that omits them does not carry null for those fields.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class BarCodeCheckModel
    {
        public string PrintText { get; set; }
        /// <summary>
        /// ReturnData is typed object, so any value can be stored here and readers must cast or
        /// serialize it themselves.
        /// </summary>
        public object ReturnData { get; set; }
        public string Position { get; set; }

        public string SeparatorErr { get; set; }
    }

    public class BarcodeCheck
    {
        public string serialnbr { get; set; }
        public string wks_id { get; set; }
        public string result { get; set; }
    }

    public class NameplateCheckModel
    {
        public string InputNameplateCode { get; set; }
        public string NameplateCode { get; set; }
        public int PowerGrade { get; set; }
        public string SerialNbr { get; set; }
        /// <summary>
        /// Starts at 1, not 0, when the request leaves it out.
        /// </summary>
        public int RepeatTime { get; set; } = 1;
    }
    public class ValidateCheckModel
    {
        public string serialNbr { get; set; }
        public string qrCode { get; set; }
        public string valiType { get; set; }
        public string user { get; set; }
        /// <summary>
        /// Starts as empty text, so reading it yields null only if a caller assigns null.
        /// </summary>
        public string securityCode { get; set; } = "";
        public string nameplateCode { get; set; } = "";
        public string line { get; set; }
        public string Message { get; set; } = "";
        /// <summary>
        /// codelength and codelength_control_flag are plain ints and read as 0 when not set.
        /// </summary>
        public int codelength { get; set; }
        public int codelength_control_flag { get; set; }
        public int repeatTime { get; set; } = 1;
        public string second_serial_nbr { get; set; }
        public string third_serial_nbr { get; set; }
    }
}
