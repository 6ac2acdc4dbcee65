using System;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;


namespace WebMes_L8.Application.Services.IService.IInspection
{
    /// <summary>
    /// Quality inspection contract. Most members return a string and hand their data back through
    /// an out parameter, so callers read both.
    /// </summary>
    public interface IQualityControlService
    {
        /// <summary>
        /// 获取电核单元计数
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        List<Object> GetCellColumn(string serial);
        /// <summary>
        /// 获取品质管控详情
        /// </summary>
        /// <param name="serialNbr">产品序号</param>
        /// <param name="returnModel">返回的model</param>
        /// <returns></returns>
        string GetQualityDetail(string serialNbr, out QualityControlReturnModel returnModel);
        /// <summary>
        /// 获取QA复判品质管控详情
        /// </summary>
        /// <param name="serialNbr">产品序号</param>
        /// <param name="returnModel">返回的model</param>
        /// <returns></returns>
        string GetQualityZFDetail(string serialNbr, out QualityControlReturnModel returnModel);
        /// <summary>
        /// 获取不良项
        /// </summary>
        /// <param name="serialNbr">产品序号</param>
        /// <param name="list">返回的list</param>
        /// <returns></returns>
        string ReloadDefect(string serialNbr, out List<object> list);
        /// <summary>
        /// 添加不良
        /// </summary>
        /// <param name="model">用户选择数据</param>
        /// <param name="user">操作人</param>
        /// <returns></returns>
        string AddDefect(AddDefectModel model, string user);
        /// <summary>
        /// 执行Hold当前产品
        /// </summary>
        /// <param name="serialNbr">产品序号</param>
        /// <returns></returns>
        string DoHold(string serialNbr, string user);
        /// <summary>
        /// QA执行复判当前产品
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string DoZF(AddZFModel model, string user);
        /// <summary>
        /// 转待报废
        /// </summary>
        /// <param name="serialNbr">产品序号</param>
        /// <returns></returns>
        string DoPending(string serialNbr, string user);
        /// <summary>
        /// 转返工
        /// </summary>
        /// <param name="serialNbr">产品序号</param>
        /// <returns></returns>
        string DoReworked(string serialNbr, string user);
        /// <summary>
        /// 转报废
        /// </summary>
        /// <param name="serialNbr">产品序号</param>
        /// <returns></returns>
        string DoScrap(string serialNbr, string user);
        /// <summary>
        /// 恢复
        /// </summary>
        /// <param name="serialNbr">产品序号</param>
        /// <returns></returns>
        string DoRestore(string serialNbr, string user);
        /// <summary>
        /// 释放不良
        /// </summary>
        /// <param name="model"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        string DoRelease(QualityReleaseModel model, string user);

        /// <summary>
        /// 获取EL照片地址
        /// </summary>
        /// <param name="serialNbr">产品序号</param>
        /// <param name="path">输出的本地路径（如果尚未生成EL照片文件，则为null）</param>
        /// <returns></returns>
        string GetElPath(string serialNbr, out string path);
        /// <summary>
        /// 获取结晶图片地址
        /// </summary>
        /// <param name="serialNbr">产品序号</param>
        /// <param name="path">输出的本地路径（如果尚未生成EL照片文件，则为null）</param>
        /// <returns></returns>
        string GetJXHPath(string serialNbr, out string path);

        /// <summary>
        /// 获取托盘的详细信息
        /// </summary>
        /// <param name="pallets"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        string getPalletDetailbyPalletnbr(string pallets, out List<Object> list);
        /// <summary>
        /// 由出货检验单获取托盘列表
        /// </summary>
        /// <param name="checknbr"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        string getPalletListbyChecknbr(string checknbr, out List<Object> list);
        /// <summary>
        /// 查询该段时间内的检验单号
        /// </summary>
        /// <param name="begindate"></param>
        /// <param name="enddate"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        string getChecknbrList(string begindate, string enddate, out List<Object> list);
        /// <summary>
        /// 根据目标托盘获取源托盘信息
        /// </summary>
        /// <param name="palletsstr"></param>
        /// <param name="username"></param>
        /// <returns></returns>

        List<Object> getPalletListbyPalletnbr(string palletsstr, string username);
        /// <summary>
        /// 根据装柜单查看数据详情
        /// </summary>
        /// <param name="checknbr"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        string getPalletListbyChecknbrforSH(string checknbr,out List<Object> list);
        /// <summary>
        /// 根据装柜单查看数据详情
        /// </summary>
        /// <param name="checknbr"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        string getPalletDetailbyPforSH(string checknbr, out List<Object> list);

        /// <summary>
        /// 更新检验单信息
        /// </summary>
        /// <param name="type"></param>
        /// <param name="checknbr"></param>
        /// <param name="palletnbr"></param>
        /// <param name="username"></param>
        /// <param name="palletsstr"></param>
        /// <returns></returns>
        string UpdateCheckstatus(string type, string checknbr, string palletnbr,string username, string palletsstr);
        /// <summary>
        /// 群体不良录入
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string InsertBunchDefects(BunchDefectSubmitModel model);
        /// <summary>
        /// 厂家返修条码校验
        /// </summary>
        /// <param name="Sn"></param>
        /// <returns></returns>
        string CheckSnIsExist (string Sn,out config_Cell_qty model);
        /// <summary>
        /// 不良录入
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string DefectInput(DefectInputDetail model);
        /// <summary>
        /// 无工单不良录入
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string DefectInputNoBatch(DefectInputDetail model);
        /// <summary>
        /// 二维码录入
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string QrCodeInsert(QrCodeInputModle model, string username);
        /// <summary>
        /// 获取品质二维码列表
        /// </summary>
        /// <returns></returns>
        List<object> GetQrCodeList();
        /// <summary>
        /// 根据缺陷类别大类获取缺陷类别小类
        /// </summary>
        /// <param name="code">大类编码</param>
        /// <returns></returns>
        List<object> getDefectByDefectTypeName(string code);
        /// <summary>
        /// 厂家返修
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string insertStringRepair(StringRepairModel model);

        /// <summary>
        /// 获取检验单
        /// </summary>
        /// <returns></returns>
        List<object> GetCheckNumber();
    }
}
