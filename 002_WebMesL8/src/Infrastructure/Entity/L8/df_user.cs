/*
 * Describes one login user in the mes_auth schema, with a password hash, workshop, station, shift
 * and department, plus fields used for exchanging data with the ERP. Role and button grants are
 * stored in link tables keyed by username, so renaming a user means changing those rows as well.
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
    [Caption("用户")]
    [Table("df_user", "mes_auth", AllProperties = true)]
    [SugarTable("df_user", "mes_auth")]
    public class df_user {
        [Caption("用户名（登录）")]
        [SugarColumn(IsPrimaryKey = true)]
        public string username { get; set; }
        [Caption("昵称")]
        public string nickname { get; set; }
        [Caption("密码哈希")]
        public string pwd { get; set; }
        [Caption("已弃用")]
        public string IsDomainUser { get; set; }
        [Caption("车间编码")]
        public string area_code { get; set; }
        [Caption("车间描述")]
        public string area_desc { get; set; }
        [Caption("站点编码")]
        public string station_code { get; set; }
        [Caption("站点描述")]
        public string station_desc { get; set; }
        [Caption("已启用")]
        public bool IsActive { get; set; }
        /// <summary>
        /// wks_id binds the user to a machine, and IsSpecialUser is an int flag that marks users
        /// who are limited to such a machine.
        /// </summary>
        [Caption("绑定机台号")]
        public string wks_id { get; set; }
        [Caption("班次编码")]
        public string shift_code { get; set; }
        [Caption("部门编码")]
        public string Department_Code { get; set; }
        [Caption("是限定机台的用户")]
        public int IsSpecialUser { get; set; }
        /// <summary>
        /// The caption lists a meaning for each value from 0 to 14, and values outside that list
        /// have no meaning given.
        /// </summary>
        [Caption("（ERP 对接字段）0=采购业务员，1=销售业务员，2=库管员，3=拣货员，4=理货员，5=设计员，6=计划员，7=生产管理员，8=统计员，9=质检员，10=成本会计，11=收款员，12=资产管理员，13=其他，14=设备管理员")]
        public int type { get; set; }
        [Caption("（ERP 对接字段）")]
        public string erp_id { get; set; }
        [Caption("（ERP 对接字段）")]
        public string types { get; set; }
        [Caption("班次描述")]
        public string shift_desc { get; set; }
    }
}
