/*
 * Builds a production report for the module line and looks up EL image and IV test rows.
 * GetMakingProduct validates the request, gathers station-pass detail rows from the trace
 * workstation repository according to the process code, and groups them into counts per area,
 * process, shift and team. The EL and IV lookups pick a static SQL builder by barcode type and by
 * list or single mode, run the resulting text through the assembly status repository's GetBySQL,
 * and reshape the rows. A builder returns an empty string when there is nothing to filter on, and
 * the caller then skips the query. EscapeSqlLiteral and EscapeSqlList double single quotes in the
 * values spliced into that text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Application.Services.IService.ISystem;
using ICSharpCode.SharpZipLib.GZip;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using Apewer;
using One;

namespace WebMes_L8.Application.Services.Service.Report
{
    public partial class ComponentProductionReportService : IComponentProductionReportService
    {
        /// <summary>
        /// Repositories are injected once and shared by every call. In this class GetMakingProduct
        /// reads through _traceWorkstationVisitRepository, and the EL and IV lookups send raw SQL
        /// through _assemblyStatusRepository.GetBySQL.
        /// </summary>
        private readonly ILogger<ComponentProductionReportService> _logger;
        private readonly IOemAssembliesRepository _ioemAssembliesRepository;
        private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;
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
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// Stores each dependency exactly as received; no query runs here.
        /// </summary>
        public ComponentProductionReportService(ILogger<ComponentProductionReportService> logger, IUnitOfWork unitOfWork,
            IOemAssembliesRepository ioemAssembliesRepository, IAssemblyStatusRepository assemblyStatusRepository,
            ITraceWorkstationVisitRepository traceWorkstationVisitRepository, IOemAssemblyControlRepository oemAssemblyControlRepository,
            IValidPlantRepository validPlantRepository, IOemAssemblyStatusRepository oemAssemblyStatusRepository,
            IOemAssembly2Repository oemAssembly2Repository, IIvRepository ivRepository, IOemPalletsRepository oemPalletsRepository,
            IElHistControlRepository elHistControlRepository, IDfSourceRepository dfSourceRepository,
            ICellDefectDetailRepository cellDefectDetailRepository, IConfigWorkStationRepository configWorkStationRepository)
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
        }

        /// <summary>
        /// 获取组件生产报表
        /// </summary>
        /// <returns></returns>
        public string GetMakingProduct(MakingProductModel model,out MakingProductReturnModel result)
        {
            // An empty string means success. Any other return value is a message for the caller,
            // and result may then be empty or only partly filled.
            string returnStr = "";
            // result is created before validation, so the out value is never null, even on early
            // returns.
            result = new MakingProductReturnModel();
            var validator = new MakingProductValidator();
            var validation = validator.Validate(model);
            if (!validation.IsValid)
            {
                // Only the first validation error is reported, and result stays empty.
                return validation.Errors[0].ErrorMessage;
            }

            try
            {
                List<MakingProductDetailModel> retList = new List<MakingProductDetailModel>();
                //除IV,EL,包装车间外 从trace_workstation_visit取数
                if (model.ProcessCode != "IV" && model.ProcessCode!= "QEL" && model.ProcessCode != "HEL" && model.ProcessCode != "P100")
                {
                    // Runs for every code except IV, QEL, HEL and P100, and that includes the
                    // empty code. An empty code passes this test and the three below, so it runs
                    // four queries. "QEL", for example, runs only the EL query.
                    List<MakingProductDetailModel>  detailList = _traceWorkstationVisitRepository.GetMakingProductReportDetail(model);
                    if (!detailList.Any())
                    {
                        // Any branch that finds no rows ends the whole report with its own
                        // message, even if earlier branches found rows. DetailList and ShowList
                        // are then left unset.
                        return "过站数据获取失败";
                    }
                    retList.AddRange(detailList);
                }
                if (model.ProcessCode == "" || model.ProcessCode == "IV")
                {
                    // Called for IV and for the empty code. The whole model is passed, so the
                    // repository sees the same time and area filters as the other branches.
                    List<MakingProductDetailModel> detailList = _traceWorkstationVisitRepository.GetIvReportDetail(model);
                    if (!detailList.Any())
                    {
                        return "iv过站数据获取失败";
                    }
                    retList.AddRange(detailList);
                }
                if (model.ProcessCode == "" || model.ProcessCode == "QEL" || model.ProcessCode == "HEL")
                {
                    // One query serves both QEL and HEL. It receives the whole model, including
                    // ProcessCode.
                    List<MakingProductDetailModel> detailList = _traceWorkstationVisitRepository.GetElReportDetail(model);
                    if (!detailList.Any())
                    {
                        return "el过站数据获取失败";
                    }
                    retList.AddRange(detailList);
                }
                if (model.ProcessCode == "" || model.ProcessCode == "P100")
                {
                    // The packing station, P100, has its own detail query. It is also included
                    // when the code is empty.
                    List<MakingProductDetailModel> detailList = _traceWorkstationVisitRepository.GetPackReportDetail(model);
                    if (!detailList.Any())
                    {
                        return "包装过站数据获取失败";
                    }
                    retList.AddRange(detailList);
                }
                // Detail rows are kept in the order the branches ran: general stations first, then
                // IV, EL and packing.
                result.DetailList = retList;
                // Count counts rows, not distinct serials, so a serial with two rows in one group
                // adds 2. For example, three rows with the same area, process, shift and team
                // become one entry with Count 3.
                var groupList = retList.GroupBy(it => new { it.AreaName, it.ProcessName, it.ShiftName, it.ClassName }).Select(it => new { it.Key.AreaName, it.Key.ProcessName, it.Key.ShiftName, it.Key.ClassName, Count = it.Select(x => x.SerialNbr).Count() }).ToList();
                List<object> showData = new List<object>();
                // The anonymous grouped rows are copied one by one into a List<object> so they can
                // be stored in ShowList.
                groupList.ForEach(item =>
                {
                    showData.Add(item);
                });
                result.ShowList = showData;
            }
            catch (Exception e)
            {

                // Logs the message and stack trace, then returns a generic text. Anything already
                // put in result before the throw stays there.
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                returnStr = "执行异常";
            }
            return returnStr;
        }


        public ELData[] GetELInfor(string elType, string elSource, bool isList, string inputSerials, string barcodeType, bool isDelegate, string startTime, string endTime, string wksId)
        {
            // The requested source is kept for the el_previous step below. Any source other than
            // el or el_hist, el_previous included, is queried as el_hist.
            var elSourceCopy = elSource;
            if (elSource != "el" && elSource != "el_hist")
            {
                elSource = "el_hist";
            }

            var sql = string.Empty;
            // List mode handles SERIAL, PALLET and WO and passes elType by ref, so a builder can
            // change it. Single mode adds CONTAINER, WMSCONTAINER and CHKNBR. An unknown barcode
            // type leaves sql empty, and the method returns an empty array.
            if (isList)
            {
                if (barcodeType == "SERIAL")
                    sql = GetSerials(isDelegate, inputSerials, elSource, startTime, endTime, wksId, ref elType);
                else if (barcodeType == "PALLET")
                    sql = GetPallet(isDelegate, inputSerials, elSource, startTime, endTime, wksId, ref elType);
                else if (barcodeType == "WO")
                    sql = GetWorkorder(isDelegate, inputSerials, elSource, startTime, endTime, wksId, ref elType);

            }
            else
            {
                if (barcodeType == "SERIAL")
                    sql = GetSerialAlone(isDelegate, inputSerials, elSource, elType, startTime, endTime, wksId);
                else if (barcodeType == "PALLET")
                    sql = GetPalletAlone(isDelegate, inputSerials, elSource, elType, startTime, endTime, wksId);
                else if (barcodeType == "WO")
                    sql = GetWorkorderAlone(isDelegate, inputSerials, elSource, elType, startTime, endTime, wksId);
                else if (barcodeType == "CONTAINER")
                    sql = GetContainerAlone(inputSerials, elSource, elType, startTime, endTime, wksId);
                else if (barcodeType == "WMSCONTAINER")
                    sql = GetWMSContainerAlone(inputSerials, elSource, elType, startTime, endTime, wksId);
                else if (barcodeType == "CHKNBR")
                    sql = GetChknbrAlone(isDelegate, inputSerials, elSource, elType, startTime, endTime, wksId);
            }

            ELData[] dataList = new ELData[0];
            // An empty sql means the builder found no usable filter or the barcode type was not
            // handled, so no query is sent.
            if (sql.NotEmpty())
            {
                // GetBySQL's result is serialized to JSON and read back as
                // ELData. Columns therefore map by name onto fields such as serial_nbr and
                // el_path.
                dataList = Json.From(_assemblyStatusRepository.GetBySQL(sql)).Array<ELData>();
            }

            // For el_previous, one row per serial is kept: the only row if there is one, otherwise
            // the next-to-last row in query order. For example, rows r1, r2 and r3 for one serial
            // yield r2.
            if (elSourceCopy == "el_previous")
            {
                var pairs = dataList.GroupList(x => x.serial_nbr);
                List<ELData> newList = new List<ELData>();
                foreach (var key in pairs.Keys)
                {
                    var d = pairs[key];
                    if (d.Count == 1)
                    {
                        newList.Add(d[0]);
                    }
                    else if (d.Count > 1)
                    {
                        // Count - 2 is the next-to-last index; with 2 rows it picks d[0], the
                        // first.
                        newList.Add(d[d.Count - 2]);
                    }
                }

                // Serials with exactly one row pass through unchanged, so a result may mix single
                // rows and next-to-last rows.
                dataList = newList.ToArray();
            }

            return dataList;
        }
        
        //EL Job专用接口
        public ELData[] GetELInforMultiple(string[] elType, string elSource, bool isList, string inputSerials, string barcodeType, bool isDelegate, string startTime, string endTime, string wksId,bool matchPrefix)
        {
            // Same flow as GetELInfor, except elType is an array, so one query can cover several
            // EL process codes.
            var elSourceCopy = elSource;
            if (elSource != "el" && elSource != "el_hist")
            {
                elSource = "el_hist";
            }

            var sql = string.Empty;
            if (isList)
            {
                if (barcodeType == "SERIAL")
                    sql = GetSerialsMultiple(isDelegate, inputSerials, elSource, startTime, endTime, wksId, ref elType);
                else if (barcodeType == "PALLET")
                    sql = GetPalletMultiple(isDelegate, inputSerials, elSource, startTime, endTime, wksId, ref elType);
                else if (barcodeType == "WO")
                    sql = GetWorkorderMultiple(isDelegate, inputSerials, elSource, startTime, endTime, wksId, ref elType);

            }
            else
            {
                // Only the single-mode PALLET builder receives matchPrefix. All other builders
                // ignore it.
                if (barcodeType == "SERIAL")
                    sql = GetSerialAloneMultiple(isDelegate, inputSerials, elSource, elType, startTime, endTime, wksId);
                else if (barcodeType == "PALLET")
                    sql = GetPalletAloneMultiple(isDelegate, inputSerials, elSource, elType, startTime, endTime, wksId,matchPrefix);
                else if (barcodeType == "WO")
                    sql = GetWorkorderAloneMultiple(isDelegate, inputSerials, elSource, elType, startTime, endTime, wksId);
                else if (barcodeType == "CONTAINER")
                    sql = GetContainerAloneMultiple(inputSerials, elSource, elType, startTime, endTime, wksId);
                else if (barcodeType == "WMSCONTAINER")
                    sql = GetWMSContainerAloneMultiple(inputSerials, elSource, elType, startTime, endTime, wksId);
                else if (barcodeType == "CHKNBR")
                    sql = GetChknbrAloneMultiple(isDelegate, inputSerials, elSource, elType, startTime, endTime, wksId);
            }

            ELData[] dataList = new ELData[0];
            if (sql.NotEmpty())
            {
                dataList = Json.From(_assemblyStatusRepository.GetBySQL(sql)).Array<ELData>();
            }

            // Same el_previous reduction as in GetELInfor. With several EL types, all rows of a
            // serial across those types share one group keyed by serial_nbr.
            if (elSourceCopy == "el_previous")
            {
                var pairs = dataList.GroupList(x => x.serial_nbr);
                List<ELData> newList = new List<ELData>();
                foreach (var key in pairs.Keys)
                {
                    var d = pairs[key];
                    if (d.Count == 1)
                    {
                        newList.Add(d[0]);
                    }
                    else if (d.Count > 1)
                    {
                        newList.Add(d[d.Count - 2]);
                    }
                }

                dataList = newList.ToArray();
            }

            return dataList;
        }


        /// <summary>
        /// Returns the raw rows from GetBySQL without converting them to a typed model.
        /// </summary>
        public List<object> GetIVInfo(bool isList,string inputSerials,string barcodeType,bool isDelegate,bool isIVMore, string startTime, string endTime,string elType)
        {
            // PALLET and WO both go to GetPalletIV, which receives barcodeType. Prefix matching is
            // always off in this method.
            List<object> dataList = new List<object>();
            string sql=string.Empty;
            //序列号
            if (barcodeType == "SERIAL")
                sql = GetSerialIV(isDelegate,inputSerials,isList,isIVMore);
            else if (barcodeType == "PALLET")
                sql = GetPalletIV(isDelegate,inputSerials,isList,barcodeType,isIVMore, false);
            else if (barcodeType == "WO")
                sql = GetPalletIV(isDelegate,inputSerials,isList,barcodeType,isIVMore, false);
            else if (barcodeType == "CONTAINER")
                sql = GetContainerIV(isDelegate, inputSerials, isList,isIVMore);
            else if (barcodeType == "WMSCONTAINER")
                sql = GetWMSContainerIV(isDelegate, inputSerials, isList, isIVMore);
            else if (barcodeType == "CHKNBR")
                sql = GetChknberIV(isDelegate, inputSerials, isList, isIVMore);

            if (!string.IsNullOrEmpty(sql))
            {
                dataList = _assemblyStatusRepository.GetBySQL(sql);
            }

            return dataList;
        }

        //IV Job专用接口
        public List<object> GetIVInfoMultiple(bool isList, string inputSerials, string barcodeType, bool isDelegate, bool isIVMore, string startTime, string endTime, string[] elType, bool matchPrefix)
        {
            // Differs from GetIVInfo only in passing matchPrefix for PALLET and in regrouping the
            // returned rows by pallet.
            List<object> dataList = new List<object>();
            string sql = string.Empty;
            //序列号
            if (barcodeType == "SERIAL")
                sql = GetSerialIV(isDelegate, inputSerials, isList, isIVMore);
            else if (barcodeType == "PALLET")
                sql = GetPalletIV(isDelegate, inputSerials, isList, barcodeType, isIVMore, matchPrefix);
            else if (barcodeType == "WO")
                sql = GetPalletIV(isDelegate, inputSerials, isList, barcodeType, isIVMore, false);
            else if (barcodeType == "CONTAINER")
                sql = GetContainerIV(isDelegate, inputSerials, isList, isIVMore);
            else if (barcodeType == "WMSCONTAINER")
                sql = GetWMSContainerIV(isDelegate, inputSerials, isList, isIVMore);
            else if (barcodeType == "CHKNBR")
                sql = GetChknberIV(isDelegate, inputSerials, isList, isIVMore);

            if (!string.IsNullOrEmpty(sql))
            {
                dataList = _assemblyStatusRepository.GetBySQL(sql);

                // Rows are grouped by each row's pallet_nbr member, read dynamically, and
                // flattened again. Rows of one pallet become adjacent, with pallets in order of
                // first appearance. For example, pallets P1, P2, P1 come out as P1, P1, P2. A row
                // object without pallet_nbr makes the dynamic access throw.
                dataList = dataList.GroupBy(x => (object)((dynamic)x).pallet_nbr).SelectMany(g => g).ToList();
            }

            return dataList;
        }


        /// <summary>
        /// Builds the list-mode EL query for serials. The query shape depends on isDelegate, on
        /// elSource and on whether elType is BZHEL.
        /// </summary>
        public static string GetSerials(bool isDelegate, string inputSerials, string elSource, string startTime, string endTime, string wksId, ref string elType)
        {
            var sql = string.Empty;
            var sqlCondition = string.Empty;
            var sqlConditionWithoutGroup = string.Empty;
            // With no serials, no time range and no station, there is nothing to filter on, so the
            // method returns an empty string and the caller skips the query.
            if (string.IsNullOrEmpty(inputSerials) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            // inputSerials must already be joined by quote-comma-quote. EscapeSqlList escapes each
            // item, and the surrounding quotes here close the list.
            if (!string.IsNullOrEmpty(inputSerials))
            { 
                sqlCondition = $"and a.serial_nbr in('{EscapeSqlList(inputSerials)}')";
                // A second copy holds only the serial filter, for the pallet subquery below.
                sqlConditionWithoutGroup = $"and a.serial_nbr in('{EscapeSqlList(inputSerials)}')";
            }
            // The time filter is added only when both ends are given, as a half-open range that
            // includes the start and excludes the end.
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                sqlCondition += $" and a.wks_visit_date >='{EscapeSqlLiteral(startTime)}' and a.wks_visit_date < '{EscapeSqlLiteral(endTime)}'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                sqlCondition += $"and a.wks_id = '{EscapeSqlLiteral(wksId)}'";
            }

            // Delegate mode ignores elSource. It starts from oem_assemblies, joins el on serial
            // and EL type, and returns container_nbr as a blank literal.
            if (isDelegate)
            {
                // ROW_NUMBER partitions by serial with the newest wks_visit_date first, so
                // rownums=1 keeps one latest row per serial.
                sql = $@"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                                        FROM(
                                        	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,
                                        	ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                        	FROM mes_main.dbo.oem_assemblies b 
                                        	left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code='{EscapeSqlLiteral(elType)}'
                                        	left join mes_main.dbo.oem_pallets c on b.pallet_nbr=c.pallet_nbr where  1=1  {sqlCondition}  )A WHERE A.rownums=1";
            }
            else
            {
                // Takes the latest el row per serial for the single EL type, then attaches pallet
                // and container through assembly_status and pack_pallets.
                if (elSource.ToLower() == "el" && elType != "BZHEL")
                {
                    // The inner pallet subquery reuses only the serial filter. There, alias a is
                    // assembly_status, while the time and station filters in sqlCondition name el
                    // columns.
                    sql = $@"SELECT A.serial_nbr,A.wks_id,A.wks_visit_date,A.el_grade,A.process_code,A.el_path,A.pallet_nbr,container_nbr
                            FROM( select a.*, d.pallet_nbr,d.container_nbr from ( select a.* from ( SELECT a.serial_nbr,a.wks_id,a.wks_visit_date,
                            a.el_grade,a.process_code,a.el_path,ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
			                FROM mes_level2_iface.dbo.el a 
			                where 1=1 {sqlCondition} and a.process_code = '{EscapeSqlLiteral(elType)}') a WHERE a.rownums=1 ) a LEFT JOIN ( select a.serial_nbr, b.pallet_nbr, b.container_nbr from mes_main.dbo.assembly_status a left join mes_main.dbo.pack_pallets b on a.pallet_nbr = b.pallet_nbr where 1=1 {sqlConditionWithoutGroup})d  ON d.serial_nbr = a.serial_nbr )A";
                }
                else if (elSource.ToLower() == "el" && elType == "BZHEL")
                {
                    // Under source el, BZHEL reads el_hist instead of el and keeps the latest row
                    // per serial.
                    sql = $@"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                                      FROM(
	                                      SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,
	                                      ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
	                                      FROM mes_level2_iface.dbo.el_hist a
	                                      left join  mes_main.dbo.assembly_status b  on a.serial_nbr=b.serial_nbr	                   
	                                      left join  mes_main.dbo.pack_pallets c  on b.pallet_nbr=c.pallet_nbr
	                                      where 1=1  {sqlCondition}  and a.process_code='{elType}'
                                      )A
                                      WHERE A.rownums=1";
                    // Because elType is passed by ref, the caller's variable reads HEL after this
                    // call.
                    elType = "HEL";
                }
                else if (elSource.ToLower() == "el_hist")
                {
                    // rownums is computed here but neither filtered nor selected, so every
                    // matching el_hist row is returned. A serial can therefore come back more than
                    // once, which is where the el_previous step in GetELInfor finds multiple rows.
                    sql = $@"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                                    FROM(
                                    	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,
                                    	ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                    	FROM  mes_level2_iface.dbo.el_hist a 
                                    	left join mes_main.dbo.assembly_status b  on a.serial_nbr=b.serial_nbr
                                    	left join mes_main.dbo.pack_pallets c on b.pallet_nbr=c.pallet_nbr
                                    	where  1=1  {sqlCondition}  and a.process_code='{EscapeSqlLiteral(elType)}'  )A
                                    ORDER BY A.serial_nbr, A.wks_visit_date";
                }
            }

            return sql;
        }

        //EL专用接口
        public static string GetSerialsMultiple(bool isDelegate, string inputSerials, string elSource, string startTime, string endTime, string wksId, ref string[] elType)
        {
            // Same inputs and filters as GetSerials, but for several EL types at once. There is no
            // BZHEL case, and elType is not reassigned here.
            var sql = string.Empty;
            var sqlCondition = string.Empty;
            var sqlConditionWithoutGroup = string.Empty;
            // Returns an empty string when every filter is empty, so the caller sends no query.
            if (string.IsNullOrEmpty(inputSerials) && string.IsNullOrEmpty(startTime) && string.IsNullOrEmpty(endTime) && string.IsNullOrEmpty(wksId))
            {
                return "";
            }
            if (!string.IsNullOrEmpty(inputSerials))
            {
                sqlCondition = $"and a.serial_nbr in('{EscapeSqlList(inputSerials)}')";
                sqlConditionWithoutGroup = $"and a.serial_nbr in('{EscapeSqlList(inputSerials)}')";
            }
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                sqlCondition += $" and a.wks_visit_date >='{EscapeSqlLiteral(startTime)}' and a.wks_visit_date < '{EscapeSqlLiteral(endTime)}'";
            }
            if (!string.IsNullOrEmpty(wksId))
            {
                sqlCondition += $"and a.wks_id = '{EscapeSqlLiteral(wksId)}'";
            }
            // Each type is escaped, then joined so it fits inside in ('...'). For example, QEL and
            // HEL give QEL','HEL, which becomes in ('QEL','HEL'). A null array makes Select throw.
            string elTypeStr = string.Join("','", elType.Select(EscapeSqlLiteral));
            if (isDelegate)
            {
                // Delegate mode again ignores elSource and keeps only the newest row per serial,
                // whichever of the listed types it belongs to.
                sql = $@"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                                        FROM(
                                        	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,'' container_nbr,
                                        	ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                        	FROM mes_main.dbo.oem_assemblies b 
                                        	left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code in ('{elTypeStr}')
                                        	left join mes_main.dbo.oem_pallets c on b.pallet_nbr=c.pallet_nbr where  1=1  {sqlCondition}  )A WHERE A.rownums=1";
            }
            else
            {
                if (elSource.ToLower() == "el")
                {
                    // Partitioning by both process_code and serial keeps the latest row per serial
                    // for each EL type. With two types, a serial can return two rows.
                    sql = $@"SELECT A.serial_nbr,A.wks_id,A.wks_visit_date,A.el_grade,A.process_code,A.el_path,A.pallet_nbr,container_nbr
                            FROM( select a.*, d.pallet_nbr,d.container_nbr from ( select a.* from ( SELECT a.serial_nbr,a.wks_id,a.wks_visit_date,
                            a.el_grade,a.process_code,a.el_path,ROW_NUMBER() OVER(PARTITION BY a.process_code,a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
			                FROM mes_level2_iface.dbo.el a 
			                where 1=1 {sqlCondition} and a.process_code in ('{elTypeStr}')) a WHERE a.rownums=1 ) a LEFT JOIN ( select a.serial_nbr, b.pallet_nbr, b.container_nbr from mes_main.dbo.assembly_status a left join mes_main.dbo.pack_pallets b on a.pallet_nbr = b.pallet_nbr where 1=1 {sqlConditionWithoutGroup})d  ON d.serial_nbr = a.serial_nbr )A";
                }
                else if (elSource.ToLower() == "el_hist")
                {
                    // As in GetSerials, every matching el_hist row is returned, since rownums is
                    // not filtered.
                    sql = $@"SELECT serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,pallet_nbr,container_nbr
                                    FROM(
                                    	SELECT b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr,
                                    	ROW_NUMBER() OVER(PARTITION BY a.serial_nbr ORDER BY a.wks_visit_date desc) rownums
                                    	FROM  mes_level2_iface.dbo.el_hist a 
                                    	left join mes_main.dbo.assembly_status b  on a.serial_nbr=b.serial_nbr
                                    	left join mes_main.dbo.pack_pallets c on b.pallet_nbr=c.pallet_nbr
                                    	where  1=1  {sqlCondition}  and a.process_code in ('{elTypeStr}')  )A
                                    ORDER BY A.serial_nbr, A.wks_visit_date";
                }
            }

            return sql;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted SQL literal; for example,
        /// A'B becomes A''B. Null input gives null, which string interpolation prints as nothing.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Splits on the quote-comma-quote separator (callers join with ',' or ', '), escapes each
        /// item and rejoins with ','. For example, A','B'C yields A','B''C. Null input throws here,
        /// and the callers check IsNullOrEmpty before calling.
        /// </summary>
        private static string EscapeSqlList(string values)
        {
            return string.Join("','", global::System.Text.RegularExpressions.Regex.Split(values, @"'\s*,\s*'").Select(EscapeSqlLiteral));
        }
    }
}
