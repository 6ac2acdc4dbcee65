using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 组件判定表
    /// </summary>
    [Caption("组件判定表")]
    [Table("ComponentVerdict", "mes_main", AllProperties = true)]
    [SugarTable("ComponentVerdict", "mes_main")]
    public class ComponentVerdict
    {
        /// <summary>
        /// 序列号
        /// </summary>
        [Caption("序列号")]
        public string serial_nbr { get; set; }

        /// <summary>
        /// 型号
        /// </summary>
        [Caption("规格")]
        public string module_type { get; set; }

        /// <summary>
        /// 问题
        /// </summary>
        [Caption("问题")]
        public string problem { get; set; }

        /// <summary>
        /// 片位
        /// </summary>
        [Caption("片位")]
        public string slice_position { get; set; }

        /// <summary>
        /// 等级
        /// </summary>
        [Caption("等级")]
        public string grade { get; set; }

        /// <summary>
        /// 责任班组
        /// </summary>
        [Caption("责任班组")]
        public string responsible_team { get; set; }

        /// <summary>
        /// 判定人
        /// </summary>
        [Caption("判定人")]
        public string judge { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        [Caption("时间")]
        public string create_date { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Caption("备注")]
        public string remarks { get; set; }

        /// <summary>
        /// 评审结果
        /// </summary>
        [Caption("评审结果")]
        public string review_results { get; set; }

        /// <summary>
        /// 小结
        /// </summary>
        [Caption("小结")]
        public string summary { get; set; }
    }
}
