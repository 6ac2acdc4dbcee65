using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Model;

namespace WebMes_L8.Application.Services.IService.IManufacture
{
    /// <summary>
    /// Virtual ID contract covering line allocation, number ranges and printing.
    /// </summary>
    public interface IVirtualIdService
    {
        /// <summary>
        /// 校验虚拟Id是否合法
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string CheckNumberIsVaild(VirtualCheckRequestModel model);

        /// <summary>
        /// 添加产线分配配置
        /// </summary>
        /// <param name="addModel"></param>
        /// <returns></returns>
        string AddVirtualIdConfig(VirtualIdConfigAddModel addModel);

        /// <summary>
        /// 查询产线分配
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        VirtualIdConfigModel QueryVirtualIdConfig(VirtualIdConfigQueryModel model);

        /// <summary>
        /// 修改虚拟Id分配
        /// </summary>
        /// <param name="editModel"></param>
        /// <returns></returns>
        string EditVirtualIdConfig(VirtualIdConfigEditModel editModel);

        /// <summary>
        /// 替换线体中的虚拟Id
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string ChangeVirtualIdConfig(VirtualIdChangeModel model);

        /// <summary>
        /// 获取号段
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        List<NumberListResponse> NumberQuery(NumberQueryModel model);

        /// <summary>
        /// 焊带机获取批次号
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        SerialLineGet GetNewNumberByMachine(string wksId);

        /// <summary>
        /// Reports a result for the given key.
        /// </summary>
        string LineReturn(string key,string result);

        /// <summary>
        /// 获取更新数据
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        VirtualIdWriteDetail[] LatestWriteDetail(string wksId, long after = 0);

        /// <summary>
        /// 获取已经打印记录
        /// </summary>
        /// <param name="wksId"></param>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        VirtualIdWriteDetail[] WritedDetail(string wksId, long begin = 0, long end = 0);

        /// <summary>
        /// Queues a print request for the code from the given IP and workstation. DispatchPrint
        /// hands these requests out and ExecutePrint carries them out.
        /// </summary>
        string RequestPrint(string ip, string username, string wksId, string code);

        /// <summary>
        /// Returns print requests for the area, line and workstation newer than after. Pass the
        /// last value seen to poll without repeats.
        /// </summary>
        VirtualIdPrintRequest[] DispatchPrint(string areaCode, string lineId, string wksId, long after);

        /// <summary>
        /// Carries out the print of the code for the serial number.
        /// </summary>
        string ExecutePrint(string ip, string username, string code, string serialNbr);
    }
}
