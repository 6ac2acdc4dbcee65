/*
 * Handles pallet inspection by QR code: one action looks up a pallet awaiting inspection and
 * rejects missing or already-inspected ones, and another marks a list of pallets as passed for the
 * logged-in user. Both delegate to a DravafenService that the controller creates itself. The
 * confirm step runs its loop inside a delegate passed to _unitOfWork.InTran, whose return value
 * becomes the action result.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.Service;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Controllers.Pack {

    [ApiController]
    public class Check : BaseController {

        private ILogger<Check> _logger;

        /// <summary>
        /// Created with new in the constructor rather than taken from DI, so each controller
        /// instance gets its own.
        /// </summary>
        private DravafenService _dravafenService;

        private IUnitOfWork _unitOfWork;

        public Check(ILogger<Check> logger, IUnitOfWork unitOfWork) {
            _logger = logger;
            _dravafenService = new DravafenService();
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// 获取托盘信息
        /// </summary>
        /// <param name="model"></param>
        [HttpPost, Route("api/qrcodecheck/getpallet")]
        public IActionResult GetPallet(QrCodeModel model) {
            // A null or empty qrCode is rejected before any lookup.
            if (string.IsNullOrEmpty(model.qrCode)) {
                return Failure("二维码信息为空");
            }
            var pallet = _dravafenService.GetPalletByQrcode(model.qrCode);
            if (pallet == null) {
                // The message shows the id that DravafenService.GetID derives from the QR code,
                // not the raw scanned text.
                string code = DravafenService.GetID(model.qrCode);
                return Failure("二维码：" + code + "待检托盘不存在");
            }
            // A pallet whose g_no_s is already set is refused as already inspected, so it cannot
            // be confirmed twice.
            if (pallet.g_no_s.NotEmpty()) {
                return Failure("托盘号：" + pallet.box_id_s + "已检验，产品检验码：" + pallet.g_no_s + "，请勿重复操作");
            }
            return Success(pallet);
        }

        /// <summary>
        /// 检验通过
        /// </summary>
        /// <param name="model"></param>
        [HttpPost, Route("api/qrcode/confirmpallet")]
        public IActionResult ConfirmPallet(PalletListModel model) {
            // Only an empty list is caught here; palletNbrs itself must be non-null.
            if (model.palletNbrs.Count == 0) {
                return Failure("未获取到有效托盘号");
            }
            // UserName comes from the base controller; null means the caller could not be
            // identified.
            string username = UserName;
            if (username == null) {
                return Failure("未获取到用户信息，请重新登录后尝试");
            }
            string errorpallet = string.Empty;
            var pallets = new List<WebMes_L8.Infrastructure.Entity.Dravafen.DravafenPallet> { };
            // Each pallet number is confirmed in turn, and the pallets returned by the service are
            // collected and sent back together.
            return _unitOfWork.InTran(() => {
                for (int i = 0; i < model.palletNbrs.Count(); i++) {
                    errorpallet = model.palletNbrs[i];
                    // A fresh pack_pallets and df_user carrying only the pallet number and user
                    // name are built each iteration as ConfirmPallet's inputs.
                    var modelPallet = new pack_pallets();
                    modelPallet.pallet_nbr = model.palletNbrs[i];
                    var user = new df_user();
                    user.username = username;
                    var innerPallet = _dravafenService.ConfirmPallet(modelPallet, user);
                    pallets.Add(innerPallet);
                }
                return Success(pallets);
            });

        }
    }

    public class QrCodeModel {
        /// <summary>
        /// 二维码信息
        /// </summary>
        public string qrCode { get; set; }
    }

    public class PalletListModel {
        public List<string> palletNbrs { get; set; }
    }
}
