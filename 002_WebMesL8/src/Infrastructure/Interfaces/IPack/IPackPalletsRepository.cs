/*
 * Extends IRepository<pack_pallets> with pallet reads by mark label, code array or number, order
 * lookups by pallet, and status and work order writes.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IPack
{
    public interface IPackPalletsRepository : IRepository<pack_pallets>
    {
        List<pack_pallets> GetPackPalletByMarkLabel(string markLabel);

        List<pack_pallets> GetPackPalletByCodeList(string[] codes);

        dynamic GetAttributeData(string palletNbr);

        dynamic GetPalletDetail(string palletNbr);

        /// <summary>
        /// Takes pallet numbers as one string, unlike GetPackPalletByNbr, which takes an array.
        /// </summary>
        List<dynamic> GetPalletInfoList(string palletNumbers);

        bool UpdatePalletStatus(string palletNbr);

        List<OrderData> getOdersByPallets(string pack_pallets);
        /// <summary>
        /// Overloads UpdatePalletStatus(string) to take an array of pallet numbers and an explicit
        /// int status.
        /// </summary>
        bool UpdatePalletStatus(string[] palletNbrs, int status);
        List<pack_pallets> GetPackPalletByNbr(string[] palletNbrs);
        bool UpdatePalletWorkorder(string[] palletNbrs, New_WorkOrder_info WorkOrderImport);
    }
}
