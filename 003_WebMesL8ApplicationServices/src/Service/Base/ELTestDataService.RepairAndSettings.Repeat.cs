/*
 * Handles module repair submissions and looks up lamination line codes, FTP settings and EL image
 * paths. SerialRepair checks the request fields and then the module, the user and the defect-hold
 * records, stopping at the first failure. It then hands one mend visit record to the repair
 * service and reports the outcome through the request's own result and msg fields. The lookup
 * methods build raw SQL with single quotes doubled and run it through repositories, returning the
 * first row, a single field or the whole list.
 */
using ApeWorkflow.Applications;
using AutoMapper;
using DocumentFormat.OpenXml;
using NorreRen;
using EC.Framework.Common.DataHelper;
using EC.Framework.Common.StringHelper;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Server.IISIntegration;
using Microsoft.EntityFrameworkCore;
using SybeTro.Infrastructure.Entity.L8;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Renci.SshNet;
using Renci.SshNet.Common;
using WebMes_L8.Application.Helpers;
using WebMes_L8.Application.Helpers.HandlePackLableds;
using WebMes_L8.Application.ModelValidator;
using WebMes_L8.Application.Services.IService.IBasic;
using WebMes_L8.Application.Services.IService.IDesk;
using WebMes_L8.Application.Services.IService.IDevice;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Application.Services.IService.IL6;
using WebMes_L8.Application.Services.IService.IL8;
using WebMes_L8.Application.Services.IService.IMES;
using WebMes_L8.Application.Services.IService.IProcessCapability;
using WebMes_L8.Application.Services.IService.IProduct;
using WebMes_L8.Application.Services.IService.IProduction;
using WebMes_L8.Application.Services.IService.IStatement;
using WebMes_L8.Application.Services.IService.ISystems;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Core.AppSetConst;
using WebMes_L8.Core.Common.DependecyInjection;
using WebMes_L8.Core.Common.JWT;
using WebMes_L8.Core.DataTableExtensions;
using WebMes_L8.Core.EntityFramework.Enums;
using WebMes_L8.Core.EntityFramework.Exceptions;
using WebMes_L8.Core.EntityFramework.FilterParameter;
using WebMes_L8.Core.EntityFramework.Sql;
using WebMes_L8.Core.Excel;
using WebMes_L8.Core.Extern.Websocket;
using WebMes_L8.Core.ReflectHelper;
using WebMes_L8.Domain.DTO;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Context;
using WebMes_L8.Infrastructure.Entity.Base;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IL6;
using WebMes_L8.Infrastructure.Interfaces.IL8;
using WebMes_L8.Infrastructure.Interfaces.IMES;
using WebMes_L8.Infrastructure.Interfaces.IPRD;
using WebMes_L8.Infrastructure.Interfaces.IQC;
using WebMes_L8.Infrastructure.Interfaces.IQT;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Models.IL6;
using WebMes_L8.Infrastructure.Repository.L6;
using WebMes_L8.Infrastructure.Repository.L8;
using WebMes_L8.Infrastructure.Settings.Base;
using WebMes_L8.Shared.DTO.L8;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.Base;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
        /// <summary>
        /// Returns the same request object it receives, changed in place. Every early return sets
        /// result to false and msg to the reason, so callers read the outcome from those two
        /// fields.
        /// </summary>
        public SerialRepair SerialRepair(SerialRepair request)
        {
            // The checks run in this order, so a request missing several fields reports only the
            // first one missing.
            if (request.serial_nbr.IsEmpty())
            {
                request.result = false;
                request.msg = ("未传入serial_nbr序列号字段，请检查！");
                return request;
            }
            if (request.repair_user.IsEmpty())
            {
                request.result = false;
                request.msg = ("未传入repair_user返修人字段，请检查！");
                return request;
            }
            if (request.repair_date.IsEmpty())
            {
                request.result = false;
                request.msg = ("未传入repair_date返修时间字段，请检查！");
                return request;
            }

            // The module record is needed later because its workorder becomes the visit's
            // schedule_nbr.
            var model = _afterLaminationService.GetstaticInfo(request.serial_nbr);
            if (model == null)
            {
                request.result = false;
                request.msg = Lang.KH2(130740L, "【{0}】: 未找到此组件信息！", request.serial_nbr);
                return request;
            }

            // The repair user must exist as an account; the name is looked up exactly as passed
            // in.
            df_user use = _dfUserRepository.GetUserByName(request.repair_user);
            if (use.IsNull())
            {
                request.result = false;
                request.msg = ($"返修人" + request.repair_user + "账号信息不存在，请检查！");
                return request;
            }

            // Only the first entry's UniqueId is used, so the list just has to be non-empty.
            var qc_list = _repairService.getMendingDefectsUniq(request.serial_nbr);
            if (qc_list == null || qc_list.Count == 0)
            {
                request.result = false;
                request.msg = Lang.KH2(130737L, "未找到不良表扣留信息");
                return request;
            }


            // Builds a mend visit at station MEND with visit type M and status G. The operator
            // fields take the repair user's name.
            qc_visit qv = new qc_visit()
            {
                create_date = DateTime.Now,
                exterior_grade = "",
                Mark = DateTime.Now.ToString("yyyy-MM-dd~hh:mm:ss~fff"),
                MendingOperator = use.IsNull() ? "admin" : request.repair_user,
                Operator = use.IsNull() ? "admin" : request.repair_user,
                schedule_nbr = model.workorder,
                serial_nbr = request.serial_nbr,
                serial_status = "G",
                visit_type = "M",
                wks_id = "MEND",
                UniqueId = qc_list[0].UniqueId,
                changeNumber = 0,
                changeLot = ""
            };
            // This replaces the timestamp Mark set in the initializer, so the stored Mark is this
            // fixed text.
            qv.Mark = "返修换片";
            List<qc_visit> qc_visits = new List<qc_visit>();
            qc_visits.Add(qv);

            // ChangeDefects reports an error as a message string; a null or empty string counts as
            // success.
            var re = _repairService.ChangeDefects(request.serial_nbr, qc_visits);

            if (!string.IsNullOrEmpty(re))
            {
                request.result = false;
                request.msg = re;
                return request;
            }

            // result is set to true on success.
            request.result = true;
            request.msg = Lang.KH2(130742L, "【{0}】: 返修成功", request.serial_nbr);
            return request;
        }
        /// <summary>
        /// Joins the module's assembly status to the branching config by work order. Because the
        /// join is a left join, a module with no branching row still gives a row, but its linecode
        /// is null. The method returns null when no row is found.
        /// </summary>
        public string GetLaminatSetting(LaminatSettingRequest request)
        {
            // Doubling single quotes keeps the serial inside the SQL literal, for example O'B
            // becomes O''B.
            var sql = @"select linecode from mes_main.dbo.assembly_status st 
                             left join  mes_main.[dbo].[config_laminat_branching] br on st.workorder=br.workorder
                             where st.serial_nbr = '" + request.serial_nbr?.Replace("'", "''") + "'  ";
            // This runs through the FTP setting repository even though it reads linecode; only the
            // first row is kept.
            var ftpsetting = _fTPSettingRepository.GetBySQL(sql)?.FirstOrDefault();
            return ftpsetting?.linecode;
        }
        /// <summary>
        /// Returns the first FTPSetting row whose Sort matches, or null when the repository returns
        /// null or no rows.
        /// </summary>
        public object GetFtpSetting(string sort)
        {
            string sql = @"select * from mes_main.[dbo].[FTPSetting] where Sort ='" + sort?.Replace("'", "''") + "'";
            var lstdata = _fTPSettingRepository.GetBySQL(sql);
            if (lstdata == null)
            {
                return null;
            }
            return lstdata.FirstOrDefault();
        }
        /// <summary>
        /// Returns every FTPSetting row unfiltered, passing the repository's list straight through.
        /// </summary>
        public List<object> GetFtpSetting()
        {
            string sql = @"select * from mes_main.[dbo].[FTPSetting] ";
            var lstdata = _fTPSettingRepository.GetBySQL(sql);
            return lstdata;
        }


        /// <summary>
        /// Picks the newest EL record for the module and the given process code. The process filter
        /// sits in the join, so a module with no matching EL row still returns a row with a null
        /// el_path. An empty string is returned only when the module has no assembly status row.
        /// </summary>
        public string GetPicUrl(string serialNbr, string sort)
        {
            var lstSql = @"SELECT top 1 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr
                FROM assembly_status b 
                left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code='" + sort?.Replace("'", "''") + @"'
                left join pack_pallets c on b.pallet_nbr=c.pallet_nbr where b.serial_nbr= '" + serialNbr?.Replace("'", "''") + "' order by a.wks_visit_date desc";
            var lst = _iAssemblyStatusRepository.GetAssemblyStatusBySql(lstSql);
            var data = lst.FirstOrDefault();
            if (data != null)
            {
                return data.el_path;
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Returns all EL image records for the module under any of the given process codes, newest
        /// first.
        /// </summary>
        public List<GetPictureInfo> GetPicUrl(string serialNbr, params string[] sort) 
        {
            //拼接sort 
            string strSort = "";  // and ( a.process_code='123' or a.process_code='23' )
            // For sort {"A","B"} this builds " and ( a.process_code='A' or a.process_code='B' )"
            // with extra spaces. A null item ends up as an empty-string code.
            foreach (var item in sort)
            {
                if (!strSort.IsEmpty())
                {
                    strSort += " or ";
                }
                else
                {
                    strSort += " and ( ";
                }

                strSort += "  a.process_code= '" + item?.Replace("'", "''") + "' ";
            }
            // With no sort values, strSort stays empty and no bracket is added, so the query
            // returns every EL row for the serial.
            if (strSort.Length > 0)
            {
                strSort += " )";
            }



            // TOP 99999 limits how many rows come back; ordering by visit date descending puts the
            // newest image first.
            var lstSql = @"SELECT top 99999   a.wks_visit_date, a.process_code, a.el_path
                FROM   mes_level2_iface.dbo.el a   
                  where a.serial_nbr= '" + serialNbr?.Replace("'", "''") + "' " + strSort + " order by a.wks_visit_date desc";

            var lst = _iAssemblyStatusRepository.Query<GetPictureInfo>(lstSql);



            return lst.ToList();
        }
    }
}
