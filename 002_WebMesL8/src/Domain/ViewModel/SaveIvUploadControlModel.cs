/*
 * Stores IV upload limits for one work order and gear: a nullable min and max for each of Pmax,
 * TempEnv, FF, ISC and VOC.
 */
using System.ComponentModel.DataAnnotations;

namespace WebMes_L8.Domain.ViewModel
{
    public class SaveIvUploadControlModel
    {
        public int Id { get; set; }

        public string WorkOrder { get; set; }

        public string Gear { get; set; }

        /// <summary>
        /// Each bound is decimal? and stays null when not supplied.
        /// </summary>
        public decimal? PmaxMin { get; set; }

        public decimal? PmaxMax { get; set; }

        public decimal? TempEnvMin { get; set; }

        public decimal? TempEnvMax { get; set; }

        public decimal? FFMin { get; set; }

        public decimal? FFMax { get; set; }

        public decimal? ISCMin { get; set; }

        public decimal? ISCMax { get; set; }

        public decimal? VOCMin { get; set; }

        public decimal? VOCMax { get; set; }

        public string UserName { get; set; }
    }
}
