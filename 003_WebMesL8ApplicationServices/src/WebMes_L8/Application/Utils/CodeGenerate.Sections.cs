/*
 * Produces code sections from a dynamic rule: it checks and returns the sequence-number length,
 * returns the rule's remark as a fixed value, and zero-pads an area code.
 */
using System;
using WebMes_L8.Core;
using WebMes_L8.Infrastructure;

namespace WebMes_L8.Application.Utils
{
    public partial class CodeGenerate
    {
        #region 生成流水吗
        /// <summary>
		/// 创建水流码
		/// </summary>
		/// <returns></returns>
		private int CreateWaterCode(dynamic rule)
        {
            // Lengths below 2 throw instead of returning.
            if (rule.CodeSection_Lenght < 2)
            {
                throw new Exception(Lang.KH2(50625L, "流水码位数不能小于2位", Array.Empty<string>()));
            }
            return rule.CodeSection_Lenght;
        }
        #endregion

        #region 生成固定值
        private string CreateFixValue(dynamic rule)
        {
            return rule.remark;
        }
        #endregion

        #region 生成工作区域
        private string CreateWorkArea(string areaCode, dynamic rule)
        {
            // For example, area "7" with length 3 gives "007"; longer codes stay untruncated.
            return areaCode.PadLeft(rule.CodeSection_Lenght, '0');
        }
        #endregion
    }
}
