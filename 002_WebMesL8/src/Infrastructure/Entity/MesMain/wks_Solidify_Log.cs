/*
 * Logs one curing record for a module serial number: the times before and after curing, the
 * operator, a message and the machine id. Creation and update stamps are kept as longs in the
 * _created and _updated columns.
 */
using System;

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

namespace WebMes_L8.Infrastructure.Entity.MesMain {
    [Caption("固化时间追溯")]
    [Table("wks_Solidify_Log", "mes_main", AllProperties = true)]
    [SugarTable("wks_Solidify_Log", "mes_main")]
    public class wks_Solidify_Log {
        /// <summary>
        /// SqlSugar treats id as an identity key and Apewer marks it as primary and Incremental,
        /// with the column named id.
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        [Column("id", default(Apewer.Source.ColumnType))]
        [PrimaryKey, Incremental]
        public int id { get; set; }
        [Caption("组件序列号")]
        public string serial_nbr { get; set; }
        /// <summary>
        /// Both times are nullable, so a row can carry a start time with no end time yet.
        /// </summary>
        [Caption("固化前时间")]
        public DateTime? create_date { get; set; }
        [Caption("固化后时间")]
        public DateTime? end_date { get; set; }
        [Caption("操作人")]
        public string Operator { get; set; }
        [Caption("信息")]
        public string Message { get; set; }
        [Caption("创建时间"), Column("_created")]
        public long Created { get; set; }
        [Caption("更新时间"), Column("_updated")]
        public long Updated { get; set; }
        [Caption("机台号")]
        public string wks_id { get; set; }
    }
}
