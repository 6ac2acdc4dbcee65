/*
 * Shapes an upstream request for a serial range under an area code and work order, and a reply of
 * one serial with its work order and status.
 */
namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 请求上游模型
    /// </summary>
    public class SnRequestModel
    {
        public string areacode { get; set; }

        public string workorder { get; set; }

        public string beginsn { get; set; }

        public string endsn { get; set; }
    }

    /// <summary>
    /// 回复上游数据模型
    /// </summary>
    public class SnReponseModel
    {
        public string serial_nbr { get; set; }

        public string workorder { get; set; }

        public string status { get; set; }
    }
}
