/*
 * Repairs a module by replacing its cells, and looks up a module's lamination line, FTP settings
 * and EL image paths. SerialRepair checks the request fields, then the module, the repair user and
 * the held defect records. It then builds one qc_visit record and hands it to the repair service's
 * ChangeDefects. The outcome is written onto the same request object that is returned. The lookup
 * methods build raw SQL text and pass every interpolated value through EscapeSql before the
 * repositories run it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Microsoft.CSharp.RuntimeBinder;
using NPOI.HSSF.Util;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Application.Services.IService.IProduction;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {

        #region 返修换片
        /// <summary>
        /// 返修换片
        /// </summary>
        /// <param name="request">
        ///  serial_nbr:     序列号
        ///  repair_user:    返修人
        ///  repair_date:    返修时间
        /// </param>
        /// <returns></returns>
        public SerialRepair SerialRepair(SerialRepair request)
        {
            #region 判断传参
            // Checking stops at the first missing field. The request object doubles as the
            // response, so callers read result and msg from the object they passed in.
            if (request.serial_nbr.IsEmpty())
            {
                request.result = false;
                request.msg = "未传入serial_nbr序列号字段，请检查！";
                return request;
            }
            if (request.repair_user.IsEmpty())
            {
                request.result = false;
                request.msg = "未传入repair_user返修人字段，请检查！";
                return request;
            }
            if (request.repair_date.IsEmpty())
            {
                request.result = false;
                request.msg = "未传入repair_date返修时间字段，请检查！";
                return request;
            }

            #endregion

            #region 数据库验证
            //组件信息
            AssStaticInf staticInfo = _afterLaminationService.GetstaticInfo(request.serial_nbr);
            if (staticInfo == null)
            {
                request.result = false;
                request.msg = Lang.KH2(130740L, "【{0}】: 未找到此组件信息！", request.serial_nbr);
                return request;
            }

            //返修人信息
            df_user user = _dfUserRepository.GetUserByName(request.repair_user);
            if (user.IsNull())
            {
                request.result = false;
                request.msg = "返修人" + request.repair_user + "账号信息不存在，请检查！";
                return request;
            }

            // At least one held defect record is required because the visit below reads UniqueId
            // from the first element through dynamic binding. That lookup and the string cast are
            // resolved at runtime and throw a RuntimeBinderException if the member is absent or
            // not a string.
            List<object> mendingDefects = _repairService.getMendingDefectsUniq(request.serial_nbr);
            if (mendingDefects == null || mendingDefects.Count == 0)
            {
                request.result = false;
                request.msg = Lang.KH2(130737L, "未找到不良表扣留信息");
                return request;
            }

            // The visit is stamped with the server's current local time; repair_date is only
            // checked for presence. The module's work order comes from its static info, and the
            // UniqueId ties the visit to the first held defect.
            qc_visit qc_visit = new qc_visit()
            {
                create_date = DateTime.Now,
                exterior_grade = "",
                MendingOperator = user.IsNull() ? "admin" : request.repair_user,
                Operator = user.IsNull() ? "admin" : request.repair_user,
                schedule_nbr = staticInfo.workorder,
                serial_nbr = request.serial_nbr,
                serial_status = "G",
                visit_type = "M",
                wks_id = "MEND",
                changeNumber = 0,
                changeLot = "",
                Mark = "返修换片",
                UniqueId = (string)((dynamic)mendingDefects[0]).UniqueId
            };

            List<qc_visit> visits = new List<qc_visit>();
            visits.Add(qc_visit);

            // A null or empty string from ChangeDefects means success. Any other text is passed
            // back unchanged as the failure message.
            var msg = _repairService.ChangeDefects(request.serial_nbr, visits);
            if (!string.IsNullOrEmpty(msg))
            {
                request.result = false;
                request.msg = msg;
                return request;
            }

            request.result = true;
            request.msg = Lang.KH2(130742L, "【{0}】: 返修成功", request.serial_nbr);

            #endregion

            return request;
        }
        #endregion

        /// <summary>
        /// 获取层压设置
        /// </summary>
        /// <returns></returns>
        public string GetLaminatSetting(LaminatSettingRequest request)
        {
            // Because of the left join, a serial whose work order has no branching row yields a
            // null linecode, and an unknown serial yields no row. Both cases return null.
            string sql = @"select linecode from mes_main.dbo.assembly_status st 
                             left join  mes_main.[dbo].[config_laminat_branching] br on st.workorder=br.workorder
                             where st.serial_nbr = '" + EscapeSql(request.serial_nbr) + @"'  ";
            dynamic info = _fTPSettingRepository.GetBySQL(sql)?.FirstOrDefault();
            return info?.linecode;

        }



        /// <summary>
        /// 获取Ftp设置信息C1snail C2EL C4PL
        /// </summary>
        /// <param name="sort">排序</param>
        /// <returns></returns>
        public object GetFtpSetting(string sort)
        {
            var sql = @"select * from [dbo].[FTPSetting] where Sort ='" + EscapeSql(sort) + "'";
            var info = _fTPSettingRepository.GetBySQL(sql);
            // A null result from the repository and an empty list both lead to null, the latter
            // through FirstOrDefault.
            if (info == null)
            {
                return null;
            }
            return info.FirstOrDefault();
        }

        /// <summary>
        /// 获取ftp设置
        /// </summary>
        /// <returns></returns>
        public List<object> GetFtpSetting()
        {
            // Returns every row unfiltered.
            var sql = @"select * from [dbo].[FTPSetting] ";
            return _fTPSettingRepository.GetBySQL(sql);
        }



        /// <summary>
        /// 查询图片地址
        /// </summary>
        /// <param name="serialNbr">序列号</param>
        public string GetPicUrl(string serialNbr, string sort)
        {
            // TOP 1 with a descending visit date picks the latest EL record for that process code.
            // Because el is left-joined, a known serial with no such record still yields a row
            // with a null el_path, while an unknown serial yields no row and "" is returned.
            var sql =
                $@"SELECT top 1 b.serial_nbr,a.wks_id,a.wks_visit_date,a.el_grade,a.process_code,a.el_path,b.pallet_nbr,c.container_nbr
                FROM assembly_status b 
                left join mes_level2_iface.dbo.el a on a.serial_nbr=b.serial_nbr and a.process_code='{EscapeSql(sort)}'
                left join pack_pallets c on b.pallet_nbr=c.pallet_nbr where b.serial_nbr= '{EscapeSql(serialNbr)}' order by a.wks_visit_date desc";
            dynamic data = _iAssemblyStatusRepository.GetAssemblyStatusBySql(sql).FirstOrDefault();
            if (data != null)
            {
                return data.el_path;
            }
            return "";
        }

        /// <summary>
        /// 查询图片
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <param name="sort"></param>
        /// <returns></returns>
        public List<GetPictureInfo> GetPicUrl(string serialNbr, params string[] sort)
        {
            // Builds an optional filter. For example, sort {"A","B"} gives " and (
            // a.process_code= 'A'  or   a.process_code= 'B' )". An empty sort leaves the filter
            // empty, so every EL record of the serial is returned.
            string sortStr = "";
            foreach (var item in sort)
            {
                if(!sortStr.IsEmpty())
                {
                    sortStr += " or ";
                }
                else
                {
                    sortStr += " and ( ";
                }
                sortStr += "  a.process_code= '"+ EscapeSql(item) + "' ";
            }
            // The parenthesis is closed only when one was opened.
            if (sortStr.Length > 0) sortStr += " )";

            // The process_code column returned here holds the df_processes description and is null
            // when no process matches. Rows are capped at 99999.
            var sql =
                $@"SELECT top 99999   a.wks_visit_date, b.descriptions process_code,a.el_path
                FROM   mes_level2_iface.dbo.el a   
				 left join mes_main.dbo.df_processes b on a.process_code = b.process_code
                  where a.serial_nbr= '{EscapeSql(serialNbr)}' {sortStr} order by a.wks_visit_date desc";
            return _iAssemblyStatusRepository.Query<GetPictureInfo>(sql, false).ToList();
        }

        private static string EscapeSql(string value)
        {
            // Doubles single quotes so a value cannot end the SQL string literal early. A null
            // stays null, which concatenation and interpolation turn into an empty string.
            return value?.Replace("'", "''");
        }
    }
}
