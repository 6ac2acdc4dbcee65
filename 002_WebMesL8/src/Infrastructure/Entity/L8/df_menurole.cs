/*
 * Names each menu role, and config_menurole and config_userrole_menurole refer to a role by its
 * menurole_id.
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
    [Caption("菜单角色定义")]
    [Table("df_menurole", "mes_auth", AllProperties = true)]
    [SugarTable("df_menurole", "mes_auth")]
    public class df_menurole {
        /// <summary>
        /// A short identity key, so the database assigns the ids and they cannot go above 32767.
        /// </summary>
        [Caption("菜单角色")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public short menurole_id { get; set; }
        [Caption("菜单角色")]
        public string rolename { get; set; }
    }
}
