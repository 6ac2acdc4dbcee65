/*
 * Builds a component production report and looks up EL and IV test records. GetMakingProduct
 * validates the request, gathers station-pass detail rows from one or more repository queries
 * chosen by process code, and counts them per area, process, shift and class. GetELInfor and
 * GetELInforMultiple pick a SQL builder by barcode type and list mode, run the SQL text through
 * the assembly status repository, and map the rows to ELData. For the el_previous source they then
 * keep one earlier visit per serial. The static builders such as GetSerials splice filter values
 * into SQL after doubling single quotes with SqlText and SqlTextList.
 */
using Apewer;


using FluentValidation.Results;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Utils;

namespace WebMes_L8.Application.Services.Service.Report
{
    public partial class ComponentProductionReportService : IComponentProductionReportService
    {
        #region 构造
        /// <summary>
        /// All dependencies arrive through the constructor and are only assigned there, so each
        /// field holds whatever instance the container supplies for the lifetime of this service.
        /// </summary>
        private readonly ILogger<ComponentProductionReportService> _logger;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IOemAssembliesRepository _ioemAssembliesRepository;
        /// <summary>
        /// Supplies every detail list that GetMakingProduct merges: the general check-in rows plus
        /// the IV, EL and packing rows.
        /// </summary>
        private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;
        /// <summary>
        /// Runs the raw SQL strings produced by the static builders below and returns the rows as a
        /// list of objects, which the EL methods convert to ELData.
        /// </summary>
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IOemAssemblyControlRepository _oemAssemblyControlRepository;
        private readonly IValidPlantRepository _validPlantRepository;
        private readonly IElHistControlRepository _elHistControlRepository;
        private readonly IOemAssemblyStatusRepository _oemAssemblyStatusRepository;
        private readonly IOemAssembly2Repository _oemAssembly2Repository;
        private readonly IIvRepository _ivRepository;
        private readonly IOemPalletsRepository _oemPalletsRepository;
        private readonly IDfSourceRepository _dfSourceRepository;
        private readonly ICellDefectDetailRepository _cellDefectDetailRepository;
        private readonly IConfigWorkStationRepository _configWorkStationRepository;
        private readonly IELTestDataService _ielTestDataService;
        public ComponentProductionReportService
            (ILogger<ComponentProductionReportService> logger
            , IUnitOfWork unitOfWork
            , IOemAssembliesRepository ioemAssembliesRepository
            , IAssemblyStatusRepository assemblyStatusRepository
            , ITraceWorkstationVisitRepository traceWorkstationVisitRepository
            , IOemAssemblyControlRepository oemAssemblyControlRepository
            , IValidPlantRepository validPlantRepository
            , IOemAssemblyStatusRepository oemAssemblyStatusRepository
            , IOemAssembly2Repository oemAssembly2Repository
            , IIvRepository ivRepository
            , IOemPalletsRepository oemPalletsRepository
            , IElHistControlRepository elHistControlRepository
            , IDfSourceRepository dfSourceRepository
            , ICellDefectDetailRepository cellDefectDetailRepository
            , IConfigWorkStationRepository configWorkStationRepository
            , IELTestDataService eLTestDataService
            )
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _ioemAssembliesRepository = ioemAssembliesRepository;
            _assemblyStatusRepository = assemblyStatusRepository;
            _traceWorkstationVisitRepository = traceWorkstationVisitRepository;
            _oemAssemblyControlRepository = oemAssemblyControlRepository;
            _validPlantRepository = validPlantRepository;
            _oemAssemblyStatusRepository = oemAssemblyStatusRepository;
            _oemAssembly2Repository = oemAssembly2Repository;
            _ivRepository = ivRepository;
            _oemPalletsRepository = oemPalletsRepository;
            _elHistControlRepository = elHistControlRepository;
            _dfSourceRepository = dfSourceRepository;
            _cellDefectDetailRepository = cellDefectDetailRepository;
            _configWorkStationRepository = configWorkStationRepository;
            _ielTestDataService = eLTestDataService;

        }
        #endregion


        /// <summary>
        /// Returns an empty string on success and an error message otherwise, with the data in the
        /// out parameter. Detail rows from the selected sources are merged into result.DetailList,
        /// and their grouped counts go into result.ShowList.
        /// </summary>
        public string GetMakingProduct(MakingProductModel model, out MakingProductReturnModel result)
        {
            var response = "";
            // The out value is created before validation, so callers always get a non-null object,
            // even when an error message is returned.
            result = new MakingProductReturnModel();
            var validator = new MakingProductValidator();
            var validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                // Only the first validation error is reported. Any further failures are dropped.
                return validationResult.Errors[0].ErrorMessage;
            }
            try
            {
                var detailList = new List<MakingProductDetailModel>();
                // Any code outside the four special ones takes the general check-in query,
                // including the empty string. A null code also takes this branch and matches none
                // of the equality checks below. An empty code therefore queries all four sources.
                if (!new[] { "IV", "QEL", "HEL", "P100" }.Contains(model.ProcessCode))
                {
                    var checkinList = _traceWorkstationVisitRepository.GetMakingProductReportDetail(model);
                    // Each selected source must return at least one row. One empty source aborts
                    // the whole report with its own message, even if other sources already added
                    // rows.
                    if (!checkinList.Any())
                    {
                        return "过站数据获取失败";
                    }
                    detailList.AddRange(checkinList);
                }

                // The empty code means "all processes", so it also pulls IV, EL and packing rows
                // in addition to the check-in rows added above.
                if (model.ProcessCode == "" || model.ProcessCode == "IV")
                {

                    var ivList = _traceWorkstationVisitRepository.GetIvReportDetail(model);
                    if (!ivList.Any())
                    {
                        return "iv过站数据获取失败";
                    }

                    detailList.AddRange(ivList);
                }

                // QEL and HEL share one EL query. The model is passed through, and
                // GetElReportDetail uses whatever code it carries.
                if (model.ProcessCode == "" || model.ProcessCode == "QEL" || model.ProcessCode == "HEL")
                {
                    var elList = _traceWorkstationVisitRepository.GetElReportDetail(model);
                    if (!elList.Any())
                    {
                        return "el过站数据获取失败";
                    }

                    detailList.AddRange(elList);
                }

                if (model.ProcessCode == "" || model.ProcessCode == "P100")
                {
                    var packList = _traceWorkstationVisitRepository.GetPackReportDetail(model);
                    if (!packList.Any())
                    {
                        return "包装过站数据获取失败";
                    }

                    detailList.AddRange(packList);
                }


                // DetailList is set before grouping, so if grouping throws, the caller still sees
                // the detail rows alongside the error message.
                result.DetailList = detailList;

                // ProcessQty counts rows, not distinct serials. For example, three detail rows in
                // the same area, process, shift and class give 3, even if two of them share a
                // serial number.
                var uiList = detailList
                .GroupBy(it => new { it.AreaName, it.ProcessName, it.ShiftName, it.ClassName })
                .Select(it => new
                {
                    it.Key.AreaName,
                    it.Key.ProcessName,
                    it.Key.ShiftName,
                    it.Key.ClassName,
                    ProcessQty = it.Select(x => x.SerialNbr).Count()
                })
                .ToList();



                var showData = new List<object>();
                // The anonymous group objects are copied into a List<object> because ShowList is
                // typed as a list of objects.
                uiList.ForEach(item =>
                {
                    showData.Add(item);

                });
                result.ShowList = showData;
            }
            catch (Exception ex)
            {
                // Any exception is logged with its stack trace and turned into a fixed message, so
                // callers never see the exception itself.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return "执行异常";
            }

            return response;
        }

        /// <summary>
        /// 获取el信息
        /// </summary>
        /// <param name="elType"></param>
        /// <param name="elSource"></param>
        /// <param name="isList"></param>
        /// <param name="inputSerials"></param>
        /// <param name="barcodeType"></param>
        /// <param name="isDelegate"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public ELData[] GetELInfor(string elType, string elSource, bool isList, string inputSerials, string barcodeType, bool isDelegate, string startTime, string endTime, string wksId)
        {
            // The caller's source is kept because el_previous is not a table: it is normalised to
            // el_hist for the query, and the original value then triggers the post-processing at
            // the end.
            string originSource = elSource;
            if (elSource != "el" && elSource != "el_hist")
            { elSource = "el_hist"; }
            string query = string.Empty;
            // List mode handles only SERIAL, PALLET and WO. The other barcode types are handled
            // only when isList is false. An unmatched type leaves the query empty.
            if (isList)
            {

                if (barcodeType == "SERIAL")
                {
                    // elType is passed by ref so the builder can rewrite it. GetSerials changes
                    // BZHEL to HEL after embedding BZHEL in its SQL.
                    query = GetSerials(isDelegate, inputSerials, elSource, startTime, endTime, wksId, ref elType);
                }
                else if (barcodeType == "PALLET")
                {
                    query = GetPallet(isDelegate, inputSerials, elSource, startTime, endTime, wksId, ref elType);
                }
                else if (barcodeType == "WO")
                {
                    query = GetWorkorder(isDelegate, inputSerials, elSource, startTime, endTime, wksId, ref elType);
                }
            }
            else
            {
                if (barcodeType == "SERIAL")
                {
                    query = GetSerialAlone(isDelegate, inputSerials, elSource, elType, startTime, endTime, wksId);
                }
                else if (barcodeType == "PALLET")
                {
                    query = GetPalletAlone(isDelegate, inputSerials, elSource, elType, startTime, endTime, wksId);
                }
                else if (barcodeType == "WO")
                {
                    query = GetWorkorderAlone(isDelegate, inputSerials, elSource, elType, startTime, endTime, wksId);
                }
                else if (barcodeType == "CONTAINER")
                {
                    query = GetContainerAlone(inputSerials, elSource, elType, startTime, endTime, wksId);
                }
                else if (barcodeType == "WMSCONTAINER")
                {
                    query = GetWMSContainerAlone(inputSerials, elSource, elType, startTime, endTime, wksId);
                }
                else if (barcodeType == "CHKNBR")
                {
                    query = GetChknbrAlone(isDelegate, inputSerials, elSource, elType, startTime, endTime, wksId);
                }
            }
            // With an empty query the method returns an empty array without touching the
            // repository.
            var data = new ELData[0];
            if (query.NotEmpty())
            {
                // The repository rows are serialised to JSON and read back as ELData, so columns
                // bind to properties by their names, such as serial_nbr and el_grade.
                data = Json.From((IList)_assemblyStatusRepository.GetBySQL(query)).Array<ELData>();
            }

            // For el_previous, each serial keeps the row at index Count-2 of its group, which is
            // the second-to-last row. With the el_hist query from GetSerials, ordered by serial
            // then visit date ascending, rows A, B, C give B, the visit before the latest. A
            // serial with one row keeps that row.
            if (originSource == "el_previous")
            {
                var dataGroup = data.GroupList(x => x.serial_nbr);
                var dataList = new List<ELData>();
                foreach (var key in dataGroup.Keys)
                {
                    var list = dataGroup[key];
                    if (list.Count == 1)
                    {
                        dataList.Add(list[0]);
                    }
                    else if (list.Count > 1)
                    {
                        dataList.Add(list[list.Count - 2]);
                    }
                }
                data = dataList.ToArray();
            }
            return data;
        }

        /// <summary>
        /// 获取多工序el信息
        /// </summary>
        /// <param name="elType"></param>
        /// <param name="elSource"></param>
        /// <param name="isList"></param>
        /// <param name="inputSerials"></param>
        /// <param name="barcodeType"></param>
        /// <param name="isDelegate"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="wksId"></param>
        /// <param name="matchPrefix"></param>
        /// <returns></returns>
        public ELData[] GetELInforMultiple(string[] elType, string elSource, bool isList, string inputSerials, string barcodeType, bool isDelegate, string startTime, string endTime, string wksId, bool matchPrefix)
        {
            // Same flow as GetELInfor, but it takes several EL process codes and forwards
            // matchPrefix to the pallet builder in single mode.
            string originSource = elSource;
            if (elSource != "el" && elSource != "el_hist")
            { elSource = "el_hist"; }
            string query = string.Empty;

            if (isList)
            {

                if (barcodeType == "SERIAL")
                {
                    // The elType array is passed by ref like the single-code version, although
                    // GetSerialsMultiple leaves it unchanged.
                    query = GetSerialsMultiple(isDelegate, inputSerials, elSource, startTime, endTime, wksId, ref elType);
                }
                else if (barcodeType == "PALLET")
                {
                    query = GetPalletMultiple(isDelegate, inputSerials, elSource, startTime, endTime, wksId, ref elType);
                }
                else if (barcodeType == "WO")
                {
                    query = GetWorkorderMultiple(isDelegate, inputSerials, elSource, startTime, endTime, wksId, ref elType);
                }
            }
            else
            {
                if (barcodeType == "SERIAL")
                {
                    query = GetSerialAloneMultiple(isDelegate, inputSerials, elSource, elType, startTime, endTime, wksId);
                }
                else if (barcodeType == "PALLET")
                {
                    query = GetPalletAloneMultiple(isDelegate, inputSerials, elSource, elType, startTime, endTime, wksId, matchPrefix);
                }
                else if (barcodeType == "WO")
                {
                    query = GetWorkorderAloneMultiple(isDelegate, inputSerials, elSource, elType, startTime, endTime, wksId);
                }
                else if (barcodeType == "CONTAINER")
                {
                    query = GetContainerAloneMultiple(inputSerials, elSource, elType, startTime, endTime, wksId);
                }
                else if (barcodeType == "WMSCONTAINER")
                {
                    query = GetWMSContainerAloneMultiple(inputSerials, elSource, elType, startTime, endTime, wksId);
                }
                else if (barcodeType == "CHKNBR")
                {
                    query = GetChknbrAloneMultiple(isDelegate, inputSerials, elSource, elType, startTime, endTime, wksId);
                }
            }
            var data = new ELData[0];
            if (query.NotEmpty())
            {
                data = Json.From((IList)_assemblyStatusRepository.GetBySQL(query)).Array<ELData>();
            }

            // Same next-to-latest selection as in GetELInfor: a serial with rows A, B, C keeps B,
            // and one with a single row keeps it.
            if (originSource == "el_previous")
            {
                var dataGroup = data.GroupList(x => x.serial_nbr);
                var dataList = new List<ELData>();
                foreach (var key in dataGroup.Keys)
                {
                    var list = dataGroup[key];
                    if (list.Count == 1)
                    {
                        dataList.Add(list[0]);
                    }
                    else if (list.Count > 1)
                    {
                        dataList.Add(list[list.Count - 2]);
                    }
                }
                data = dataList.ToArray();
            }
            return data;
        }


        /// <summary>
        /// 获取IV测试信
        /// </summary>
        /// <param name="isList"></param>
        /// <param name="inputSerials"></param>
        /// <param name="barcodeType"></param>
        /// <param name="isDelegate"></param>
        /// <param name="isIVMore"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="elType"></param>
        /// <returns></returns>
        public List<object> GetIVInfo(bool isList, string inputSerials, string barcodeType, bool isDelegate, bool isIVMore, string startTime, string endTime, string elType)
        {
            // Stays an empty list when the barcode type matches none of the branches, or when the
            // builder returns an empty string.
            var returnlist = new List<object>();
            string query = string.Empty;
            if (barcodeType == "SERIAL")
            {
                query = GetSerialIV(isDelegate, inputSerials, isList, isIVMore);
            }
            else if (barcodeType == "PALLET")
            {
                // PALLET and WO share GetPalletIV. barcodeType is passed on so that it can tell
                // them apart, and prefix matching is off for both here.
                query = GetPalletIV(isDelegate, inputSerials, isList, barcodeType, isIVMore, false);
            }
            else if (barcodeType == "WO")
            {
                query = GetPalletIV(isDelegate, inputSerials, isList, barcodeType, isIVMore, false);
            }
            else if (barcodeType == "CONTAINER")
            {
                query = GetContainerIV(isDelegate, inputSerials, isList, isIVMore);
            }
            else if (barcodeType == "WMSCONTAINER")
            {
                query = GetWMSContainerIV(isDelegate, inputSerials, isList, isIVMore);
            }
            else if (barcodeType == "CHKNBR")
            {
                query = GetChknberIV(isDelegate, inputSerials, isList, isIVMore);
            }
            if (!string.IsNullOrEmpty(query))
            {
                returnlist = _assemblyStatusRepository.GetBySQL(query);
            }
            return returnlist;
        }

        /// <summary>
        /// 获取IV测试信息多个条形码
        /// </summary>
        /// <param name="isList"></param>
        /// <param name="inputSerials"></param>
        /// <param name="barcodeType"></param>
        /// <param name="isDelegate"></param>
        /// <param name="isIVMore"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="elType"></param>
        /// <param name="matchPrefix"></param>
        /// <returns></returns>
        public List<object> GetIVInfoMultiple(bool isList, string inputSerials, string barcodeType, bool isDelegate, bool isIVMore, string startTime, string endTime, string[] elType, bool matchPrefix)
        {
            // Unlike GetIVInfo, a PALLET lookup here forwards matchPrefix to the builder. WO still
            // passes false.
            var returnlist = new List<object>();
            string query = string.Empty;
            if (barcodeType == "SERIAL")
            {
                query = GetSerialIV(isDelegate, inputSerials, isList, isIVMore);
            }
            else if (barcodeType == "PALLET")
            {
                query = GetPalletIV(isDelegate, inputSerials, isList, barcodeType, isIVMore, matchPrefix);
            }
            else if (barcodeType == "WO")
            {
                query = GetPalletIV(isDelegate, inputSerials, isList, barcodeType, isIVMore, false);
            }
            else if (barcodeType == "CONTAINER")
            {
                query = GetContainerIV(isDelegate, inputSerials, isList, isIVMore);
            }
            else if (barcodeType == "WMSCONTAINER")
            {
                query = GetWMSContainerIV(isDelegate, inputSerials, isList, isIVMore);
            }
            else if (barcodeType == "CHKNBR")
            {
                query = GetChknberIV(isDelegate, inputSerials, isList, isIVMore);
            }
            if (!string.IsNullOrEmpty(query))
            {
                returnlist = _assemblyStatusRepository.GetBySQL(query);

                // Regroups the rows so that rows with the same pallet_nbr are next to each other.
                // Groups follow the order of each pallet's first appearance: rows P1, P2, P1
                // become P1, P1, P2. Each row object must expose pallet_nbr at runtime, because it
                // is read through dynamic.
                returnlist = returnlist.GroupBy<object, object>(x => ((dynamic)x).pallet_nbr).SelectMany(g => g).ToList();

            }
            return returnlist;
        }



        /// <summary>
        /// 按条码获取
        /// </summary>
        /// <param name="isDelegate"></param>
        /// <param name="inputSerials"></param>
        /// <param name="elSource"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public static string GetSerials(bool isDelegate, string inputSerials, string elSource, string startTime, string endTime, string wksId, ref string elType)
        {
            // serialwhere filters EL rows by serial, visit time and workstation. assemblywhere
            // carries only the serial filter and is used solely in the pallet lookup of the el
            // branch.
            string query = string.Empty;
            string serialwhere = string.Empty;
            string assemblywhere = string.Empty;
            // With no serials, no time and no workstation there is nothing to filter on, so an
            // empty query is returned and the caller skips the database.
            if (string.IsNullOrEmpty(inputSerials) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputSerials))
            {
                // inputSerials is expected to be quoted values separated by "','". The outer
                // quotes here complete the IN list: S1', 'S2 becomes in('S1','S2').
                serialwhere = "and a.serial_nbr in('" + SqlTextList(inputSerials) + "')";
                assemblywhere = "and a.serial_nbr in('" + SqlTextList(inputSerials) + "')";
            }

            // The time filter is added only when both ends are given, as a half-open range: start
            // is included, end is excluded. A single bound is ignored.
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                serialwhere = serialwhere + " and a.wks_visit_date >='" + SqlText(startTime) + "' and a.wks_visit_date < '" + SqlText(endTime) + "'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                serialwhere = serialwhere + "and a.wks_id = '" + SqlText(wksId) + "'";

            }
            if (isDelegate)
            {
                // Starts from oem_assemblies, so assemblies with no EL row of this type still
                // appear with null EL columns. The container column is a literal empty string, and
                // only the latest visit per serial is kept.
                query = @"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                                        FROM(
                                        	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,
                                        	ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                        	FROM mes_main.dbo.oem_assemblies b 
                                        	left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code='" + SqlText(elType) + @"'
                                        	left join mes_main.dbo.oem_pallets c on b.pallet_nbr=c.pallet_nbr where  1=1  " + serialwhere + "  )A WHERE A.rownums=1";
            }
            else
            {
                // From the el table, takes the latest visit per serial for the process code, then
                // attaches pallet and container through assembly_status and pack_pallets, filtered
                // only by serial.
                if (elSource.ToLower() == "el" && elType != "BZHEL")
                {
                    query = @"SELECT A.serial_nbr,A.wks_id,A.wks_visit_date,A.el_grade,A.process_code,A.el_path,A.pallet_nbr,container_nbr
                            FROM( select a.*, d.pallet_nbr,d.container_nbr from ( select a.* from ( SELECT a.serial_nbr,a.wks_id,a.wks_visit_date,
                            a.el_grade,a.process_code,a.el_path,ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
			                FROM mes_level2_iface.dbo.el a 
			                where 1=1 " + serialwhere + @" and a.process_code = '" + SqlText(elType) + @"') a WHERE a.rownums=1 ) a LEFT JOIN ( select a.serial_nbr, b.pallet_nbr, b.container_nbr from mes_main.dbo.assembly_status a left join mes_main.dbo.pack_pallets b on a.pallet_nbr = b.pallet_nbr where 1=1 " + assemblywhere + @")d  ON d.serial_nbr = a.serial_nbr )A";
                }
                else if (elSource.ToLower() == "el" && elType == "BZHEL")
                {
                    // BZHEL is read from el_hist even though the source is el, and only the latest
                    // visit per serial is kept.
                    query = @"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                                      FROM(
	                                      SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,
	                                      ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
	                                      FROM mes_level2_iface.dbo.el_hist a
	                                      left join  mes_main.dbo.assembly_status b  on a.serial_nbr=b.serial_nbr	                   
	                                      left join  mes_main.dbo.pack_pallets c  on b.pallet_nbr=c.pallet_nbr
	                                      where 1=1  " + serialwhere + @"  and a.process_code='" + SqlText(elType) + @"'
                                      )A
                                      WHERE A.rownums=1";
                    // Reassigned after the SQL is built, so the query still filters on BZHEL,
                    // while the caller sees HEL through the ref parameter.
                    elType = "HEL";
                }
                else
                if (elSource.ToLower() == "el_hist")
                {
                    // No rownums filter here: every matching visit is returned, sorted by serial
                    // and then visit date ascending, which GetELInfor relies on for el_previous.
                    // Any source other than el or el_hist leaves the query empty.
                    query = @"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                                    FROM(
                                    	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,
                                    	ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                    	FROM  mes_level2_iface.dbo.el_hist a 
                                    	left join mes_main.dbo.assembly_status b  on a.serial_nbr=b.serial_nbr
                                    	left join mes_main.dbo.pack_pallets c on b.pallet_nbr=c.pallet_nbr
                                    	where  1=1  " + serialwhere + @"  and a.process_code='" + SqlText(elType) + @"'  )A
                                    ORDER BY A.serial_nbr, A.wks_visit_date";
                }
            }

            return query;
        }

        /// <summary>
        /// 按条码获取
        /// </summary>
        /// <param name="isDelegate"></param>
        /// <param name="inputSerials"></param>
        /// <param name="elSource"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public static string GetSerialsMultiple(bool isDelegate, string inputSerials, string elSource, string startTime, string endTime, string wksId, ref string[] elType)
        {
            // Same filters and empty-input rule as GetSerials, but the process-code test becomes
            // an IN list built from the elType array.
            string query = string.Empty;
            string serialwhere = string.Empty;
            string assemblywhere = string.Empty;
            if (string.IsNullOrEmpty(inputSerials) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputSerials))
            {
                serialwhere = "and a.serial_nbr in('" + SqlTextList(inputSerials) + "')";
                assemblywhere = "and a.serial_nbr in('" + SqlTextList(inputSerials) + "')";
            }

            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                serialwhere = serialwhere + " and a.wks_visit_date >='" + SqlText(startTime) + "' and a.wks_visit_date < '" + SqlText(endTime) + "'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                serialwhere = serialwhere + "and a.wks_id = '" + SqlText(wksId) + "'";

            }

            // Each code is quote-escaped and joined, so { "QEL", "HEL" } becomes QEL','HEL and,
            // inside the surrounding quotes, in ('QEL','HEL'). An empty array yields in (''),
            // which matches only an empty code.
            var elTypes = string.Join("','", elType.Select(SqlText));
            if (isDelegate)
            {
                // Partitions by serial only, so across all requested codes a single latest row per
                // serial survives.
                query = @"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                                        FROM(
                                        	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,
                                        	ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                        	FROM mes_main.dbo.oem_assemblies b 
                                        	left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code in ('" + elTypes + @"')
                                        	left join mes_main.dbo.oem_pallets c on b.pallet_nbr=c.pallet_nbr where  1=1  " + serialwhere + "  )A WHERE A.rownums=1";
            }
            else
            {
                if (elSource.ToLower() == "el" )
                {
                    // Partitions by process code and serial, so each serial gets its latest row
                    // for every requested code. For example, QEL and HEL give up to two rows per
                    // serial.
                    query = @"SELECT A.serial_nbr,A.wks_id,A.wks_visit_date,A.el_grade,A.process_code,A.el_path,A.pallet_nbr,container_nbr
                            FROM( select a.*, d.pallet_nbr,d.container_nbr from ( select a.* from ( SELECT a.serial_nbr,a.wks_id,a.wks_visit_date,
                            a.el_grade,a.process_code,a.el_path,ROW_NUMBER() OVER(PARTITION BY a.process_code,a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
			                FROM mes_level2_iface.dbo.el a 
			                where 1=1 " + serialwhere + @" and a.process_code in ('" + elTypes + @"')) a WHERE a.rownums=1 ) a LEFT JOIN ( select a.serial_nbr, b.pallet_nbr, b.container_nbr from mes_main.dbo.assembly_status a left join mes_main.dbo.pack_pallets b on a.pallet_nbr = b.pallet_nbr where 1=1 " + assemblywhere + @")d  ON d.serial_nbr = a.serial_nbr )A";
                }
            
                else
                if (elSource.ToLower() == "el_hist")
                {
                    // Returns every matching visit across the requested codes, sorted by serial
                    // then date ascending. Unlike GetSerials, the serial number is taken from the
                    // EL row itself, and there is no BZHEL special case here.
                    query = @"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                                    FROM(
                                    	SELECT a.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,
                                    	ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                    	FROM  mes_level2_iface.dbo.el_hist a 
                                    	left join mes_main.dbo.assembly_status b  on a.serial_nbr=b.serial_nbr
                                    	left join mes_main.dbo.pack_pallets c on b.pallet_nbr=c.pallet_nbr
                                    	where  1=1  " + serialwhere + @"  and a.process_code in ('" + elTypes + @"')  )A
                                    ORDER BY A.serial_nbr, A.wks_visit_date";
                }
            }

            return query;
        }

        /// <summary>
        /// Doubles each single quote so that a value stays inside its SQL string literal, e.g.
        /// O'Neil becomes O''Neil. A null value stays null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Splits on a quote, comma and quote with optional spaces, escapes each piece, and rejoins
        /// the pieces with "','". For example, A', 'B gives A','B. Input without that separator
        /// stays a single item, even if it contains plain commas.
        /// </summary>
        private static string SqlTextList(string value)
        {
            return value == null ? null : string.Join("','", global::System.Text.RegularExpressions.Regex.Split(value, @"'\s*,\s*'").Select(SqlText));
        }
    }
}
