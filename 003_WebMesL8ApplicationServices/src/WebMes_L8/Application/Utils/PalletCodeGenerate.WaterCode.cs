/*
 * Validates a rule's serial-code segment length, rejecting values below 2, and returns that length
 * unchanged.
 */
using Apewer;
using System;

namespace WebMes_L8.Application.Utils
{
    public partial class PalletCodeGenerate
    {
        private int CreateWaterCode(dynamic rule)
        {
            // Example: 1 throws; 3 returns 3.
            if (rule.CodeSection_Lenght < 2)
            {
                throw new Exception(Lang.KH2(50625L, "流水码位数不能小于2位"));
            }
            return rule.CodeSection_Lenght;
        }
    }
}
