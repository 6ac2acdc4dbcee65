/*
 * Turns a pallet status stored as an int into display text; any value outside the four
 * PalletStatusEnum members falls back to the unknown-status text.
 */
using System;

namespace WebMes_L8.Domain.Enum
{
    /// <summary>
    /// 栈板状态扩展
    /// </summary>
    public static class PalletStatusExternsions
    {
        /// <summary>
        /// Extends every int, not only pallet statuses; for example 2 has no PalletStatusEnum
        /// member, so it lands in the default branch.
        /// </summary>
        public static string Explain(this int value)
        {
            var resultStr = string.Empty;
            switch (value)
            {
                case (int)PalletStatusEnum.正在包装: resultStr = Lang.KH2(132653, "正在包装-打开"); break;
                case (int)PalletStatusEnum.已封箱: resultStr = Lang.KH2(132654, "已封箱-满箱"); break;
                case (int)PalletStatusEnum.已入库: resultStr = Lang.KH2(132655, "已入库"); break;
                case (int)PalletStatusEnum.已拼柜: resultStr = Lang.KH2(132656, "已拼柜"); break;
                default: resultStr = Lang.KH2(132657, "未知状态"); break;
            }

            return resultStr;
        }
    }
}
