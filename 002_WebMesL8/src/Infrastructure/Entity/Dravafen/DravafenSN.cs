using Apewer;
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.Dravafen {
    /// <summary>
    /// 流水号。
    /// </summary>
    [Table("dravafen_sn", "dravafen")]
    public sealed class DravafenSN : Record, IRecord {
        /// <summary>
        /// 目标名称（如，电池设备、座台、层压室）。
        /// </summary>
        [Column("target")]
        public string Target { get; set; }
        /// <summary>
        /// 创建日期。完整偏移区域时间格式。
        /// </summary>
        [Column("created")]
        public string Created { get; set; }
        /// <summary>
        /// 前缀。
        /// </summary>
        [Column("prefix")]
        public string Prefix { get; set; }
        /// <summary>
        /// 后缀。
        /// </summary>
        [Column("postfix")]
        public string Postfix { get; set; }
        /// <summary>
        /// 当前流水号。
        /// </summary>
        [Column("sn_value")]
        public long SN { get; set; }
    }
}
