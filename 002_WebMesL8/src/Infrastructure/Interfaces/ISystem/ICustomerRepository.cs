using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;



namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 客户信息配置表
    /// </summary>
    public interface ICustomerRepository : IRepository<customers>
    {
        /// <summary>
        /// 获取客户信息
        /// </summary>
        /// <returns></returns>
        List<customers> GetCustomerOption();
        /// <summary>
        /// 获取客户信息
        /// </summary>
        /// <returns></returns>
        List<customers> GetCustomerPageList(GetCustomerPage model, ref int total);
        /// <summary>
        /// Finds customers matching the given source value, so a caller can check for an existing
        /// entry.
        /// </summary>
        List<customers> GetOptionCheck(string sourceValue);
        /// <summary>
        /// 查询客户数据
        /// </summary>
        /// <param name="sqlParam"></param>
        /// <returns></returns>
        List<customers> GetCustomerList(string sqlParam);
        /// <summary>
        /// 设置客户配置信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        bool AddOrEditCustomer(customers request);
    }
}
