/*
 * Turns a pasted block of box numbers into a distinct list and then either reports which ones the
 * repository finds, or moves them all under a new batch number. Both Query and Replace use
 * ParseLotNbrs, so they split and de-duplicate input the same way. Replace checks in a fixed
 * order, returning the first failing check's message: null model, blank new batch, empty list,
 * count limit, unknown boxes, then the repository's batch-exists and type-match flags. Only when
 * all of these pass does it call UpdateOrigBatchByLotNbrs. It returns an empty string on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Interfaces.IProduce;

namespace WebMes_L8.Application.Services.Service.Report
{
    public class SubLotReplaceService : ISubLotReplaceService
    {
        private readonly ILogger<SubLotReplaceService> _logger;
        private readonly ISubLotReplaceRepository _subLotReplaceRepository;

        /// <summary>
        /// Full-width comma and semicolon are included so that lists typed with Chinese punctuation
        /// also split.
        /// </summary>
        private static readonly char[] LotSplitters = { '\r', '\n', '\t', ',', '，', ';', '；', ' ' };
        /// <summary>
        /// Checked only in Replace; Query applies no limit.
        /// </summary>
        private const int MaxLotCount = 500;
        /// <summary>
        /// Caps how many box numbers a not-found message spells out.
        /// </summary>
        private const int MaxDetailCount = 3;

        public SubLotReplaceService(
            ILogger<SubLotReplaceService> logger,
            ISubLotReplaceRepository subLotReplaceRepository)
        {
            _logger = logger;
            _subLotReplaceRepository = subLotReplaceRepository;
        }

        /// <summary>
        /// A null model or blank input returns a fresh response without calling the repository.
        /// </summary>
        public SubLotReplaceQueryModel Query(SubLotReplaceModel model)
        {
            var response = new SubLotReplaceQueryModel();
            if (model == null)
            {
                return response;
            }

            var lotNbrs = ParseLotNbrs(model.LotNbrs);
            if (lotNbrs.Count == 0)
            {
                return response;
            }

            var list = _subLotReplaceRepository.GetSubLotList(lotNbrs, null);
            response.List = list;

            // 找出未查到的箱号
            var exists = new HashSet<string>(list.Select(x => x.LotNbr), StringComparer.OrdinalIgnoreCase);
            // Matching ignores case, so an entered "ab1" counts as found when "AB1" comes back;
            // input order is kept.
            response.NotFound = lotNbrs.Where(x => !exists.Contains(x)).ToList();

            _logger.LogInformation($"子批转母批-查询：录入 {lotNbrs.Count} 个箱号，查到子批 {list.Count} 条。");
            return response;
        }

        /// <summary>
        /// rows stays 0 whenever a check fails, because the update runs last.
        /// </summary>
        public string Replace(SubLotReplaceModel model, out int rows)
        {
            rows = 0;
            if (model == null)
            {
                return Lang.First2(21593L, "参数无效");
            }

            // A null value becomes empty after trimming and is rejected just below.
            var newOrig = (model.NewOrigBatchNbr ?? "").Trim();
            if (newOrig.Length == 0)
            {
                return Lang.First2(21608L, "新托号不能为空");
            }

            var lotNbrs = ParseLotNbrs(model.LotNbrs);
            if (lotNbrs.Count == 0)
            {
                return Lang.First2(21289L, "请输入箱号");
            }

            if (lotNbrs.Count > MaxLotCount)
            {
                return Lang.First2(21609L, "单次最多 {0} 个箱号", MaxLotCount.ToString());
            }

            // 执行前二次校验（防止页面停留期间批次被拆分/状态变更）
            var verify = _subLotReplaceRepository.GetSubLotList(lotNbrs, newOrig);
            // The rows returned here carry NewBatchExists and NewBatchTypeMatch flags for newOrig,
            // which the next checks read.
            var foundLots = new HashSet<string>(verify.Select(x => x.LotNbr), StringComparer.OrdinalIgnoreCase);
            var notFound = lotNbrs.Where(x => !foundLots.Contains(x)).ToList();
            if (notFound.Count > 0)
            {
                return Lang.First2(21607L, "{0} 个箱号未找到：{1}", notFound.Count.ToString(), BuildDetails(notFound));
            }

            // One row without the flag set to exactly 1 rejects the whole request, so nothing is
            // updated.
            if (verify.Any(x => x.NewBatchExists != 1))
            {
                return Lang.First2(21610L, "托号不存在");
            }

            if (verify.Any(x => x.NewBatchTypeMatch != 1))
            {
                return Lang.First2(21596L, "物料类型异常");
            }

            rows = _subLotReplaceRepository.UpdateOrigBatchByLotNbrs(lotNbrs, newOrig, model.UserName);
            _logger.LogInformation($"子批转母批-替换：操作人 {model.UserName}，箱号 {lotNbrs.Count} 个，新托号 {newOrig}，更新 {rows} 行，已写入操作日志。");
            return string.Empty;
        }

        /// <summary>
        /// Keeps the first spelling of each value, ignoring case. For example, "A1, a1\nB2；" gives
        /// ["A1", "B2"].
        /// </summary>
        private static List<string> ParseLotNbrs(string text)
        {
            var list = new List<string>();
            if (string.IsNullOrEmpty(text))
            {
                return list;
            }

            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var parts = text.Split(LotSplitters, StringSplitOptions.RemoveEmptyEntries);
            foreach (var part in parts)
            {
                var value = part.Trim();
                // Catches parts that only become empty after Trim, such as a lone full-width
                // space, which is not a splitter.
                if (value.Length == 0)
                {
                    continue;
                }
                if (seen.Add(value))
                {
                    list.Add(value);
                }
            }
            return list;
        }

        /// <summary>
        /// With five items, this shows the first three joined by "；" plus a suffix carrying the
        /// count 5.
        /// </summary>
        private static string BuildDetails(List<string> details)
        {
            if (details == null || details.Count == 0)
            {
                return "";
            }

            var text = string.Join("；", details.Take(MaxDetailCount));
            if (details.Count > MaxDetailCount)
            {
                return text + Lang.First2(21597L, " 等 {0} 项", details.Count.ToString());
            }
            return text;
        }
    }
}
