/*
 * Handles pallet inspection by QR code: GetPallet looks up a pallet awaiting inspection and
 * rejects unknown or already inspected ones, and ConfirmPallet confirms a list of pallet numbers
 * for the current user inside one unit-of-work transaction. The two model classes carry the
 * request bodies.
 */
using Apewer;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;
using System.Linq;

using WebMes_L8.Application.Services;
using WebMes_L8.Application.Services.Service;
using WebMes_L8.Controllers;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.Dravafen;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Controllers.Pack
{
    [ApiController]
    public class Check : BaseController
    {
        ILogger<Check> _logger;
        DravafenService _dravafenService;
        IUnitOfWork _unitOfWork;
        public Check(ILogger<Check> logger, IUnitOfWork unitOfWork)
        {
            _logger = logger;
            // DravafenService is created with new rather than injected, so each controller
            // instance has its own.
            _dravafenService = new DravafenService();
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// 获取扫码托盘明细
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/qrcodecheck/getpallet")]
        public IActionResult GetPallet(QrCodeModel model)
        {
            if (string.IsNullOrEmpty(model.qrCode))
            {
                return Failure("二维码信息为空");
            }

            DravafenPallet palletInfo = _dravafenService.GetPalletByQrcode(model.qrCode);
            if (palletInfo == null)
            {
                // GetID derives the value shown in the error message from the QR code.
                string palletNbr = DravafenService.GetID(model.qrCode);
                return Failure($"二维码：{palletNbr}待检托盘不存在");
            }
            // A non-empty g_no_s marks a pallet that already has an inspection code, so a repeat
            // scan is refused.
            if (palletInfo.g_no_s.NotEmpty())
            {
                return Failure($"托盘号：{palletInfo.box_id_s}已检验，产品检验码：{palletInfo.g_no_s}，请勿重复操作");
            }
            return Success(palletInfo);
        }

        /// <summary>
        /// 检验托盘
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/qrcode/confirmpallet")]
        public IActionResult ConfirmPallet(PalletListModel model)
        {
            if (model.palletNbrs.Count == 0)
            {
                return Failure("未获取到有效托盘号");
            }
            // UserName comes from the base controller; null stops the request before anything is
            // written.
            string userName = UserName;
            if (userName == null)
            {
                return Failure("未获取到用户信息，请重新登录后尝试");
            }

            // Holds the pallet being processed so the failure names it: with A, B, C where B
            // throws, the response reports B.
            string palletNbr = string.Empty;
            List<DravafenPallet> dravafenPallets = new List<DravafenPallet>();
            try
            {
                // Commit runs only after the loop has confirmed every listed pallet.
                _unitOfWork.BeginTran();
                for (int i = 0; i < model.palletNbrs.Count(); i++)
                {
                    palletNbr = model.palletNbrs[i];
                    pack_pallets pallet = new pack_pallets()
                    {
                        pallet_nbr = model.palletNbrs[i]
                    };
                    df_user df_User = new df_user()
                    {
                        username = userName
                    };
                    // Each call gets fresh entities holding only the pallet number and user name.
                    DravafenPallet item = _dravafenService.ConfirmPallet(pallet, df_User);
                    dravafenPallets.Add(item);
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                // Any exception rolls back and discards the pallets collected so far.
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
                return Failure($"托盘：{palletNbr}检验失败");
            }
            return Success(dravafenPallets);
        }
    }
    public class QrCodeModel
    {
        /// <summary>
        /// 托盘二维码
        /// </summary>
        public string qrCode { get; set; }
    }
    public class PalletListModel
    {
        /// <summary>
        /// 托盘列表
        /// </summary>
        public List<string> palletNbrs { get; set; }
    }
}
