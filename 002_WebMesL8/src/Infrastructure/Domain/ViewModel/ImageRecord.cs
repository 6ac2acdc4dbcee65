using Apewer.Source;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Domain.ViewModel
{
    /// <summary>
    /// 电池图片类
    /// </summary>
    public class ImageRecord
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public string serial_nbr { get; set; }
        /// <summary>
        /// 机台号
        /// </summary>
        public string wks_id { get; set; }
        /// <summary>
        /// 机台名称
        /// </summary>
        public string wks_desc { get; set; }
        /// <summary>
        /// 记录时间
        /// </summary>
        public string visit_date { get; set; }
        /// <summary>
        /// 工序代码
        /// </summary>
        public string process_code { get; set; }
        /// <summary>
        /// 工序名称
        /// </summary>
        public string process_desc { get; set; }
        /// <summary>
        /// 电池等级
        /// </summary>
        public string el_grade { get; set; }
        /// <summary>
        /// 图片路径
        /// </summary>
        public string image_path { get; set; }
        /// <summary>
        /// 图片url路径
        /// </summary>
        public string image_url { get; set; }
    }
}
