/*
 * Declares the welding-station contract, in which most operations return a string and hand
 * structured results back through out parameters such as WeldReturnModel, BarCodeCheckModel or
 * PalletOperateModel. Members work on serial numbers, pallets, materials and workstation ids.
 * GetUsed, SetWksIduse and ReleaseUsed all take the same wksId string.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IManufacture
{
    public interface IWeldingService
    {
        AutoCompleteModel GetAutoCompleteModel(string user);
        List<object> GetStationByUser(string areaCode);
        /// <summary>
        /// Weld and PassWeldSingle share the same inputs and out type, so an implementation must
        /// assign data on every return path, failures included.
        /// </summary>
        string Weld(WeldModel model, string user, out WeldReturnModel data);

        string PassWeldSingle(WeldModel model, string user, out WeldReturnModel data);

        /// <summary>
        /// All four arguments are plain strings taken by position, so swapping the first and last
        /// water codes compiles without complaint.
        /// </summary>
        List<object> GetList(string FixedValue,string Suffix,string firstWaterCode, string lastWaterCode);
        string MaterialBinding(BindingModel model, out List<object> materialList);
        string MaterialDelete(DeleteModel model);
        PlcIpModel GetPlcIp(string wksId);
        string WeldRollback(string firstSerial, string lastSerial, string processCode, string user, out List<object> data);
        /// <summary>
        /// InputSerial, BorderCodeCheck and SecurityCodeCheck each take an int repeatTime along
        /// with the serial and return their detail in a BarCodeCheckModel.
        /// </summary>
        string InputSerial(string serialNbr, string line, int repeatTime, out BarCodeCheckModel data);
        string InputSerialyl(string serialNbr, string wksId, string result);
        string BorderCodeCheck(string serialNbr, string borderCode, int repeatTime, string user, out BarCodeCheckModel data);
        string NameplateCodeCheck(NameplateCheckModel model, out BarCodeCheckModel data);
        string SecurityCodeCheck(string serialNbr, string securityCode, int repeatTime, string user, out BarCodeCheckModel data);
        string savesecurityCodeCheckLog(ValidateCheckModel model, out BarCodeCheckModel data);
        string workwearTraceability(WorkwearModel model);
        string QRCodeCheck(string sN, string qrCode,  string user);

        string GetSerialDetail(string paramData, out PalletOperateModel data);
        /// <summary>
        /// Lists pallets matching palletNbrs.
        /// </summary>
        List<pack_pallets> GetPalletList(string palletNbrs);
        //切换上下电池串
        string ChangePalletStatus(OptionChangeRequst request, string userName,string userId);
        //topcon补打标
        ReprintReturnModel ReprintPallet(ReprintPalletModel model, string user);
        /// <summary>
        /// The acting user and the audit user are passed as separate strings.
        /// </summary>
        string DeletePallet(string palletNbr, string user, string audituser);
        List<config_marklabels> GetMarkLabelOption(string stationType, string workorder);


        /// <summary>
        /// 判断工位是否被使用
        /// </summary>
        /// <param name="wksId"></param>
        /// <param name="user"></param>
        /// <returns>1 被使用 2 设置成功 -1 设置失败</returns>
        string GetUsed(string wksId, string user, string ip);

        //设置IP,操作人并写监听
        string SetWksIduse(string wksId, string user, string ip);

        //释放工位
        string ReleaseUsed(string wksId);

    }
}
