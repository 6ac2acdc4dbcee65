/*
 * Places a user in a role, one row for each username and userrole_id pair. Unlike the other link
 * tables here, neither field carries a key attribute in this class.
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
    [Caption("用户所属的角色")]
    [Table("config_userrole", "mes_auth", AllProperties = true)]
    [SugarTable("config_userrole", "mes_auth")]
    public class config_userrole {
        [Caption("角色")]
        public short userrole_id { get; set; }
        [Caption("用户")]
        public string username { get; set; }
    }
}
