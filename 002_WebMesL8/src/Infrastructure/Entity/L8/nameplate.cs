using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 装框json数据
    /// </summary>
    public class nameplate
    {
        /// <summary>
        /// 铭牌检查
        /// </summary>
        [Caption("铭牌检查")]
        public nameplate_check[] nameplate_check { get; set; }
        /// <summary>
        /// NX 参数
        /// </summary>
        [Caption("NX 参数")]
        public nx_parameter[] nx_parameter { get; set; }
    }
}
