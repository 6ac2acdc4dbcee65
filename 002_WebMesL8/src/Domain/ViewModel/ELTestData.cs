using System;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 提交的请求
    /// </summary>
    public class ELTestDataRequest
    {
        /// <summary>
        /// 二维码
        /// </summary>
        public string BarCode { get; set; }

        /// <summary>
        /// 检测结束时间
        /// </summary>
        public string DateTime { get; set; }

        /// <summary>
        /// 机台编号
        /// </summary>
        public string MachineNo { get; set; }

        /// <summary>
        /// 检测结果 OK/NG
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// 正面图片
        /// </summary>
        public string PicRoute { get; set; }

        /// <summary>
        /// 缺陷代码
        /// </summary>
        public string DefectTypes { get; set; }

        /// <summary>
        /// 缺陷描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 缺陷位置
        /// </summary>
        public string NgPosition { get; set; }

        /// <summary>
        /// 外观检测结果OK/NG
        /// </summary>
        public string ViResult { get; set; }

        /// <summary>
        /// 外观正面照片存储路径
        /// </summary>
        public string ViPicRoute { get; set; }

        /// <summary>
        ///外观缺陷代码
        /// </summary>
        public string ViDefectTypes { get; set; }

        /// <summary>
        /// 外观缺陷描述
        /// </summary>
        public string ViDescription { get; set; }

        /// <summary>
        /// 外观缺陷坐标
        /// </summary>
        public string ViNgPosition { get; set; }

        /// <summary>
        /// 背面图路径
        /// </summary>
        public string Picture { get; set; }
    }

    /// <summary>
    /// 缺陷位置信息
    /// </summary>
    public class NgInfo
    {
        /// <summary>
        /// 缺陷描述
        /// </summary>
        public string BadMsg { get; set; }

        /// <summary>
        /// 缺陷坐标
        /// </summary>
        public string Position { get; set; }

        /// <summary>
        /// 同一个缺陷代码数量
        /// </summary>
        public int count { get; set; }

        /// <summary>
        /// 缺陷类型ID
        /// </summary>
        public int? DefectTypeId { get; set; }
    }

    /// <summary>
    /// 返回信息
    /// </summary>
    public class ELTestDataResponse
    {

        /// <summary>
        /// 1：OK  0：NG
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Msg { get; set; }
    }
}
