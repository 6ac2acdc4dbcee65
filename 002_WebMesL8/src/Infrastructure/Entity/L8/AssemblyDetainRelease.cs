using Apewer;
using Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 组件扣留释放
    /// </summary>
    [Caption("组件扣留释放")]
    [Table("assembly_detain_release", "mes_main", AllProperties = true)]
    [SugarTable("assembly_detain_release", "mes_main")]
    public class AssemblyDetainRelease : assembly_status
    {

        /// <summary>
        /// 托盘号
        /// </summary>
        [PrimaryKey]
        [Caption("托盘主键")]
        public string pallet_key { get; set; }

        /// <summary>
        /// 机台号
        /// </summary>
        [Caption("机台号")]
        public string wks_id { get; set; }

        /// <summary>
        /// 测试时间
        /// </summary>
        [Caption("时间")]
        public DateTime wks_visit_date { get; set; }

        /// <summary>
        /// 功率
        /// </summary>
        [Caption("Pmax")]
        public decimal? pmax { get; set; }

        /// <summary>
        /// 电压
        /// </summary>
        [Caption("VOC")]
        public decimal? voc { get; set; }

        /// <summary>
        /// 电流
        /// </summary>
        [Caption("ISC")]
        public decimal? isc { get; set; }

        /// <summary>
        /// 填充系数
        /// </summary>
        [Caption("FF")]
        public decimal? ff { get; set; }

        /// <summary>
        /// 额定电压
        /// </summary>
        [Caption("VPM")]
        public decimal? vpm { get; set; }

        /// <summary>
        /// 额定电流
        /// </summary>
        [Caption("IPM")]
        public decimal? ipm { get; set; }

        /// <summary>
        /// 串联电阻
        /// </summary>
        [Caption("RS")]
        public float? rs { get; set; }

        /// <summary>
        /// 并联电阻
        /// </summary>
        [Caption("RSH")]
        public float? rsh { get; set; }

        /// <summary>
        /// 效率
        /// </summary>
        [Caption("EFF")]
        public float? eff { get; set; }

        /// <summary>
        /// IT机台检测环境温度
        /// </summary>
        [Caption("环境温度")]
        public decimal? env_temp { get; set; }

        /// <summary>
        /// IT机台检测组件温度
        /// </summary>
        [Caption("组件温度")]
        public decimal? surf_temp { get; set; }

        /// <summary>
        /// L8丝印机台检测温度
        /// </summary>
        [Caption("温度")]
        public decimal? temp { get; set; }

        /// <summary>
        /// 文件路径
        /// </summary>
        [Caption("文件路径")]
        public string ivfile_path { get; set; }

        /// <summary>
        /// 辐照强度参考单元
        /// </summary>
        [Caption("SunRef")]
        public string sun_ref { get; set; }

        /// <summary>
        /// 实际测的短路电流源代码
        /// </summary>
        [Caption("StsIsc")]
        public string std_isc { get; set; }

        /// <summary>
        /// 数据是否最新
        /// </summary>
        [Caption("新增")]
        public string isnew { get; set; }

        /// <summary>
        /// 辐照强度
        /// </summary>
        [Caption("光强")]
        public int? Insol { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [Caption("操作人")]
        public string Operator { get; set; }
    }
}
