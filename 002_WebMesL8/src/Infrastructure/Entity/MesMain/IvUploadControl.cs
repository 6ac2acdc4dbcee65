/*
 * Holds IV limits for a work order and power gear, mapped to IvUploadControl in mes_main both for
 * Apewer, with all properties as columns, and for SqlSugar. Pmax, TempEnv, FF, ISC and VOC each
 * get a nullable lower and upper bound, followed by creation and update audit fields.
 */
using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.MesMain
{
    /// <summary>IV上传卡控 </summary>
    [Caption("IV上传卡控"), Table("IvUploadControl", "mes_main", AllProperties = true), SugarTable("IvUploadControl", "mes_main")]
    public class IvUploadControl
    {
        /// <summary>
        /// The attributes of both mappers mark Id as a database-generated identity key.
        /// </summary>
        [PrimaryKey, Incremental, Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int Id { get; set; }

        [Caption("工单")]
        public string WorkOrder { get; set; }

        [Caption("功率档位")]
        public string Gear { get; set; }

        /// <summary>
        /// Each bound is nullable, so a row can leave either end of a range empty.
        /// </summary>
        [Caption("Pmax下限")]
        public decimal? PmaxMin { get; set; }

        [Caption("Pmax上限")]
        public decimal? PmaxMax { get; set; }

        [Caption("TempEnv下限")]
        public decimal? TempEnvMin { get; set; }

        [Caption("TempEnv上限")]
        public decimal? TempEnvMax { get; set; }

        [Caption("FF下限")]
        public decimal? FFMin { get; set; }

        [Caption("FF上限")]
        public decimal? FFMax { get; set; }

        [Caption("ISC下限")]
        public decimal? ISCMin { get; set; }

        [Caption("ISC上限")]
        public decimal? ISCMax { get; set; }

        [Caption("VOC下限")]
        public decimal? VOCMin { get; set; }

        [Caption("VOC上限")]
        public decimal? VOCMax { get; set; }

        [Caption("创建时间")]
        public DateTime CreateTime { get; set; }

        [Caption("创建人")]
        public string CreateUser { get; set; }

        /// <summary>
        /// UpdateTime is nullable while CreateTime is not, so only the update audit can be absent.
        /// </summary>
        [Caption("更新时间")]
        public DateTime? UpdateTime { get; set; }

        [Caption("更新人")]
        public string UpdateUser { get; set; }
    }
}
