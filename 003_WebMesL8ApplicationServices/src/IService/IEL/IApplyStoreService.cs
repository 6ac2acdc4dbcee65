/*
 * Declares the storage-application workflow. It covers a per-workstation apply rule that can be
 * read and updated under a username, and searching and executing storage-in for a workshop,
 * workstation and shift. It also reads return data and assembly status, brings out a pallet, and
 * looks up WMS deal types, departments and application lists.
 */
using System;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IEL
{
    public interface IApplyStoreService
    {
        string GetApplyRule(string wksId);
        bool UpdateApplyRule(string wksId, string rule, string username);
        ResultModel SearchApplyStorageIn(int workshopId, string workstation, int shift, string inputData, ReturnApplyStorageModel ConditionInfo, int Type, string txtArea);
        string ExecuteApplyStorageIn(string userName, ReturnApplyStorageModel ConditionInfo, ExecuteApplyStorageIn model);
        /// <summary>
        /// Several calls here return a list and take a ref string msg, so the callee can overwrite
        /// msg as well as return data.
        /// </summary>
        List<WMSReturnData> GetReturnData(string code, ref string msg);
        List<assembly_status> GetAssemblyStatus(string palletNbr);
        //获取条码
        string GetBarcode(string pro);
        //出库
        string Bringout(PackPalletRequset req,string userId,string userName);
        //启用或禁用申请
        void ChangeRecord(PermissionRecord record);
        //生成申请单号
        string CreateApplyId();
        List<OptionBaseResponse> GetWMSDealAndProject(string groupCode, ref string msg);
        List<ROptionPageModel> GetDealTypeInfo(ref string msg);
        List<DepartmentResponse> GetGroupDepartmentList(ref string msg);
        // 电池申请入库列表
        List<ApplyResponse> GetApplyStorageInList(string type, int page, int pagesize, string applyno, ref string msg);
        List<ApplyDetailResponse> GetApplyDetailList(string applykey, ref string msg);
    }
}
