/*
 * Declares two update payloads for code-rule detail rows. The second repeats the first's four
 * fields and adds a source id, an attribute, a code and a complete flag.
 */
using System;

namespace WebMes_L8.Domain.ViewModel
{
    public class UpdateCodeRuleDetailModel
    {
        public int Id { get; set; }

        public string Remark { get; set; }

        public string CheckData { get; set; }

        /// <summary>
        /// IsProduct is an int flag, so an unset value reads as 0.
        /// </summary>
        public int IsProduct { get; set; }

    }

    public class UpdateCodeRuleDetailNewModel
    {
        public int Id { get; set; }

        public int SourceId { get; set; }

        public string Remark { get; set; }

        public string CheckData { get; set; }

        public int IsProduct { get; set; }

        public string Attribute { get; set; }

        public string Code { get; set; }

        public int complete { get; set; }
    }

}
