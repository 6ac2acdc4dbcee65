using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 全检
    /// </summary>
    [Apewer.Caption("全检")]
    [Apewer.Source.Table("InfoLogN60", "mes_main", AllProperties = true), SqlSugar.SugarTable("InfoLogN60", "mes_main")]
    public class InfoLogN60
    {

        /// <summary>
        /// 组件序列号
        /// </summary>
        [Apewer.Caption("组件序列号"), SqlSugar.SugarColumn(IsPrimaryKey = true)]
        public string sn { get; set; }

        /// <summary>
        /// 信息
        /// </summary>
        [Apewer.Caption("信息")]
        public string info { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        [Apewer.Caption("更新时间")]
        public DateTime lastUpdateTime { get; set; }
    }
}
