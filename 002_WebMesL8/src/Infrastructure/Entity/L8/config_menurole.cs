/*
 * Assigns menu entries to a menu role. Each row links a menurole_id with a parent and child menu
 * pair, and all three together form the SqlSugar key.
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
    [Caption("菜单角色")]
    [Table("config_menurole", "mes_auth", AllProperties = true)]
    [SugarTable("config_menurole", "mes_auth")]
    public class config_menurole {
        /// <summary>
        /// This is not an identity here, so callers supply it, and one role id repeats across as
        /// many rows as it has menu pairs.
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true)]
        public short menurole_id { get; set; }
        [Caption("上级")]
        [SugarColumn(IsPrimaryKey = true)]
        public string parent_menu { get; set; }
        [Caption("子级")]
        [SugarColumn(IsPrimaryKey = true)]
        public string child_menu { get; set; }
    }
}
