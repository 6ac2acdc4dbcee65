namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// Sort and IsAll are strings, not bool. IsAll is "0" for one picture and "1" for all.
    /// </summary>
    public class GetPictureData
    {
        /// <summary>
        /// EL评级录入储存路径
        /// </summary>
        public string PicUrl { get; set; }

        /// <summary>
        /// 是否正序
        /// </summary>
        public string Sort { get; set; }

        /// <summary>
        /// serial_nbr 序列号
        /// </summary>
        public string serialNbr { get; set; }
        /// <summary>
        /// 是否获取全部图片
        /// 0:只获取1张，1：获取全部
        /// </summary>
        public string IsAll { get; set; }
    }
    /// <summary>
    /// picBase64 carries the image inline, so responses grow with image size.
    /// </summary>
    public class GetPictureInfo
    {
        /// <summary>
        /// 日期：202008/ 202007 
        /// </summary>
        public string wks_visit_date { get; set; }
        /// <summary>
        /// EL外观判定站点:8140
        /// </summary>
        public string process_code { get; set; }
        /// <summary>
        /// 图片服务器路径
        /// </summary>
        public string el_path { get; set; }
        /// <summary>
        /// 图片编码————可直接当做图片显示
        /// </summary>
        public string picBase64 { get; set; }
    }
}
