/*
 * Holds a reply with two counts, a message, a work order, a pass time and three untyped lists.
 */
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    public class WeldReturnModel
    {
        /// <summary>
        /// DirectComplete starts false and WeldNum starts at 1, while TotalWeldNum and SerialCount
        /// start at 0 and the three lists start null.
        /// </summary>
        public bool DirectComplete { set; get; } = false;

        public int WeldNum { set; get; } = 1;

        public List<object> MaterialList { set; get; }

        public List<object> AccessList { set; get; }

        public List<object> UsedMaterialList { set; get; }

        public int TotalWeldNum { set; get; }

        public int SerialCount { set; get; }

        public string Message { set; get; }

        public string WorkOrder { set; get; }

        public string PassTime { set; get; }
    }
}
