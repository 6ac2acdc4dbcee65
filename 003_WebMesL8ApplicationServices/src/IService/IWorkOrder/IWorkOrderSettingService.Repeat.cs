/*
 * Declares the service contract for work-order number rules, returning one entry per code segment.
 */
using WebMes_L8.Application.SystemModels.InputModels;
using WebMes_L8.Application.SystemModels.InputModels.WebMes;
using WebMes_L8.Application.SystemModels.OutputModels;
using WebMes_L8.Application.SystemModels.OutputModels.WebMes;
using WebMes_L8.Core;
using WebMes_L8.Core.Page;
using WebMes_L8.Core.ResultVM;
using WebMes_L8.Infrastructure.Metadata;
using System.Collections.Generic;

namespace WebMes_L8.Application.Services.IService.IWorkOrder
{
    /// <summary>
    /// 工单号规则设置
    /// </summary>
    public interface IWorkOrderSettingService : IService, ITransientDependency
    {
        #region 参考工单参考
        /// <summary>
        /// Entries are anonymous objects, so callers can read their fields only through reflection,
        /// dynamic access or serialization.
        /// </summary>
        List<object> GetRuleDetailList(string codeRule,string workOrder,string type);
        #endregion
    }
}
