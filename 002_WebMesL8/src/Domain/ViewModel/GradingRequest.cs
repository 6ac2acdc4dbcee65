using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// lastPosition says where fullPosition came from: 0 means manual intervention and 1 means
    /// upper-machine positioning.
    /// </summary>
    public class GradingRequest
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public string serialNbr { get; set; }

        /// <summary>
        /// 线别
        /// </summary>
        public string useLine { get; set; }

        /// <summary>
        /// 归位数据
        /// </summary>
        public List<Position> fullPosition { get; set; }

        /// <summary>
        /// 标识位 0：人工干预 1：上位定位
        /// </summary>
        public int lastPosition { get; set; }
    }

    /// <summary>
    /// 定位数据
    /// </summary>
    public partial class Position
    {


        /// <summary>
        /// 根据序列号编码
        /// </summary>
        public string serialNbr { get; set; }



        /// <summary>
        /// 上位定位
        /// </summary>
        public string upLine { get; set; }

        /// <summary>
        /// 下位定位
        /// </summary>
        public string downLine { get; set; }

    }
}
