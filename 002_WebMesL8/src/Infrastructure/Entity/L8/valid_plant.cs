using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 工厂。
    /// </summary>
    [Caption("工厂")]
    [Table("valid_plant", "mes_main", AllProperties = true)]
    [SugarTable("valid_plant", "mes_main")]
    public class valid_plant
    {
        /// <summary>
        /// 工厂 ID。
        /// </summary>
        [Caption("工厂 ID")]
        [SugarColumn(IsPrimaryKey = true)]
        public string plant_id { get; set; }

        /// <summary>
        /// 工厂描述。
        /// </summary>
        [Caption("工厂描述")]
        public string plant_desc { get; set; }
    }
}
