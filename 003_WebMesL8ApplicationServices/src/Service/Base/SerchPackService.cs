/*
 * Records one scanned module serial number as filling the next slot of a corner-protector position
 * on a production line, and returns "1" or "0" from that slot's setting, or else a message. The
 * method first checks the line's protector settings, the module's assembly status row, its IV
 * measurement, its work order and its power/current grade, stopping with a message at the first
 * failure. It then takes the position from a stored procedure and counts that position's existing
 * rows to get the next place. Last, inside one unit-of-work transaction, it inserts the row and,
 * if that place reaches the configured maximum, deletes all rows of the position.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Base
{
    /// <summary>
    /// Every failure comes back as a message string in the return value, so callers must tell a
    /// result apart from an error by its content.
    /// </summary>
    public class SerchPackService : ISerchPackService
    {
        /// <summary>
        /// Owns the transaction that groups the insert and the optional delete made through the
        /// corner-protector repository.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        private ILogger<ISerchPackService> _logger;
        private readonly IPackCornerProtectorRepository _packCornerProtectorRepository;
        private readonly IPackProtectorSettingRepository _packProtectorSettingRepository;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IIvRepository _ivRepository;
        private readonly IWorkOrderRepository _woMfgRepository;
        private readonly IConfigPowerRepository _cfgPowerRepository;
        private readonly IElHistControlRepository _elHistControlRepository;

        public SerchPackService(ILogger<ISerchPackService> logger,
            IUnitOfWork unitOfWork,
            IPackCornerProtectorRepository packCornerProtectorRepository,
            IPackProtectorSettingRepository packProtectorSettingRepository,
            IAssemblyStatusRepository assemblyStatusRepository,
            IIvRepository ivRepository,
            IWorkOrderRepository woMfgRepository,
            IConfigPowerRepository cfgPowerRepository,
            IElHistControlRepository elHistControlRepository)
        {
            this._unitOfWork = unitOfWork;
            this._logger = logger;
            this._packCornerProtectorRepository = packCornerProtectorRepository;
            this._packProtectorSettingRepository = packProtectorSettingRepository;
            this._assemblyStatusRepository = assemblyStatusRepository;
            this._ivRepository = ivRepository;
            this._woMfgRepository = woMfgRepository;
            this._cfgPowerRepository = cfgPowerRepository;
            this._elHistControlRepository = elHistControlRepository;
        }

        /// <summary>
        /// The result is "1" when the chosen slot's setting has IsPack equal to 1 and "0"
        /// otherwise. Any other text is a validation or error message, because the catch block
        /// turns exceptions into text as well.
        /// </summary>
        public string SetBarcodeInfo(string SerialNum,string Line)
        {
            string result = string.Empty;
            // Set only between BeginTran and CommitTran, so the catch block rolls back a
            // transaction only while one is open.
            bool inTran = false;
            try
            {
                #region 参数验证
                if (string.IsNullOrEmpty(SerialNum))
                {
                    result = "参数异常,请传入参数：SerialNum";
                    return result;
                }

                if (string.IsNullOrEmpty(Line))
                {
                    result = "参数异常,请传入参数：Line";
                    return result;
                }

                // Each single quote is doubled before the values are put into SQL string literals,
                // e.g. A'1 becomes A''1, so the quote stays inside the literal.
                string safeSerialNum = SerialNum.Replace("'", "''");
                string safeLine = Line.Replace("'", "''");

                // Rows come sorted by Position and then Place. An empty list means the line has no
                // configuration and stops the call here.
                string sql = $@"SELECT TOP(1000)* FROM [dbo].[PackProtectorSetting] WITH(NOLOCK) WHERE Line = '{safeLine}' ORDER BY Position, Place";
                List<dynamic> packProtectionSetting = _packProtectorSettingRepository.GetBySQL(sql);
                if (!packProtectionSetting.Any())
                {
                    result = "请先设置配置";
                    return result;
                }
                #endregion

                var assemblyStatusList = _assemblyStatusRepository.GetAssemblyStatusBySerialNal(SerialNum);
                // Count != 1 alone covers both the missing case and the duplicate case, and both
                // give the same not-found message.
                if (!assemblyStatusList.Any() || assemblyStatusList.Count != 1)
                {
                    result = $@"序列号[{SerialNum}]在MES中不存在";
                    return result;
                }
                assembly_status assemblyStatus = assemblyStatusList.First();
                string finalGrade = assemblyStatus.final_grade;
                string exteriorGrade = assemblyStatus.exterior_grade;
                string elGrade = assemblyStatus.el_grade;
                string workOrder = assemblyStatus.workorder;


                //获取IV实测值
                string sqlIv = $@"SELECT * from [mes_level2_iface].[dbo].[iv] WITH(NOLOCK) where serial_nbr = '{safeSerialNum}'";
                var ivList = _ivRepository.GetBySQL(sqlIv);
                if (!ivList.Any() || ivList.Count != 1)
                {
                    result = $@"根据序列号获取iv信息异常";
                    return result;
                }

                dynamic iv = ivList.First();
                // A null pmax or ipm becomes 0, so a missing power reading fails the pmax <= 0
                // check further on.
                dynamic pMax = iv.pmax ?? 0;
                dynamic ipm = iv.ipm ?? 0;

                if (string.IsNullOrEmpty(workOrder))
                {
                    result = "工单号获取异常";
                    return result;
                }

                var woList = _woMfgRepository.GetWoListByWorkOrder(workOrder);
                if (!woList.Any() || woList.Count != 1)
                {
                    result = "根据工单号获取工单信息异常";
                    return result;
                }

                var powerGradeGroupId = woList.First().power_grade_group_id ?? 0;

                if (pMax <= 0)
                {
                    result = $@"实际功率获取异常";
                    return result;
                }

                SearchPowerModel powerModel = new SearchPowerModel();
                powerModel.WorkOrder = workOrder;
                powerModel.Current = ipm.ToString();
                powerModel.SerialNum = SerialNum;

                // The power grade is the work order's NormalPowerGear row whose [Min, Max) range
                // holds pmax, e.g. pmax 405 matches Min 400, Max 410. The current grade is the
                // NormalCurrentGear row tied to that power gear whose range holds IPM. Because
                // these are left joins, a row comes back whenever the assembly_status row exists,
                // and the grades may then be null.
                string sqlConfigPower = $@"SELECT n.Gear AS PowerGrade,
       nc.Gear AS CurrentGrade,
       a.el_grade ElGrade,
       f.pmax PMax,
       a.ex_workorder ExWorkOrder
FROM mes_main.dbo.assembly_status a
    LEFT JOIN mes_level2_iface.dbo.iv f
        ON f.serial_nbr = a.serial_nbr
    LEFT JOIN mes_main.dbo.NormalGear n ON n.WorkOrder = a.ex_workorder AND n.Type IN( 'NormalPowerGear' ) AND f.pmax >= n.Min AND f.pmax < n.Max
    LEFT JOIN mes_main.dbo.WoSettingOption s ON n.OptionId = s.Id AND s.Value = '≤Pmax<'
    LEFT JOIN mes_main.dbo.NormalGear nc
        ON nc.WorkOrder = a.ex_workorder AND nc.Type IN( 'NormalCurrentGear' )
           AND nc.ManagerData = n.Gear
           AND f.IPM >= nc.Min
           AND f.IPM < nc.Max WHERE a.serial_nbr = '{safeSerialNum}'";
                // This null check only fails when the serial number has no assembly_status row,
                // not when no grade matched.
                dynamic res = _cfgPowerRepository.GetBySQL(sqlConfigPower).FirstOrDefault();
                if (res == null)
                {
                    result = "获取功率电流失败";
                    return result;
                }
                string powerGrade = res.PowerGrade;
                string currentGrade = res.CurrentGrade;
                #region 执行存储过程获取位置

                // The result is read by index: entry 3 holds the position as text and entry 4
                // holds a message. A non-empty message is returned to the caller unchanged.
                dynamic markLabelZx = _elHistControlRepository.ExecSpMarkLabelZx(SerialNum, Line);

                int position = 0;
                if (markLabelZx != null)
                {
                    dynamic mark = markLabelZx[2].Value;
                    dynamic positionText = markLabelZx[3]?.Value;
                    dynamic msg = markLabelZx[4]?.Value;

                    if (!string.IsNullOrEmpty(msg))
                    {
                        result = msg;
                        return result;
                    }

                    // The position must parse to a positive integer, so texts such as "0", "-2" or
                    // "abc" are rejected.
                    if (!int.TryParse(positionText, out position) || position <= 0)
                    {
                        result = "获取位置异常";
                        return result;
                    }
                }
                else
                {
                    result = "获取位置信息出错";
                    return result;
                }

                #endregion

                SearchPackMainModel packModel = new SearchPackMainModel();
                packModel.SerialNum = SerialNum;
                packModel.Line = Line;

                string packSql = $@"SELECT * FROM [dbo].[PackCornerProtector] WITH(NOLOCK) WHERE SerialNum = '{safeSerialNum}' and Line = '{safeLine}'";
                // A serial number already present on this line is rejected, so one module is never
                // counted twice. A null list also compares as not equal to 0 and therefore counts
                // as already packed.
                var isPack = _packCornerProtectorRepository.GetBySQL(packSql)?.Count != 0;
                if (isPack)
                {
                    result = "组件：" + SerialNum + "在线别：" + Line + "中已包过护角";
                    return result;
                }

                string selSql = $@"SELECT * FROM [dbo].[PackCornerProtector] WITH(NOLOCK) WHERE Line = '{safeLine}'";
                List<dynamic> packList = _packCornerProtectorRepository.GetBySQL(selSql);
                var packModels = packList.FindAll(x => x.Position == position).ToList();
                // The next place is one after the rows already stored for this position, e.g. two
                // stored rows give place 3.
                int place = packModels.Count + 1;
                // No setting for this (position, place) pair means the place goes past the
                // configured slots for the position.
                var packProtectors = packProtectionSetting.Find(x => x.Position == position && x.Place == place);
                if (packProtectors == null)
                {
                    result = string.Format("获取不到第{0}位第{1}个的配置", position, place);
                    return result;
                }

                dynamic isPackFlag = packProtectors.IsPack;
                List<dynamic> list = new List<dynamic>();
                // Builds one summary per position with its largest Place and MaxCount. The count
                // for the current position includes the slot being added, and other positions use
                // their stored row count.
                string selectSql = $@"SELECT Position, MAX(Place) AS Place, MAX(MaxCount) AS MaxCount FROM [dbo].[PackProtectorSetting] WITH(NOLOCK) WHERE Line = '{safeLine}' GROUP BY Position";
                List<dynamic> positionSettings = _packProtectorSettingRepository.GetBySQL(selectSql);
                positionSettings.ForEach(x =>
                {
                    int count = x.Position == position ? place : packList.FindAll(y => x.Position == y.Position).ToList().Count;
                    list.Add(new
                    {
                        maxCount = x.MaxCount,
                        position = x.Position,
                        nowCount = count
                    });
                });

                // The transaction starts only after all reads, so the insert and the full-position
                // delete commit or roll back as one unit.
                _unitOfWork.BeginTran();
                inTran = true;

                PackCornerProtector packCorner = new PackCornerProtector
                {
                    Position = position,
                    Place = place,
                    SerialNum = SerialNum,
                    Line = Line
                };
                // A non-positive return from AddSingle is treated as a failed insert and ends the
                // transaction.
                if (_packCornerProtectorRepository.AddSingle(packCorner) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    result = $@"新增异常。序列号：{SerialNum}，位置：{position}-{place}";
                    return result;
                }

                dynamic maxCount = packProtectors.MaxCount;
                // When place reaches MaxCount the position is full, and all its rows on this line
                // are deleted so the next scan starts again at place 1. With MaxCount 4, the
                // fourth insert triggers the delete.
                if (place == maxCount)
                {
                    string delSql = string.Format("DELETE FROM [dbo].PackCornerProtector where Line ='{0}' and Position ='{1}'", safeLine, position);
                    // If the delete affects no rows, the rollback also undoes the insert that was
                    // just made.
                    if (_packCornerProtectorRepository.ExecuteSql(delSql) <= 0)
                    {
                        _unitOfWork.RollBackTran();
                        result = "数据满额删除失败，语句：" + delSql;
                        return result;
                    }
                }

                _unitOfWork.CommitTran();
                // Cleared right after the commit so that a later exception does not try to roll
                // back work that is already committed.
                inTran = false;

                // IsPack comes from the setting row of the slot just filled, not from the stored
                // data.
                if (isPackFlag == 1)
                {
                    // The interpolation {1} formats the literal 1, so the result is the text "1",
                    // and "0" in the other branch.
                    result = $"{1}";
                }
                else
                {
                    result = $"{0}";
                }
            }
            catch (Exception ex)
            {
                // A rollback runs only if the exception happened while the transaction was open.
                // Failures before BeginTran need no rollback.
                if (inTran)
                {
                    _unitOfWork.RollBackTran();
                }
                _logger.LogDebug(ex, "Service: GetPackSettingList");
                // The full exception text, including the stack trace, is returned to the caller as
                // the message.
                result = "数据异常：" + ex?.ToString();
            }

            return result;
        }

     
    }
}
