/*
 * Hands out serial numbers to stations, saves compose records for a barcode and reads image server
 * settings. SerialDistributeLog checks that the work order exists and picks the lowest serial of
 * that order that has no serial_Distribute_log row. Inside one InTran call it writes the log row
 * and, when a vid is given, writes that vid onto the serial's assembly_status row. The log row is
 * what marks a serial as taken for later calls. GetPBJString writes a compose row and then a
 * compose_hist row for a barcode not seen before. GetAllImageTypeaddress reads two FTPSetting rows
 * and returns their address and port.
 */
using System;
using System.Linq;
using Apewer;
using Newtonsoft.Json;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
        #region 条码下发
        /// <summary>
        /// 条码下发：取工单中最小的未下发条码，绑定虚拟ID，并写入 serial_Distribute_log。
        /// msg 为空表示下发成功。
        /// </summary>
        public SerialResponse SerialDistributeLog(SerialRequest request)
        {
            // A null request throws at once. Every other failure comes back in response.msg with
            // result false, not as an exception.
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            // The response echoes vid, wks_id and workorder from the request so the caller can
            // match it to its call. serial_nbr starts empty and is filled only once a free serial
            // is found.
            SerialResponse response = new SerialResponse();
            response.msg = "";
            response.vid = request.vid;
            response.wks_id = request.wks_id;
            response.workorder = request.workorder;
            response.serial_nbr = "";

            // An unknown work order returns here, before any SQL runs against assembly_status.
            var wo = _workOrderRepository.QuerySingle(x => x.workorder == request.workorder);
            if (wo == null)
            {
                response.result = false;
                response.msg = "工单:【" + request.workorder + "】在MES中不存在请检查";
                return response;
            }

            var ps = new[] { _iAssemblyStatusRepository.Parameter("workorder", request.workorder) };
            // The left join with "b.serial_nbr is null" keeps only serials of the order that have
            // no log row. top 1 with order by serial_nbr then takes the smallest in string order.
            // For example, with A001 logged and A002 and A003 free, the result is A002. String
            // order also puts A10 before A9.
            var free = _iAssemblyStatusRepository.Query<assembly_status>(@"select top 1 a.* from mes_main.dbo.assembly_status a
                left join mes_main.dbo.serial_Distribute_log b on a.serial_nbr = b.serial_nbr
                where a.workorder = @workorder and b.serial_nbr is null order by a.serial_nbr", ps).FirstOrDefault();
            // This is reached when every serial of the order is already logged or the order has no
            // serials.
            if (free == null)
            {
                response.result = false;
                response.msg = "工单:【" + request.workorder + "】没有可下发的条码";
                return response;
            }
            // The serial is set before the transaction, so the serialized api_response written to
            // the log already carries it.
            response.serial_nbr = free.serial_nbr;

            // The lambda captures msg, which stays empty on success. After InTran, a non-empty msg
            // is the only failure signal this method checks.
            var msg = "";
            _unitOfWork.InTran(() =>
            {
                // serial_nbr is the key but is marked incremental, so the record insert would leave it out.
                var values = new[]
                {
                    _iAssemblyStatusRepository.Parameter("serial_nbr", free.serial_nbr), _iAssemblyStatusRepository.Parameter("workorder", request.workorder),
                    _iAssemblyStatusRepository.Parameter("request_time", DateTime.Now.Lucid()), _iAssemblyStatusRepository.Parameter("wks_id", request.wks_id),
                    _iAssemblyStatusRepository.Parameter("api_requset", JsonConvert.SerializeObject(request)), _iAssemblyStatusRepository.Parameter("api_response", JsonConvert.SerializeObject(response)),
                    _iAssemblyStatusRepository.Parameter("vid", request.vid), _iAssemblyStatusRepository.Parameter("last_barcode", request.last_barcode)
                };
                // The log insert runs first. Its row is what removes this serial from the
                // free-serial query on later calls.
                var logged = _iAssemblyStatusRepository.Execute(@"insert into mes_main.dbo.serial_Distribute_log (serial_nbr, workorder, request_time, wks_id, api_requset, api_response, vid, last_barcode)
                    values (@serial_nbr, @workorder, @request_time, @wks_id, @api_requset, @api_response, @vid, @last_barcode)", values);
                // Returning false from the lambda reports failure to InTran and skips the vid
                // update. msg keeps the repository's message.
                if (!logged.Success) { msg = logged.Message; return false; }
                // The vid is written only when the request has one. With an empty vid the serial
                // is still logged as handed out.
                if (!request.vid.IsEmpty())
                {
                    var up = new[] { _iAssemblyStatusRepository.Parameter("vid", request.vid), _iAssemblyStatusRepository.Parameter("serial_nbr", free.serial_nbr) };
                    var updated = _iAssemblyStatusRepository.Execute("update mes_main.dbo.assembly_status set vid = @vid where serial_nbr = @serial_nbr", up);
                    if (!updated.Success) { msg = updated.Message; return false; }
                }
                return true;
            });
            // On failure serial_nbr is cleared, so the caller does not get a serial whose log or
            // vid write failed.
            if (!msg.IsEmpty())
            {
                response.result = false;
                response.serial_nbr = "";
                response.msg = "条码下发失败:" + msg;
            }
            return response;
        }
        #endregion

        #region 排版机串ID
        /// <summary>
        /// 保存排版机的过站记录（compose）和串ID（compose_hist）。返回空表示保存成功；
        /// 同一虚拟ID已有记录时返回“排版机记录已存在”。
        /// </summary>
        public string GetPBJString(PBJRequest request)
        {
            // The duplicate check is keyed on virtual_id equal to Barcode. Any existing compose
            // row blocks both inserts, so each barcode is saved once.
            var ps = new[] { _iELRepository.Parameter("virtual_id", request.Barcode) };
            var exist = _iELRepository.Query<Compose>("select * from mes_level2_iface.dbo.compose where virtual_id = @virtual_id", ps);
            if (exist.Length > 0)
            {
                return "排版机记录已存在";
            }

            // A single now gives both records the same Stamp and Lucid values, and the history Id
            // is that same stamp.
            var now = DateTime.Now;
            var compose = new Compose { VirtualId = request.Barcode, DeviceCode = request.WksId, Remark = request.TimeTick, Stamp = now.Stamp(), Lucid = now.Lucid() };
            // WksId fills both DeviceCode and EquipmentCode, and StringId fills both StringId and
            // ZR21000.
            var history = new ComposeHistory { Id = now.Stamp(), VirtualId = request.Barcode, DeviceCode = request.WksId, EquipmentCode = request.WksId, StringId = request.StringId, ZR21000 = request.StringId, ReadTimeStamp = now.Stamp(), ReadTimeLucid = now.Lucid() };
            // Insert returns an error text that is empty on success. The history insert runs only
            // when the compose insert succeeded, and the first error is returned with the prefix.
            var err = _iELRepository.Insert(compose);
            if (err.IsEmpty())
            {
                err = _iELRepository.Insert(history);
            }
            return err.IsEmpty() ? "" : "保存排版机信息失败:" + err;
        }
        #endregion

        /// <summary>
        /// 图片服务器地址（按工序取 FTPSetting）和 HTTP 端口（ELHTTPPORT）。
        /// </summary>
        public void GetAllImageTypeaddress(string process_code, out string address, out int port)
        {
            // Sort is matched against the process code for the address row and against the fixed
            // key ELHTTPPORT for the port row.
            FTPSetting server = _fTPSettingRepository.QuerySingle(x => x.Sort == process_code);
            FTPSetting http = _fTPSettingRepository.QuerySingle(x => x.Sort == "ELHTTPPORT");
            // A missing row gives a null address or a port of 0 rather than an exception.
            address = server?.Address;
            port = http?.Port.Int32() ?? 0;
        }
    }
}
