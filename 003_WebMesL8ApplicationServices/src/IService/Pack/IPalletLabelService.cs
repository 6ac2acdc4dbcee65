/*
 * Declares fetching a pallet by number and producing BarTender label text from it; remark is
 * optional and defaults to null.
 */
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.Pack
{
    public interface IPalletLabelService
    {
        pack_pallets GetPallet(string pallet_nbr);
        string GenerateBarTenderText(pack_pallets pallet,string remark=null);
    }
}
