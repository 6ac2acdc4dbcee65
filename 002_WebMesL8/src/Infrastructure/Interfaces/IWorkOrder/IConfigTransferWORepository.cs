using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    public interface IConfigTransferWORepository : IRepository<config_transfer_wo>
    {
        /// <summary>
        /// Repository for work order transfer settings.
        /// </summary>
        List<config_transfer_wo> GetList();

        /// <summary>
        /// Lists the transfer settings of one work order.
        /// </summary>
        List<config_transfer_wo> GetDetailList(string workOrder);

        /// <summary>
        /// Add returns a count, while update and delete return a string result.
        /// </summary>
        int AddTWOData(config_transfer_wo model);
        /// <summary>
        /// Returns a string result instead of a bool.
        /// </summary>
        string UpdateData(config_transfer_wo model);
        string DelData(config_transfer_wo model);
        /// <summary>
        /// Supplies the work orders that can be chosen for a transfer.
        /// </summary>
        List<WorkorderModel> GetWorkOrderList();

        /// <summary>
        /// 根据SQL语句查询assembly_status的数据
        /// 传过来sql参数   sql = "SELECT DISTINCT serial_nbr FROM assembly_status WHERE pallet_nbr = 'xxx'"
        /// 返回 assembly_status 
        /// </summary>
        /// <param name="sqlParam"></param>
        /// <returns></returns>
        List<object> GetAssemblyStatusBySql(string sqlParam);


    }
}
