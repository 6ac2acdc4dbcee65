using System;
using System.Collections.Generic;
using System.Linq;
using Apewer;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPack;

namespace WebMes_L8.Application.Services.Service
{
    /// <summary>
    /// Pallet lookup, status change and ERP stock-in for the warehouse side. The stock-in goes through the WMS
    /// (Config.WmsApiUrl, application WhOpen), which hands it on to the ERP; the pallets are marked stocked in only
    /// after the WMS has answered "ok".
    /// </summary>
    public class WmsService : IWmsService
    {
        private readonly ILogger<WmsService> _logger;
        private readonly IPackPalletsRepository _packPalletsRepository;

        public WmsService(ILogger<WmsService> logger, IPackPalletsRepository packPalletsRepository)
        {
            _logger = logger;
            _packPalletsRepository = packPalletsRepository;
        }

        public pack_pallets[] GetPallet(string[] pallet_nbr)
        {
            var nbrs = (pallet_nbr ?? new string[0]).Where(x => !string.IsNullOrEmpty(x)).ToArray();
            if (nbrs.Length < 1) return new pack_pallets[0];
            return _packPalletsRepository.GetPackPalletByNbr(nbrs).ToArray();
        }

        /// <summary>
        /// Withdraws the ERP approval of a stocked-in pallet: it goes back to sealed, and the change is logged with
        /// the old status. Returns an empty string on success.
        /// </summary>
        public string ChangePalletStauts(string userName, string pallet_nbr)
        {
            var pallet = GetPallet(new[] { pallet_nbr }).FirstOrDefault();
            if (pallet == null) return Lang.KH2(60128, "托盘号【{0}】不存在", pallet_nbr);
            if (pallet.pallet_status != (byte)PalletStatusEnum.已入库) return Lang.KH2(130289, "托盘【{0}】状态更新失败", pallet_nbr);
            _packPalletsRepository.UpdatePalletStatus(new[] { pallet_nbr }, (int)PalletStatusEnum.已封箱);
            _packPalletsRepository.Insert(new ERPUnapprovalLog
            {
                pallet_nbr = pallet_nbr,
                time_stamp = DateTime.Now.Stamp(),
                user_name = userName,
                old_status = pallet.pallet_status
            }, true);
            return "";
        }

        public List<ERPUnapprovalLog> GetUnapprovalLog()
        {
            return _packPalletsRepository.Query<ERPUnapprovalLog>("select * from mes_main.dbo.erp_unapproval_log order by time_stamp desc").ToList();
        }

        /// <summary>
        /// Stocks sealed pallets (pallet_nbr: one or more numbers, comma separated) into the ERP warehouse and
        /// location through the WMS, then marks them stocked in by the user. Throws with the reason when a pallet is
        /// unknown or not sealed, or when the WMS refuses.
        /// </summary>
        public pack_pallets[] CallErpStockIn(string userName, string pallet_nbr, string erpStock, string erpLocation, string erpSalesman, string type, string lotno)
        {
            var nbrs = (pallet_nbr ?? "").Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).Distinct().ToArray();
            if (nbrs.Length < 1) throw new Exception(Lang.KH2(60128, "托盘号【{0}】不存在", pallet_nbr));
            var pallets = GetPallet(nbrs);
            foreach (var nbr in nbrs)
            {
                var pallet = pallets.FirstOrDefault(x => x.pallet_nbr == nbr);
                if (pallet == null || pallet.pallet_status != (byte)PalletStatusEnum.已封箱)
                    throw new Exception(Lang.KH2(130374, "托盘号【{0}】不存在或者不是封箱状态", nbr));
            }

            var client = new One.ApiClient(Config.WmsApiUrl);
            var response = client.Post("WhOpen", "ErpStockIn", new
            {
                profile = Config.Profile,
                pallets = nbrs,
                stock = erpStock,
                location = erpLocation,
                salesman = erpSalesman,
                type = type,
                lotno = lotno,
                userName = userName
            });
            if (response.Status != "ok")
            {
                _logger.LogError($"ErpStockIn {pallet_nbr}: {response.Status} {response.Message}");
                throw new Exception(response.Message.IsEmpty() ? response.Status : response.Message);
            }

            var parameters = new List<global::System.Data.IDataParameter>
            {
                _packPalletsRepository.Parameter("@status", (int)PalletStatusEnum.已入库),
                _packPalletsRepository.Parameter("@operator", userName),
                _packPalletsRepository.Parameter("@location", erpStock + "/" + erpLocation),
                _packPalletsRepository.Parameter("@time", DateTime.Now)
            };
            var names = nbrs.Select((x, i) => { parameters.Add(_packPalletsRepository.Parameter("@p" + i, x)); return "@p" + i; });
            var execute = _packPalletsRepository.Execute("update mes_main.dbo.pack_pallets set pallet_status = @status, stock_in_operator = @operator, stock_in_location = @location, WarehousTime = @time where pallet_nbr in (" + string.Join(",", names) + ")", parameters);
            if (!execute.Success) throw new Exception(execute.Message);
            return GetPallet(nbrs);
        }
    }
}
