/*
 * Grants a button group to a user. Each row pairs a username with a btn_group_id, and both are
 * marked as SqlSugar keys, so a given pair can appear only once while one user may hold many
 * groups.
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
    [Caption("用户按钮")]
    [Table("config_btn_group_user", "mes_auth", AllProperties = true)]
    [SugarTable("config_btn_group_user", "mes_auth")]
    public class config_btn_group_user {
        [Caption("用户名")]
        [SugarColumn(IsPrimaryKey = true)]
        public string username { get; set; }
        [Caption("按钮组")]
        [SugarColumn(IsPrimaryKey = true)]
        public byte btn_group_id { get; set; }
    }
}
