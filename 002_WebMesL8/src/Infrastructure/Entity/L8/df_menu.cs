/*
 * Defines the menu tree. Each row is one parent and child menu pair, keyed on both, with
 * descriptions, an assembly name, ordering and several byte flags, so the same child under two
 * parents takes two rows.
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
    [Caption("菜单定义")]
    [Table("df_menu", "mes_auth", AllProperties = true)]
    [SugarTable("df_menu", "mes_auth")]
    public class df_menu {
        [Caption("上级菜单")]
        [SugarColumn(IsPrimaryKey = true)]
        public string parent_menu { get; set; }
        [Caption("上级菜单")]
        public string parent_menu_desc { get; set; }
        [Caption("子级菜单")]
        [SugarColumn(IsPrimaryKey = true)]
        public string child_menu { get; set; }
        [Caption("子级菜单")]
        public string child_menu_desc { get; set; }
        [Caption("集合")]
        public string assambly { get; set; }
        /// <summary>
        /// The flags and sequence numbers are bytes, so each holds 0 to 255, and active_flag,
        /// is_report and has_child are stored as numbers rather than bool.
        /// </summary>
        [Caption("已启用")]
        public byte active_flag { get; set; }
        [Caption("是报表菜单")]
        public byte is_report { get; set; }
        [Caption("等级")]
        public byte hierarchy_id { get; set; }
        [Caption("有子级")]
        public byte has_child { get; set; }
        [Caption("ds_menu_sw")]
        public byte ds_menu_sw { get; set; }
        [Caption("sl_menu_sw")]
        public byte sl_menu_sw { get; set; }
        /// <summary>
        /// parent_seq and child_seq hold the ordering of parents and of children, each limited to
        /// the byte range.
        /// </summary>
        [Caption("上级顺序")]
        public byte parent_seq { get; set; }
        [Caption("子级顺序")]
        public byte child_seq { get; set; }
    }
}
