/*
 * Holds one withstand-voltage test record per row for a module barcode, in table PVM_Data of
 * mes_level2_iface, mapped for both Apewer and SqlSugar. A block of seven fields repeats six
 * times, followed by start and finish times, total seconds, an overall result and a modification
 * time. Apart from the times, every value is text, and the captions leave its meaning to the
 * equipment.
 */
using Apewer;
using Apewer.Source;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Caption("耐压记录")]
    [Table("PVM_Data", "mes_level2_iface", AllProperties = true)]
    [SqlSugar.SugarTable("PVM_Data", "mes_level2_iface")]
	public class PVM_Data
	{
        /// <summary>
        /// id is text and carries no key attribute for either mapper, so this class does not
        /// express uniqueness.
        /// </summary>
        [Caption("ID")]
        public string id { get; set; }

        [Caption("组件序列号")]
        public string barcode { get; set; }

        [Caption("（由设备定义）")]
        public string line_no { get; set; }

        /// <summary>
        /// Each block holds para, set1, test1, set2hi, set2lo, test2 and result, with the block
        /// number appended, so set11 is set1 of block 1 and test21 is test2 of block 1. The same
        /// order repeats at para2 through para6.
        /// </summary>
        [Caption("（由设备定义）")]
        public string para1 { get; set; }

        [Caption("（由设备定义）")]
        public string set11 { get; set; }

        [Caption("（由设备定义）")]
        public string test11 { get; set; }

        [Caption("（由设备定义）")]
        public string set2hi1 { get; set; }

        [Caption("（由设备定义）")]
        public string set2lo1 { get; set; }

        [Caption("（由设备定义）")]
        public string test21 { get; set; }

        [Caption("（由设备定义）")]
        public string result1 { get; set; }

        [Caption("（由设备定义）")]
        public string para2 { get; set; }

        [Caption("（由设备定义）")]
        public string set12 { get; set; }

        [Caption("（由设备定义）")]
        public string test12 { get; set; }

        [Caption("（由设备定义）")]
        public string set2hi2 { get; set; }

        [Caption("（由设备定义）")]
        public string set2lo2 { get; set; }

        [Caption("（由设备定义）")]
        public string test22 { get; set; }

        [Caption("（由设备定义）")]
        public string result2 { get; set; }

        [Caption("（由设备定义）")]
        public string para3 { get; set; }

        [Caption("（由设备定义）")]
        public string set13 { get; set; }

        [Caption("（由设备定义）")]
        public string test13 { get; set; }

        [Caption("（由设备定义）")]
        public string set2hi3 { get; set; }

        [Caption("（由设备定义）")]
        public string set2lo3 { get; set; }

        [Caption("（由设备定义）")]
        public string test23 { get; set; }

        [Caption("（由设备定义）")]
        public string result3 { get; set; }

        [Caption("（由设备定义）")]
        public string para4 { get; set; }

        [Caption("（由设备定义）")]
        public string set14 { get; set; }

        [Caption("（由设备定义）")]
        public string test14 { get; set; }

        [Caption("（由设备定义）")]
        public string set2hi4 { get; set; }

        [Caption("（由设备定义）")]
        public string set2lo4 { get; set; }

        [Caption("（由设备定义）")]
        public string test24 { get; set; }

        [Caption("（由设备定义）")]
        public string result4 { get; set; }

        /// <summary>
        /// Through block 6 the last digit is always the block number, so set15 is set1 of block 5
        /// and test25 is test2 of block 5. A seventh block would need para7, set17, test17,
        /// set2hi7, set2lo7, test27 and result7, plus matching table columns.
        /// </summary>
        [Caption("（由设备定义）")]
        public string para5 { get; set; }

        [Caption("（由设备定义）")]
        public string set15 { get; set; }

        [Caption("（由设备定义）")]
        public string test15 { get; set; }

        [Caption("（由设备定义）")]
        public string set2hi5 { get; set; }

        [Caption("（由设备定义）")]
        public string set2lo5 { get; set; }

        [Caption("（由设备定义）")]
        public string test25 { get; set; }

        [Caption("（由设备定义）")]
        public string result5 { get; set; }

        [Caption("（由设备定义）")]
        public string para6 { get; set; }

        [Caption("（由设备定义）")]
        public string set16 { get; set; }

        [Caption("（由设备定义）")]
        public string test16 { get; set; }

        [Caption("（由设备定义）")]
        public string set2hi6 { get; set; }

        [Caption("（由设备定义）")]
        public string set2lo6 { get; set; }

        [Caption("（由设备定义）")]
        public string test26 { get; set; }

        [Caption("（由设备定义）")]
        public string result6 { get; set; }

        /// <summary>
        /// start and finish are non-nullable, so unset values are DateTime.MinValue; this class
        /// does not compute total_sec from them.
        /// </summary>
        [Caption("（由设备定义）")]
        public DateTime start { get; set; }

        [Caption("（由设备定义）")]
        public DateTime finish { get; set; }

        [Caption("（由设备定义）")]
        public string total_sec { get; set; }

        /// <summary>
        /// This is the overall result, separate from result1 through result6; nothing in this class
        /// derives it from them.
        /// </summary>
        [Caption("（由设备定义）")]
        public string result { get; set; }

        [Caption("（由设备定义）")]
        public DateTime modify_time { get; set; }
    }
}
