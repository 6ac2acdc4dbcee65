/*
 * Fetches the newest device_code and zr21000 recorded in compose_hist for a serial number, via its
 * assembly_status row.
 */
using System;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService :IService.IEL.IELTestDataService
    {
        public StrandInfo GetStrandInfo(string serial_nbr)
        {
            // Doubles single quotes so the serial stays inside the quoted SQL literal; null stays
            // null.
            string safeSerialNbr = serial_nbr?.Replace("'", "''");
            // The left join keeps the assembly_status row even without history, giving null
            // fields; newest readtime_stamp wins.
            string sql = $@"select  top 1  b.device_code,b.zr21000  from mes_main.dbo.assembly_status   a
                             left join mes_level2_iface.dbo.compose_hist b on b.virtual_id = a.vid and zr21000 is not null
                             where serial_nbr = '{safeSerialNbr}' order by b.readtime_stamp desc";
            // Yields null when the serial has no assembly_status row.
            return _iAssemblyStatusRepository.Query<StrandInfo>(sql, false).FirstOrDefault();

        }
    }
}
