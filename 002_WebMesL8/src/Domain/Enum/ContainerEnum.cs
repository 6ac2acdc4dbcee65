using System;

namespace WebMes_L8.Domain.Enum
{
    /// <summary>
    /// 包装方式
    /// </summary>
    public enum PackTypeEnum
    {
        /// <summary>
        /// 正常包装
        /// </summary>
        正常包装 = 1,

        /// <summary>
        /// 降档包装
        /// </summary>
        降档包装 = 2
    }

    /// <summary>
    /// 生码类型
    /// </summary>
    public enum CreateTypeEnum
    {
        /// <summary>
        /// 普通生码
        /// </summary>
        普通生码 = 1,

        /// <summary>
        /// 代工生码
        /// </summary>
        代工生码 = 2,

        /// <summary>
        /// 乱码生码
        /// </summary>
        乱码生码 = 3
    }

    /// <summary>
    /// The member names are the status letters stored for serials. The Description text holds the
    /// readable label, so renaming a member changes the stored value.
    /// </summary>
    public enum DfSerialStatus
    {
        [System.ComponentModel.Description("Good")]
        G,

        [System.ComponentModel.Description("Hold, 扣留")]
        H,

        [System.ComponentModel.Description("Pending, 待返")]
        P,

        [System.ComponentModel.Description("Reworked, 已返")]
        R,

        [System.ComponentModel.Description("Scrap, 报废")]
        S
    }


    /// <summary>
    /// 包装状态
    /// </summary>
    public enum PackStatusEnum
    {
        /// <summary>
        /// 正在包装
        /// </summary>
        正在包装 = 0,

        /// <summary>
        /// 已封箱
        /// </summary>
        已封箱 = 1
    }

    /// <summary>
    /// 托状态
    /// </summary>
    public enum PalletStatusEnum
    {
        /// <summary>
        /// 正在包装
        /// </summary>
        正在包装 = 0,

        /// <summary>
        /// 已封箱
        /// </summary>
        已封箱 = 1,

        /// <summary>
        /// 已入库
        /// </summary>
        已入库 = 3,

        /// <summary>
        /// 已拼柜
        /// </summary>
        已拼柜 = 4
    }

    /// <summary>
    /// 柜状态
    /// </summary>

    public enum ContainerStatusEnum
    {
        /// <summary>
        /// 正在拼柜
        /// </summary>
        正在拼柜 = 0,

        /// <summary>
        /// 已封柜
        /// </summary>
        已封柜 = 1,

        /// <summary>
        /// 暂封柜
        /// </summary>
        暂封柜=2
    }
}
