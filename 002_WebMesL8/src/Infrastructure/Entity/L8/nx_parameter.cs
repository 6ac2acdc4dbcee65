/*
 * Maps the energy-efficiency parameter table NX_Parameter for both data layers: three area values,
 * A, B and C, each stored as free text, plus create and update times as strings. The database
 * generates id on insert.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Caption("能效参数"), Table("NX_Parameter", "mes_level2_iface", AllProperties = true), SugarTable("NX_Parameter", "mes_level2_iface")]
    public class nx_parameter
    {
        [Caption("主键id"), SugarColumn(IsPrimaryKey = true, IsIdentity = true), Column("id", ColumnType.Bytes, 191), Incremental, PrimaryKey()]
        public int id { get; set; }

        [Caption("A区域数据")]
        public string Acode { get; set; }

        [Caption("B区域数据")]
        public string Bcode { get; set; }

        [Caption("C区域数据")]
        public string Ccode { get; set; }

        [Caption("创建时间")]
        public string createTime { get; set; }

        [Caption("更新时间")]
        public string updateTime { get; set; }

    }
}
