/*
 * Handles a request to set the status of a list of pallets, refusing the whole change while any of
 * them is still being packed. It reads the pallets through the pallet repository, then asks the
 * same repository to update their status, and reports the outcome as a message string in which
 * empty text means success.
 */
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.unitOfWork;
using System;
using System.Linq;

namespace WebMes_L8.Application.Services.Service
{
    public class OpenService : IOpenService
    {
        private readonly ILogger<OpenService> _logger;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IPackPalletsRepository _packPalletsRepository;

        public OpenService(ILogger<OpenService> logger, IUnitOfWork unitOfWork, IPackPalletsRepository packPalletsRepository)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _packPalletsRepository = packPalletsRepository;
        }

        /// <summary>
        /// 修改托盘状态
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public string ChangePalletStatus(PalletInfoRequest request)
        {
            // Only pallets whose status is packing are kept, and just their numbers.
            var packPallets = _packPalletsRepository.GetPackPalletByNbr(request.Pallets).Where((a) => a.pallet_status == (byte)PalletStatusEnum.正在包装).Select((a) => a.pallet_nbr);
            if (packPallets.NotNull() && packPallets.Count() > 0)
            {
                // One packing pallet blocks the update for every requested pallet, and the message
                // lists all blocking numbers.
                return Lang.KH2(132715, "存在包装中托盘:【{0}】，无法修改状态", string.Join(",", packPallets));
            }
            var result = _packPalletsRepository.UpdatePalletStatus(request.Pallets, request.Status);
            if (result)
            {
                // An empty string signals success to the caller; a failed update returns the
                // localized failure message instead.
                return "";
            }
            return Lang.KH2(130753, "更新失败");
        }
    }
}
