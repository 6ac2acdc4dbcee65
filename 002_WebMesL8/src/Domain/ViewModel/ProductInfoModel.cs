/*
 * Describes cell production records. MakingProductModel carries the filters: area, shift, class,
 * process, workstation, grade, work order, order code and a time range. MakingProductReturnModel
 * returns a display list beside typed MakingProductDetailModel rows.
 */
using System;
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 电池记录 数模
    /// </summary>
    public class MakingProductModel
    {
        public string AreaCode { get; set; }
        public string ShiftType { get; set; }
        public string ClassShift { get; set; }
        public string ProcessCode { get; set; }
        public string WksId { get; set; }
        public string Grade { get; set; }
        public string WorkOrder { get; set; }
        public string OrderCode { get; set; }
        /// <summary>
        /// Kept as strings, so the range is parsed by whatever code reads these values.
        /// </summary>
        public string BeginTime { get; set; }
        public string EndTime { get; set; }
    }

    public class MakingProductReturnModel
    {
        /// <summary>
        /// A list of object, so each display row has no fixed shape here, unlike DetailList.
        /// </summary>
        public List<object> ShowList { get; set; }
        public List<MakingProductDetailModel> DetailList { get; set; }
    }

    public class MakingProductDetailModel
    {
        public string WksId { get; set; }
        public string WksName { get; set; }
        public string AreaName { get; set; }
        public string ProcessName { get; set; }
        public string ShiftName { get; set; }
        public string ClassName { get; set; }
        public string ElGrade { get; set; }
        public string FinalGrade { get; set; }
        public string WorkOrder { get; set; }
        public string ProductCode { get; set; }
        public string OrderCode { get; set; }
        public string SerialNbr { get; set; }
        public string Operator { get; set; }
        public string OperatorName { get; set; }
        public string StatusName { get; set; }
        public string OtherUser { get; set; }
        /// <summary>
        /// Not nullable, so a row without a visit time holds DateTime.MinValue.
        /// </summary>
        public DateTime VisitData { get; set; }
    }
}
