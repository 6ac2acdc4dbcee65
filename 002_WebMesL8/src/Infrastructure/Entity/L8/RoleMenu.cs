/*
 * Links one role to one menu in the mes_auth schema, one row per pair, and uses its own identity
 * Id as the SqlSugar key rather than the pair.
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
    [Caption("角色可访问的菜单")]
    [Table("RoleMenu", "mes_auth", AllProperties = true)]
    [SugarTable("RoleMenu", "mes_auth")]
    public class RoleMenu {
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int Id { get; set; }
        /// <summary>
        /// RoleId is a short while MenuId is an int, so role values must fit the range −32768 to
        /// 32767.
        /// </summary>
        [Caption("角色")]
        public short RoleId { get; set; }
        [Caption("菜单")]
        public int MenuId { get; set; }
    }
}
