/*
 * Records where a scanned module's corner protector goes on a line and returns the data a packing
 * screen shows. GetList checks that the line has protector settings, gets the slot position from
 * ExecSpSeparatorPos and rejects a serial already recorded on that line. It then numbers the
 * module as the next place in that position, inserts the record and builds per-position progress.
 * When the place reaches the configured maximum, it clears that position's records. Any error
 * gives a null result with the reason in msg, and any exception becomes one generic message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.ICornerGuard;
using WebMes_L8.Domain;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.CornerGuard
{
    /// <summary>
    /// 护角操作
    /// </summary>
    public class CornerGuardService : ICornerGuardService
    {

        private IPackProtectorSettingRepository _packProtectorSettingRepository;
        private IPackCornerProtectorRepository _packCornerProtectorRepository;
        private IAssemblyStatusRepository _assemblyStatusRepository;

        public CornerGuardService(IPackProtectorSettingRepository packProtectorSettingRepository, IPackCornerProtectorRepository packCornerProtectorRepository, IAssemblyStatusRepository assemblyStatusRepository)
        {
            _packProtectorSettingRepository = packProtectorSettingRepository;
            _packCornerProtectorRepository = packCornerProtectorRepository;
            _assemblyStatusRepository = assemblyStatusRepository;
        }

        public List<separator_lines> GetLinesList(string areaCode)
        {
            return _packProtectorSettingRepository.GetLinesList(areaCode);
        }

        public List<object> GetList(SearchPackMainModel model, out string msg)
        {
            msg = "";
            try
            {
                // Settings rows are keyed by Position and Place; an empty list means the line is
                // not configured, so nothing is recorded.
                var settinglist = _packProtectorSettingRepository.QueryList(x => x.Line == model.Line);
                if (!settinglist.Any())
                {
                    msg = Lang.KH2(20941, "请先配置线别：【{0}】对应的包护角配置", model.Line);
                    return null;
                }
                int Position = 0;
                string justUsePacking = "";
                // A non-empty return is an error text; on success Position holds the slot this
                // serial belongs to.
                var positionError = _packProtectorSettingRepository.ExecSpSeparatorPos(model, out Position,out justUsePacking);
                if (!string.IsNullOrEmpty(positionError))
                {
                    msg = positionError;
                    return null;
                }

                //确认是否包过护角
                SearchPackMainModel serialOnLine = new SearchPackMainModel()
                {
                    SerialNum = model.SerialNum,
                    Line = model.Line
                };
                // A non-zero count means this serial already has a record on this line, which
                // blocks a second place being taken for the same module.
                if (_packCornerProtectorRepository.CheckInsertData(serialOnLine) != 0)
                {
                    msg = Lang.KH2(130034, "组件：【{0}】在线别：【{1}】中已包过护角", model.SerialNum, model.Line);
                    return null;
                }
                //获取已打包好的护角
                //通过存储过程计算出该组件应该处于哪个位置，添加记录到L8_IV.pack_corner_protector表中
                List<PackCornerProtector> packList = _packCornerProtectorRepository.GetList(model.Line);

                // packList is read before the insert, so it excludes the current module: with 2
                // stored records at Position 3, place becomes 3.
                int place = packList.FindAll(x => x.Position == Position).ToList().Count + 1;
                // A settings row must exist for this exact position and place; if settings only
                // define places 1 to 4, a fifth item ends here with an error.
                var nowPosition = settinglist.Find(x => x.Position == Position && x.Place == place);
                if (nowPosition == null)
                {
                    msg = Lang.KH2(130035, "获取不到第【{0}】位第【{1}】个的配置", Position.ToString(), place.ToString());
                    return null;
                }
                //获取电池箱中的某些维护信息
                var infoModel = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == model.SerialNum);
                if (infoModel == null)
                {
                    msg = Lang.KH2(130033, "序列号【{0}】基本信息获取失败", model.SerialNum);
                    return null;
                }
                int isPack = nowPosition.IsPack;
                List<string> errList = new List<string>();
                PackCornerProtector packCornerProtector = new PackCornerProtector();
                packCornerProtector.Position = Position;
                packCornerProtector.Place = place;
                packCornerProtector.SerialNum = model.SerialNum;
                packCornerProtector.Line = model.Line;
                // A failed insert does not abort; the error goes into errList and comes back in
                // the result's msg field, not in the out msg.
                if (_packCornerProtectorRepository.AddSingle(packCornerProtector) <= 0)
                {
                    errList.Add(string.Format("新增记录失败。序列号：{0}，位置：{1}-{2}", model.SerialNum, Position, place));
                }

                List<object> retList = new List<object>();
                //列出所有位置
                _packProtectorSettingRepository.GetDistinctList(model.Line).ForEach(x =>
                {
                    int placed = 0;
                    if (x.Position == Position)
                    {
                        placed = place;
                    }
                    else
                    {
                        placed = packList.FindAll(y => x.Position == y.Position).ToList().Count;
                    }
                    retList.Add(new
                    {
                        Max = x.MaxCount,
                        Position = x.Position,
                        Placed = placed,
                    });
                });
                //包护角进度条显示逻辑
                //最高位数是否为最后一位，是否要删除已使用的护角记录
                var maxCount = nowPosition.MaxCount;

                //解决包完护角后没有正常清除，怀疑有机器人特殊操作重复打包小于最大位数问题，若是最后一位，清空改位置
                if (place == maxCount)
                {
                    _packCornerProtectorRepository.DeleteExact(x => x.Line == model.Line && x.Position == Position);
                }

                // A single anonymous object combines the assembly status fields, the setting's
                // IsPack flag and the progress list.
                return new List<object>() { new { SerialNum= model.SerialNum, Workorder = infoModel.workorder, ELGrade = infoModel.el_grade, Grade = infoModel.exterior_grade, PalletNbr = infoModel.pallet_nbr, Repair = infoModel.final_grade, IsPack = isPack, Position = Position, Data = retList, msg = string.Join(",", errList) } };
            }
            catch (Exception)
            {
                // The exception itself is discarded, and only the serial number appears in the
                // message.
                msg = Lang.KH2(20942, "序列号【{0}】信息获取异常", model.SerialNum);
                return null;
            }
        }
    }
}
