/*
 * Gives a role a menu group. Each row pairs a userrole_id as used in config_userrole with a
 * menurole_id as used in config_menurole, so a user's menus are reached through role, then menu
 * role, then menu pairs.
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
    /// <summary>
    /// 角色权限
    /// </summary>
    [Caption("角色拥有的菜单组")]
    [Table("config_userrole_menurole", "mes_auth", AllProperties = true)]
    [SugarTable("config_userrole_menurole", "mes_auth")]
    public class config_userrole_menurole {
        [Caption("角色")]
        public short userrole_id { get; set; }
        [Caption("菜单组")]
        public short menurole_id { get; set; }
    }
}
