using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.ICornerGuard
{
    /// <summary>
    /// 角部检外观
    /// </summary>
    public interface ICornerGuardService
    {
        /// <summary>
        /// 根据区域编码获取线体列表
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        List<separator_lines> GetLinesList(string areaCode);
        /// <summary>
        /// 根据条件长度查询信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        List<object> GetList(SearchPackMainModel model, out string msg);
    }
}
