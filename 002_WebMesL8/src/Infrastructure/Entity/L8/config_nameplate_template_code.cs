/*
 * Maps config_nameplate_template_code, a two-column nameplate template list pairing a system
 * number with a description, both VarChar of length 191; neither library is given a key attribute.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System.ComponentModel.DataAnnotations;


namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Table("config_nameplate_template_code", "mes_main", AllProperties = true)]
    [SugarTable("config_nameplate_template_code", "mes_main")]
    [Caption("铭牌模板", null, null)]
    public class config_nameplate_template_code
    {

        [Caption("数量", null, null)]
        [Column("system_number", ColumnType.VarChar, 191)]
        public string system_number { get; set; }

        [Caption("描述", null, null)]
        [Column("description", ColumnType.VarChar, 191)]
        public string description { get; set; }
    }
}
