/*
 * Declares one call that changes pallet status from a PalletInfoRequest and answers with a string.
 */
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService
{
    public interface IOpenService
    {
        string ChangePalletStatus(PalletInfoRequest request);
    }
}
