using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 包护角
    /// </summary>
    [SugarTable("PackCornerProtector", "mes_main"), Caption("包护角")]
    [Table("PackCornerProtector", "mes_main", AllProperties = true)]
    public class PackCornerProtector
    {
        /// <summary>
        /// ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true), Caption("ID")]
        public int Id { get; set; }
        /// <summary>
        /// 位置
        /// </summary>
        [Caption("位置")]
        public int Position { get; set; }
        /// <summary>
        /// 第几位
        /// </summary>
        [Caption("第几位")]
        public int Place { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        [Caption("序列号")]
        public string SerialNum { get; set; }
        /// <summary>
        /// 线别
        /// </summary>
        [Caption("线别")]
        public string Line { get; set; }
    }
    /// <summary>
    /// 包护角设置
    /// </summary>
    [SugarTable("PackProtectorSetting", "mes_main"), Caption("包护角设置")]
    [Table("PackProtectorSetting", "mes_main", AllProperties = true)]
    public class PackProtectorSetting
    {
        /// <summary>
        /// ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true), Caption("ID")]
        public int Id { get; set; }
        /// <summary>
        /// 最大数量
        /// </summary>
        [Caption("最大数量")]
        public int MaxCount { get; set; }
        /// <summary>
        /// 位置
        /// </summary>
        [Caption("位置")]
        public int Position { get; set; }
        /// <summary>
        /// 第几位
        /// </summary>
        [Caption("第几位")]
        public int Place { get; set; }
        /// <summary>
        /// 是否包装（0：不包  1：包）
        /// </summary>
        [Caption("是否包装（0：不包  1：包）")]
        public int IsPack { get; set; }
        /// <summary>
        /// 线别
        /// </summary>
        [Caption("线别")]
        public string Line { get; set; }
    }
}
