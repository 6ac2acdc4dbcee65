/*
 * Declares payloads for a work order's code rule and attribute rows. An add goes by attribute id
 * with a code and a description, a delete takes a work order plus an id array, and an update
 * changes one row's description.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class WoCodeRuleModel
    {
        public string WorkOrder { get; set; }

        public string CodeRule { get; set; }

        public string areaCode { get; set; }

        public string areaDesc { get; set; }
    }

    public class AddWoAttributeDataModel
    {
        public int AttributeId { get; set; }

        public string WorkOrder { get; set; }

        public string Code { get; set; }

        public string Description { get; set; }

        public string UserName { get; set; }
    }

    public class AddNPGradeDataModel
    {
        public string WorkOrder { get; set; }

        /// <summary>
        /// GradeType, GradeValue and PrintMode are all strings with no defaults.
        /// </summary>
        public string GradeType { get; set; }

        public string GradeValue { get; set; }

        public string PrintMode { get; set; }
    }

    public class DeleteWoAttributeDataModel
    {
        public string WorkOrder { get; set; }

        /// <summary>
        /// Ids is an int array and stays null unless the request supplies it.
        /// </summary>
        public int[] Ids { get; set; }
    }

    /// <summary>
    /// 更新数据
    /// </summary>
    public class UpdateWoAttributeDataModel
    {
        public string WorkOrder { get; set; }

        public int Id { get; set; }

        public string Description { get; set; }
    }
}
