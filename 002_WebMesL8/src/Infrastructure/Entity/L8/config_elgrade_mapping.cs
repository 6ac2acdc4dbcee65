using Apewer;
using Apewer.Source;
using SqlSugar;
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;

namespace WebMes_L8.Infrastructure.Entity.L8 {
    /// <summary>
    /// EL 等级和文件夹对应关系
    /// </summary>
    [Caption("EL 等级和文件夹对应关系")]
    [Table("config_elgrade_mapping", "mes_level2_iface", AllProperties = true)]
    [SugarTable("config_elgrade_mapping", "mes_level2_iface")]
    public class config_elgrade_mapping {
        /// <summary>
        /// 机台号
        /// </summary>
        [Caption("机台号")]
        [SugarColumn(IsPrimaryKey = true)]
        public string wks_id { get; set; }
        /// <summary>
        /// 末级文件夹名称
        /// </summary>
        [Caption("末级文件夹名称")]
        [SugarColumn(IsPrimaryKey = true)]
        public string dir_name { get; set; }
        /// <summary>
        /// EL 等级
        /// </summary>
        [Caption("EL 等级")]
        public string el_grade { get; set; }
    }
}
