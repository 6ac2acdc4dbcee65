/*
 * Looks up strand details for one serial number by running a raw SQL query through the
 * assembly-status repository, returning the newest history row that has a zr21000 value.
 */
using System;
using System.Linq;
using System.Net.Http;
using WebMes_L8.Application.Dto;
using WebMes_L8.Application.DtoParam;
using WebMes_L8.Application.Services.Base;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain;
using WebMes_L8.Domain.Entity;
using WebMes_L8.Domain.Entity.PTE;
using WebMes_L8.Infrastructure.Interfaces.Base;
using WebMes_L8.Infrastructure.Interfaces.IRepository;
using WebMes_L8.Infrastructure.Interfaces.ITeam;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.PTE;
using WebMes_L8.Infrastructure.Services.Base.L7Tag;
using Apewer;
using Apewer.Source.Web;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel.EL;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
        /// <summary>
        /// Returns null when no assembly_status row has the serial; because of the left join, a
        /// serial without history still yields a row with device_code and zr21000 null.
        /// </summary>
        public StrandInfo GetStrandInfo(string serial_nbr) 
        {
            // Single quotes in the serial are doubled so it stays inside its SQL literal; top 1
            // with descending readtime_stamp keeps only the newest history row.
            string sql = @"select  top 1  b.device_code,b.zr21000  from mes_main.dbo.assembly_status   a
                             left join mes_level2_iface.dbo.compose_hist b on b.virtual_id = a.vid and zr21000 is not null
                             where serial_nbr = '"+ serial_nbr?.Replace("'", "''") + "' order by b.readtime_stamp desc";

            return _iAssemblyStatusRepository.Query<StrandInfo>(sql).FirstOrDefault();
        }

    }
}
