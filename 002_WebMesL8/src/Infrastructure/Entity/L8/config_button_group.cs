/*
 * Places one button into one button group by pairing btn_group_id with btn_name as a two-part
 * SqlSugar key. A button can therefore belong to many groups but appear only once in each.
 */
using Apewer;
using Apewer.Source;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Primitives;
using Microsoft.CSharp.RuntimeBinder;
using SqlSugar;
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;
using WebMes_L8.Infrastructure.Entity.MesMain;

namespace WebMes_L8.Infrastructure.Entity.L8 {
    [Caption("按钮组中的按钮")]
    [Table("config_button_group", "mes_auth", AllProperties = true)]
    [SugarTable("config_button_group", "mes_auth")]
    public class config_button_group {
        [Caption("按钮组")]
        [SugarColumn(IsPrimaryKey = true)]
        public string btn_group_id { get; set; }
        /// <summary>
        /// btn_name here matches the primary key of the button table.
        /// </summary>
        [Caption("按钮名称")]
        [SugarColumn(IsPrimaryKey = true)]
        public string btn_name { get; set; }
    }
}
