using Apewer;
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// AutoVisit 基类。
    /// </summary>
    public abstract class AutoVisitBase : Record
    {
        /// <summary>
        /// Every AutoVisit record starts with Flag set to 1, which the other entities here use to
        /// mean normal, so a freshly built row never starts out as deleted.
        /// </summary>
        public AutoVisitBase()
        {
            // Set in the base constructor so that each derived table, such as AutoVisitM15, gets
            // this default without repeating it.
            this.Flag = 1;
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Caption("创建时间")]
        public long stamp { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Caption("创建时间")]
        public string lucid { get; set; }

        /// <summary>
        /// 组件序列号
        /// </summary>
        [Caption("组件序列号")]
        public string sn { get; set; }

        /// <summary>
        /// 机台号
        /// </summary>
        [Caption("机台号")]
        public string wks_id { get; set; }

        /// <summary>
        /// visit 动作执行成功
        /// </summary>
        [Caption("visit 动作执行成功")]
        public long success { get; set; }

        /// <summary>
        /// 后续动作
        /// </summary>
        [Caption("后续动作")]
        public string action { get; set; }

        /// <summary>
        /// 结果
        /// </summary>
        [Caption("结果")]
        public string msg { get; set; }
    }
}
