/*
 * Creates an inspection request (a check) for a list of pallets and returns the module rows on
 * those pallets. The constructor stores the injected repositories. UpdateCheckStatePallets first
 * checks a status gate. It then validates each pallet and stages it in pallets_check_temp under
 * one GUID. Next it advances the area "1" daily counter in seq_ctrl_checknbr to build the check
 * number. It stamps that number onto the staged pallets, records the check, clears the staging
 * rows and finally queries the joined results.
 */
#region

using AutoMapper;
using Newtonsoft.Json;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Application.Services.IService.IProduce;
using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Core;
using WebMes_L8.Core.Utils;
using WebMes_L8.Core.Utils.Cache;
using WebMes_L8.Domain.ViewModels;
using WebMes_L8.Domain.ViewModels.Inspection;
using WebMes_L8.Domain.ViewModels.Produce;
using WebMes_L8.Domain.ViewModels.System;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.MES;
using WebMes_L8.Infrastructure.Entity.Read3;
using WebMes_L8.Infrastructure.ET;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.IRepository;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Repository.MES;

#endregion

namespace WebMes_L8.Application.Services.Service.Inspection
{
    public partial class QualityControlService : IQualityControlService
    {
        #region Fields

        private readonly ICheckProductIDRecordingRepository _checkPrIDRecordingRepository;

        private readonly IMapper _mapper;

        private readonly IPackPalletsInfoFinalNewsRepository _packPalletsInfoFinalNewsRepository;

        private readonly IPackPalletsRepository _packPalletsRepository;

        private readonly IPackPalletsSideRepository _packPalletsSideRepository;

        private readonly IProCispecDetailRepository _proCispecDetailRepository;

        private readonly IProCispecRepository _proCispecRepository;

        private readonly IProcessOptionSetRepository _processOptionSetRepository;

        private readonly IProCodingRuleRepository _proCodingRuleRepository;

        private readonly IProCurveRepository _proCurveRepository;

        private readonly IProductPalletRecordingRepository _productPalletRecordingRepository;
        private readonly IProductSpecRepository _productSpecRepository;

        private readonly IProEleRepository _proEleRepository;

        private readonly IProMainResourceRepository _proMainResourceRepository;

        private readonly IProModuleRepository _proModuleRepository;

        private readonly IQcVisitDetailRepository _qcVisitDetailRepository;

        /// <summary>
        /// Every query and statement in UpdateCheckStatePallets goes through this repository,
        /// including those against pack_pallets, pallets_check, pallets_check_temp and
        /// seq_ctrl_checknbr.
        /// </summary>
        private readonly IQcVisitRepository _qcVisitRepository;

        /// <summary>
        /// Supplies the single seq_ctrl_checknbr row with area_code "1" that
        /// UpdateCheckStatePallets reads before advancing the daily counter.
        /// </summary>
        private readonly ISeqCtrlChecknbrRepository _sccRepository;

        private readonly IServerHelper _serverHelper;

        private readonly ISystemSqlRepository _systemSqlRepository;

        private readonly IUserRepository _userRepository;

        private readonly IWorkOrderPalletManagementRepository _workOrderPalletManagementRepository;

        #endregion

        #region Constructors

        /// <summary>
        /// Stores each dependency unchanged with no null checks, so a null argument only fails when
        /// the member that uses it runs.
        /// </summary>
        public QualityControlService(IProductSpecRepository productSpecRepository, IQcVisitDetailRepository qcVisitDetailRepository, IQcVisitRepository qcVisitRepository, IPackPalletsSideRepository packPalletsSideRepository, ISeqCtrlChecknbrRepository sccRepository, IPackPalletsRepository packPalletsRepository, IUserRepository userRepository, IMapper mapper, IProcessOptionSetRepository processOptionSetRepository, IProductPalletRecordingRepository productPalletRecordingRepository, ICheckProductIDRecordingRepository checkPrIDRecordingRepository, IServerHelper serverHelper, IPackPalletsInfoFinalNewsRepository packPalletsInfoFinalNewsRepository, IWorkOrderPalletManagementRepository workOrderPalletManagementRepository, IProMainResourceRepository proMainResourceRepository, IProCispecRepository proCispecRepository, IProCispecDetailRepository proCispecDetailRepository, IProCurveRepository proCurveRepository, IProModuleRepository proModuleRepository, IProEleRepository proEleRepository, ISystemSqlRepository systemSqlRepository, IProCodingRuleRepository proCodingRuleRepository)
        {
            _productSpecRepository = productSpecRepository;
            _qcVisitDetailRepository = qcVisitDetailRepository;
            _qcVisitRepository = qcVisitRepository;
            _packPalletsSideRepository = packPalletsSideRepository;
            _sccRepository = sccRepository;
            _packPalletsRepository = packPalletsRepository;
            _userRepository = userRepository;
            _mapper = mapper;
            _processOptionSetRepository = processOptionSetRepository;
            _productPalletRecordingRepository = productPalletRecordingRepository;
            _checkPrIDRecordingRepository = checkPrIDRecordingRepository;
            _serverHelper = serverHelper;
            _packPalletsInfoFinalNewsRepository = packPalletsInfoFinalNewsRepository;
            _workOrderPalletManagementRepository = workOrderPalletManagementRepository;
            _proMainResourceRepository = proMainResourceRepository;
            _proCispecRepository = proCispecRepository;
            _proCispecDetailRepository = proCispecDetailRepository;
            _proCurveRepository = proCurveRepository;
            _proModuleRepository = proModuleRepository;
            _proEleRepository = proEleRepository;
            _systemSqlRepository = systemSqlRepository;
            _proCodingRuleRepository = proCodingRuleRepository;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Steps must run in this order: the temp rows tagged with the uuid are what the
        /// pack_pallets update selects, and they are deleted only after the check row is written.
        /// Each step that affects fewer than one row throws.
        /// </summary>
        public List<object> UpdateCheckStatePallets(GetCheckParam param)

        {
            // When GetOutLieStatus returns false, nothing is read or written and the call throws
            // at once.
            if (!GetOutLieStatus())
            {
                throw new Exception(Lang.KH2(130416L, "外观工序已有扫描记录，无法执行报检操作", Array.Empty<string>()));
            }

            var pallets = param.Pallets;
            // A fresh GUID tags this call's staging rows, so the later update and delete touch
            // only the pallets staged here.
            string uuid = Guid.NewGuid().ToString();
            string username = param.Operator;

            foreach (var t in pallets)
            {
                // Single quotes in the pallet number are doubled before it is placed in the
                // literal. A pallet with no pack_pallets row stops the whole request.
                var info = _qcVisitRepository.GetBySQL($"select * from mes_main.dbo.pack_pallets where pallet_nbr = '{t?.Replace("'", "''")}' ");
                if (info.Count == 0)
                {
                    throw new Exception(Lang.KH2(131179L, "查询不到托盘【{0}】信息", t));
                }

                // A pallet that already carries a check_nbr is rejected only while that check's
                // status is "W". A pallet whose earlier check has any other status is allowed
                // through and gets re-stamped later.
                if (!string.IsNullOrEmpty(info[0].check_nbr))
                {
                    var checkinfo = (_qcVisitRepository.GetBySQL($@"select * from mes_main.dbo.pallets_check where check_nbr = '{info[0].check_nbr.Replace("'", "''")}' ")).FirstOrDefault();

                    if (checkinfo.check_status == "W")
                    {
                        throw new Exception(Lang.KH2(131180L, "托盘【{0}】在未审核的报检单【{1}】中，生成报检单失败", t, info[0].check_nbr));
                    }
                }

                // The pallet is staged only after it passes both checks above.
                string sql = $"insert into mes_main.dbo.pallets_check_temp(uuid,pallet_nbr) values('{uuid}','{t?.Replace("'", "''")}')";
                if (_qcVisitRepository.ExecuteSql(sql) < 1)
                {
                    throw new Exception(Lang.KH2(131181L, "生成uuid失败"));
                }
            }

            // Builds a six-digit year-month-day code. This code is compared with the counter row's
            // date_code to decide between continuing and restarting the sequence.
            string timeStr = DateTime.Now.ToString("yy") + DateTime.Now.ToString("MM") + DateTime.Now.ToString("dd");
            var scc = _sccRepository.QuerySingle(it => it.area_code == "1");
            if (scc == null)
            {
                throw new Exception(Lang.KH2(131182L, "表seq_ctrl_checknbr中缺少配置信息"));
            }

            int currentCheckNbr;
            // Same day: the next number is seq_nbr + 1, so a stored 4 gives 5. The WHERE also
            // requires the old seq_nbr and date_code. If another call already moved the counter,
            // zero rows change and this throws instead of reusing a number.
            if (scc.date_code == timeStr)
            {
                currentCheckNbr = scc.seq_nbr + 1;
                if (_qcVisitRepository.Execute("UPDATE dbo.seq_ctrl_checknbr SET seq_nbr = " + (scc.seq_nbr + 1).ToString() + @" where area_code = '1' and seq_nbr = @seq_nbr and date_code = @date_code", new[] { _qcVisitRepository.Parameter("seq_nbr", scc.seq_nbr), _qcVisitRepository.Parameter("date_code", timeStr) }).Rows < 1)
                {
                    throw new Exception(Lang.KH2(131183L, "更新流水号失败"));
                }
            }
            else
            {
                // New day: the counter restarts at 1 and date_code becomes today. isnull lets a
                // row with a null date_code still match the inequality.
                currentCheckNbr = 1;
                if (_qcVisitRepository.Execute(@"UPDATE dbo.seq_ctrl_checknbr SET seq_nbr =1,date_code = '" + timeStr + @"'  where area_code = '1' and isnull(date_code,'') <> @date_code", new[] { _qcVisitRepository.Parameter("date_code", timeStr) }).Rows < 1)
                {
                    throw new Exception(Lang.KH2(131183L, "更新流水号失败"));
                }
            }

            // The default form is BJ1-<date>-<n>, with n not zero-padded, e.g. the fifth check of
            // a day ends in "-5".
            string checkNO = $"BJ1-{timeStr}-{currentCheckNbr}";
            // Only these two profiles override the default. Any other profile keeps the BJ1 form.
            switch (Config.Profile)
            {
                case CfgFileProfile.晶旭:
                    checkNO = $"LFJX-{timeStr}-{currentCheckNbr}";
                    break;
                case CfgFileProfile.seg:
                    // This form appends the first pallet number. With the counter at 5 and first
                    // pallet P1, it yields <date>-5-P1.
                    checkNO = $"{timeStr}-{currentCheckNbr}-{pallets.FirstOrDefault()}";
                    break;
            }

            // Updates every pallet staged under this uuid. An empty pallet list stages nothing, so
            // this affects zero rows and throws before any check row is written.
            if (_qcVisitRepository.ExecuteSql(@"UPDATE dbo.pack_pallets  SET check_nbr='" + checkNO.Replace("'", "''") + @"'  WHERE pallet_nbr IN ( SELECT pallet_nbr FROM dbo.pallets_check_temp WHERE uuid='" + uuid + @"')") < 1)
            {
                throw new Exception(Lang.KH2(131184L, "更新托盘报检单号信息失败"));
            }

            // Writes the check header with the operator name (quotes doubled) and the database
            // server's current time.
            if (_qcVisitRepository.ExecuteSql("INSERT INTO dbo.pallets_check(check_nbr,operator,create_date) VALUES('" + checkNO.Replace("'", "''") + @"','" + username?.Replace("'", "''") + @"',GETDATE())") < 1)
            {
                throw new Exception(Lang.KH2(131185L, "记录报检单失败"));
            }

            // 删除临时表中的数据
            if (_qcVisitRepository.ExecuteSql(@"DELETE FROM dbo.pallets_check_temp WHERE uuid = '" + uuid + @"'") < 1)
            {
                // Zero deleted rows also throws, although the pallets and the check row have
                // already been written by this point.
                throw new Exception(Lang.KH2(131186L, "删除临时表数据失败"));
            }

            if (string.IsNullOrEmpty(checkNO))
            {
                throw new Exception(Lang.KH2(131187L, "生成报检单号失败"));
            }

            // Joins each pallet to its assembly_status modules and, through a left join, to its
            // status description. A pallet with no modules therefore contributes no rows.
            string sqlresult = @"select b.serial_nbr,b.workorder,b.power_grade,b.current_grade,b.exterior_grade,b.el_grade,a.pallet_nbr,a.product_code,a.end_time,a.check_nbr,c.pallet_status_desc
                    from mes_main.dbo.pack_pallets a
                    inner join mes_main.dbo.assembly_status b  on a.pallet_nbr=b.pallet_nbr
                    left join mes_main.dbo.df_pallet_status c on a.pallet_status=c.pallet_status
                    where a.pallet_nbr in ( '" + string.Join("', '", pallets.Select(p => p?.Replace("'", "''"))) + "' )";

            // Returns one row per module found on the requested pallets, each carrying the newly
            // assigned check_nbr.
            return _qcVisitRepository.GetBySQL(sqlresult);
        }
        #endregion



    }
}
