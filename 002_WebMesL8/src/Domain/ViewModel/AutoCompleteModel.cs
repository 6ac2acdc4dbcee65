/*
 * Carries the station, area, line and shift identifiers, a station code and description, an
 * integer special-user flag and button-role text.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class AutoCompleteModel
    {
        /// <summary>
        /// Every identifier here is a string, even ones that may hold digits, so this class does no
        /// parsing.
        /// </summary>
        public string StationId { get; set; }

        public string AreaId { get; set; }

        public string LineId { get; set; }

        public string ShiftTypeId { get; set; }

        public string StationCode { get; set; }

        public string StationDes { get; set; }
        /// <summary>
        /// 特殊管理员
        /// </summary>
        public int IsSpecialUser { get; set; }
        /// <summary>
        /// 绑定角色按钮
        /// </summary>
        public string BtnRole { get; set; }
    }
}
