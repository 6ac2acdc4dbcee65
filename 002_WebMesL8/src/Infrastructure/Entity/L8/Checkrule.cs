/*
 * Extends the pack rule configuration type with two text check results, one for the junction box
 * and one for the withstand voltage test, and marks the class Serializable.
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
using WebMes_L8.Infrastructure.Entity.MesMain;

namespace WebMes_L8.Infrastructure.Entity.L8 {
    [Serializable]
    public class Checkrule : config_pack_rule{

        [Caption("接线盒检查结果")]
        public string CheckJBoxStatus { get; set; }

        [Caption("耐压检查结果")]
        public string CheckNyResult { get; set; }
    }
}
