/*
 * Describes one menu page in the mes_auth schema and carries both the Apewer and the SqlSugar
 * attribute sets, so either data layer reads the same table and columns.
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
    [Table("Menu", "mes_auth", AllProperties = true)]
    [SugarTable("Menu", "mes_auth")]
    public class Menu {
        /// <summary>
        /// SqlSugar treats Id as an identity primary key and Apewer marks it Incremental, so
        /// inserts through either layer leave Id for the database to assign.
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        [Incremental]
        public int Id { get; set; }
        [Caption("页面中文名")]
        public string Name { get; set; }
        [Caption("路径")]
        public string Path { get; set; }
        [Caption("节点 ID")]
        public int ManagerId { get; set; }
        [Caption("当前状态")]
        public int Status { get; set; }
        [Caption("lang_id")]
        public int lang_id { get; set; }
    }
}
