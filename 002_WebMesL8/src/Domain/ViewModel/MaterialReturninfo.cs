/*
 * Header of a material return for one work order and product in a workshop, with status, applicant
 * and remark all stored as strings. It holds no item list.
 */
using WebMes_L8.Infrastructure.Model;

namespace WebMes_L8.Domain.ViewModel
{
    public class MaterialReturninfo
    {
        public string key { get; set; }
        public string profile { get; set; }
        public string materialReturnNo { get; set; }
        public string workshop { get; set; }
        public string workshopName { get; set; }
        public string workOrder { get; set; }
        public string productCode { get; set; }
        public string status { get; set; }
        public string applicant { get; set; }
        public string remark { get; set; }
        public string lucid { get; set; }

    }
}
