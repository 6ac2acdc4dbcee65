/*
 * Declares work-order setting payloads: a get by work order and type, an add that carries gear
 * limits and manager data, a delete by integer id and type, and an update of pack checks. Each
 * check field in UpdateWoPackConditionModel is a string, not a bool.
 */
using System;

namespace WebMes_L8.Domain.ViewModel
{
    public class GetWoSettingModel
    {
        public string WorkOrder { get; set; }

        public string Type { get; set; }
    }

    public class AddWoSettingModel
    {
        public string WorkOrder { get; set; }

        public string Gear { get; set; }

        /// <summary>
        /// Max and Min are text, so this class checks neither their numeric form nor their order.
        /// </summary>
        public string Max { get; set; }

        public string Min { get; set; }

        /// <summary>
        /// OptionId and ManagerId are ints and read as 0 when the request omits them.
        /// </summary>
        public int OptionId { get; set; }

        public string Type { get; set; }

        public string UserName { get; set; }

        public int ManagerId { get; set; }

        public string ManagerData { get; set; }

        public string FixedPackString { get; set; }
    }

    public class DelWoSettingModel
    {
        /// <summary>
        /// Unlike the get and add models, this one names its target by an integer Id; Type is still
        /// sent as text.
        /// </summary>
        public int Id { get; set; }

        public string Type { get; set; }
    }


    public class UpdateWoPackConditionModel
    {
        /// <summary>
        /// The check values that follow are all strings tied to this one work order.
        /// </summary>
        public string WorkOrder { get; set; }

        /// <summary>
        /// 产品形态检查
        /// </summary>
        public string CheckProduct { get; set; }
        /// <summary>
        /// 颜色检查
        /// </summary>
        public string CheckColor { get; set; }
        /// <summary>
        /// 线长检查
        /// </summary>
        public string CheckJboxWireLength { get; set; }
        /// <summary>
        /// 玻璃厚度检查
        /// </summary>
        public string CheckGlassThickness { get; set; }
        /// <summary>
        /// 功率检查
        /// </summary>
        public string CheckPower { get; set; }
        /// <summary>
        /// 电流检查
        /// </summary>
        public string CheckCurrent { get; set; }
        /// <summary>
        /// 等级检查
        /// </summary>
        public string CheckGrade { get; set; }
        /// <summary>
        /// 销售单检查
        /// </summary>
        public string CheckSo { get; set; }
        /// <summary>
        /// 组件颜色检查
        /// </summary>
        public string CheckCellColor { get; set; }
        /// <summary>
        /// 工单检查
        /// </summary>
        public string CheckWo { get; set; }
        /// <summary>
        /// 边框厚度检查
        /// </summary>
        public string CheckFrameThickness { get; set; }
        /// <summary>
        /// 玻璃供应商检查
        /// </summary>
        public string CheckGlassSupplier { get; set; }
        /// <summary>
        /// 更新人
        /// </summary>
        public string LastUpdateUser { get; set; }

        /// <summary>
        /// These two check fields are text like the others and stay null when not sent.
        /// </summary>
        public string CheckNyResult { get; set; }

        public string CheckJBoxStatus { get; set; }
    }
}
