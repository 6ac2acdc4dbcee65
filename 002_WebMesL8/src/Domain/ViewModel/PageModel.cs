/*
 * Paged search filters and two response shapes. Every filter class derives from
 * BasePageSearchModel, so it inherits what that base defines and adds only a SearchData text plus,
 * where needed, a type or group filter. The two response classes carry no paging.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class GetSourcePageModel : BasePageSearchModel
    {
        public string GroupName { get; set; }
        public string SearchData { get; set; }
    }
    public class GetDfFamilyPageModel : BasePageSearchModel
    {
        public string SearchData { get; set; }
    }
    public class GetMasterPartPageModel : BasePageSearchModel
    {
        public string PartType { get; set; }
        /// <summary>
        /// ActiveFlag starts at 1, so a search that leaves it unset carries 1 rather than 0.
        /// </summary>
        public int ActiveFlag { get; set; } = 1;
        public string SearchData { get; set; }
    }
    public class GetProductPageModel : BasePageSearchModel
    {
        public string SearchData { get; set; }
    }
    public class GetOrderPageModel : BasePageSearchModel
    {
        public string SearchData { get; set; }
    }
    public class GetCustomerPage : BasePageSearchModel
    {
        public string SearchData { get; set; }
    }
    public class GetCodeRulePage : BasePageSearchModel
    {
        public string RuleType { get; set; }
        public string SearchData { get; set; }

    }

    /// <summary>
    /// Flat response row for a sorting rule: it mirrors AddSeparatorRuleSettingModel with
    /// underscore-style names plus an integer id. Defect groups and defect types come back as
    /// arrays, as they were sent.
    /// </summary>
    public class GetRulerSeparatorRuleSettingListResponse
    {
        public int id { get; set; }
        public string workorder { get; set; }
        public string Serial_status { get; set; }
        public string El_Grade { get; set; }
        public string Exterior_grade { get; set; }
        public string Final_grade { get; set; }
        public string Power_grade { get; set; }
        public string Current_grade { get; set; }
        public string Work_areas { get; set; }
        public string Separator_lines { get; set; }
        public string Separator_positions { get; set; }
        public string Module_Color { get; set; }
        public string Battery_Color { get; set; }
        public string Temp_Gear { get; set; }
        public string MoreCode_Check { get; set; }
        public string Nameplate_detection { get; set; }
        public string Energy_detection { get; set; }
        public string Color_detection { get; set; }
        public string Jxh_grade { get; set; }
        public string ny_result { get; set; }
        public string[] defect_group { get; set; }
        public int[] el_defect_type { get; set; }
    }
    /// <summary>
    /// Pairs one default position string with the full array of positions.
    /// </summary>
    public class GetDefaultPositionAndList
    {
        public string defaultPosition { get; set; }
        public string[] positionList { get; set; }
    }
}
