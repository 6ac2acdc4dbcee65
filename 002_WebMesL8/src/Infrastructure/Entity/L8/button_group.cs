/*
 * Names one button group in the mes_auth schema with a text description, and config_btn_group_user
 * assigns these groups to users by btn_group_id.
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
    [Caption("按钮权限组")]
    [Table("button_group", "mes_auth", AllProperties = true)]
    [SugarTable("button_group", "mes_auth")]
    public class button_group {
        /// <summary>
        /// A byte identity key, so this table can hold group ids only in the range 0 to 255.
        /// </summary>
        [Caption("按钮组")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public byte btn_group_id { get; set; }
        [Caption("描述")]
        public string descriptions { get; set; }
    }
}
