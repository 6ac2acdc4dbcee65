/*
 * Turns the code-section rows of one coding rule into display objects, masking sections that have
 * no remark. Failures are logged, not thrown.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Text;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.ISystem;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    /// <summary>
    /// 工单栏位Service实例
    /// </summary>
    public partial class WorkOrderSettingService : IWorkOrderSettingService
    {

        #region 工单栏位接口方法实现

        //获取编码规则
        public List<object> GetRuleDetailList2(string codeRule)
        {
            List<object> codeValue = new List<object>();

            try
            {
                // Each section returned for the given rule becomes one output object, kept in the
                // same order.
                var rule = _codeSectionRepository.GetRuleList2(codeRule);

                rule.ForEach(x =>
                {
                    StringBuilder str = new StringBuilder();//动态构建请 

                    // Builds one asterisk per unit of section length, so a length of zero or less
                    // leaves the mask empty.
                    for (int i = 0; i < x.CodeSection_Lenght; i++)
                    {
                        str.Append("*");
                    }

                    // Example: a section of length 3 with an empty remark gets remark "***". A
                    // null or empty operation or replace becomes an empty string.
                    codeValue.Add(new{
                        id = x.id,
                        codeSection =x.CodeSection_Code,
                        Decs =x.CodeSection_Decs,
                        remark = string.IsNullOrEmpty(x.remark.ToString()) ? str.ToString() : x.remark,
                        source_id = x.source_id,
                        source_value = x.source_value,
                        source_desc = x.source_desc,
                        lenght = x.CodeSection_Lenght,
                        startfrom = x.startfrom,
                        Sqlstring = x.Sqlstring,
                        change = x.CodeSection_Change,
                        operation = string.IsNullOrEmpty(x.operation) ? "" : x.operation,
                        replace = string.IsNullOrEmpty(x.replace) ? "" : x.replace
                    });;
                });
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the caller gets whatever objects were added
                // before the failure, possibly an empty list.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return codeValue;
        }
        #endregion

    }    
}
