/*
 * Repository contract for PackProtectorSetting. It offers a line lookup by area code and a
 * distinct settings list per line id. A stored-procedure call returns a string and also hands back
 * sep_pos and v_err through out parameters, which the language requires to be assigned on every
 * normal return.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    public interface IPackProtectorSettingRepository : IRepository<PackProtectorSetting>
    {
        //线体配置服务
        List<separator_lines> GetLinesList(string areaCode);

        /// <summary>
        /// 执行存储过程:更新sep_pos.插入Barcode_info与pack_scanlog与pack_scanqty
        /// 执行返回整数
        /// </summary>
        /// <param name="model"></param>
        /// <param name="sep_pos"></param>
        /// <param name="v_err"></param>
        /// <returns></returns>
        string ExecSpSeparatorPos(SearchPackMainModel model, out int sep_pos, out string v_err);

        List<PackProtectorSetting> GetDistinctList(string lineId);
    }
}
