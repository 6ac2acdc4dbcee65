using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{

    /// <summary>
    /// 工单设定下拉
    /// </summary>
    [Caption("工单设定下拉")]
    [Table("WoSettingOption", "mes_main", AllProperties = true)]
    [SugarTable("WoSettingOption", "mes_main")]
    public class WoSettingOption
    {
        /// <summary>
        /// ID
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int Id { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        [Caption("类型")]
        public string Type { get; set; }
        /// <summary>
        /// 下拉值
        /// </summary>
        [Caption("下拉值")]
        public string Value { get; set; }
        /// <summary>
        /// 下拉描述
        /// </summary>
        [Caption("下拉描述")]
        public string Description { get; set; }
    }
}
