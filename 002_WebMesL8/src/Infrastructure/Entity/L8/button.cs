/*
 * Defines one permission button in the mes_auth schema, with the module it belongs to and language
 * ids for the button text and the module text. The button group link table in this namespace
 * refers to buttons by btn_name.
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
    /// The key is a string, so the database cannot generate it; callers
    /// supply btn_name.
    /// </summary>
    [Caption("按钮权限")]
    [Table("button", "mes_auth", AllProperties = true)]
    [SugarTable("button", "mes_auth")]
    public class button {
        /// <summary>
        /// Because btn_name is the only key, it must be unique, and inserting a second button with
        /// the same name collides on the primary key.
        /// </summary>
        [Caption("按钮功能名称")]
        [SugarColumn(IsPrimaryKey = true)]
        public string btn_name { get; set; }
        [Caption("中文描述")]
        public string descriptions { get; set; }
        [Caption("所属模块名称")]
        public string module_name { get; set; }
        [Caption("模块中文描述")]
        public string module_desc { get; set; }
        [Caption("LangIdBtn")]
        public int lang_id_btn { get; set; }
        [Caption("LangIdModule")]
        public int lang_id_module { get; set; }
    }
}
