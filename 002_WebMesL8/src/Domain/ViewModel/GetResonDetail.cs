/*
 * Pairs a cell location with a free-text reason; both are plain strings.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class GetResonDetail
    {
        /// <summary>
        /// 工作站点
        /// </summary>
        public string Cell_Location { get; set; }
      
        public string Reason_Detail { get; set; }
    }
}
