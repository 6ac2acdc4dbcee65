/*
 * Creates, bulk-creates and updates workstation configuration records through the workstation
 * repository, returning an empty string on success and a message text otherwise. Single creation
 * validates the model and rejects an id that already exists. It then inserts the
 * config_workstation row and, depending on the process code, runs a block of SQL that seeds
 * default per-station parameter rows or a packing rule row. Batch creation repeats validation and
 * insertion for each item, collects one message per failed item, and adds a packing rule for two
 * exact process codes. Updating validates the model, checks that the id exists, and hands the
 * change to the repository.
 */
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.ISystem;

namespace WebMes_L8.Application.Services.Service.System
{
    public partial class SystemSettingService : ISystemSettingService
    {
        /// <summary>
        /// Returns "" when AddData reports a positive count, and otherwise the first validation
        /// error, a duplicate message or an add-failure message, so callers test for an empty
        /// string rather than a flag. Exceptions from the repository are not caught here and reach
        /// the caller.
        /// </summary>
        public string AddWorkStation(AddWorkStationModel model)
        {
            AddWorkStationModelValidator validationRules = new AddWorkStationModelValidator();
            ValidationResult results = validationRules.Validate(model);
            if (!results.IsValid)
            {
                // Only the first entry in Errors is reported, so a model that breaks two rules
                // yields just the message of the first one.
                return results.Errors[0].ErrorMessage;
            }

            //检查数据是否重复
            var workStationModels = _configWorkStationRepository.GetWorkStationUnique(model.WksId);
            // Any existing row for this WksId stops creation before anything is written, so a
            // duplicate touches neither the station row nor any parameter row.
            if (workStationModels.Any())
            {
                return Lang.KH2(131749, "数据已存在");
            }
            // work_cell_id and sub_line_id are fixed at "1" and active_flag at 1 for every new
            // station, and LineCode from the model is stored in line_id.
            config_workstation config_Workstation = new config_workstation()
            {
                wks_id = model.WksId,
                wks_desc = model.WksDesc,
                process_code = model.ProcessCode,
                area_code = model.AreaCode,
                line_id = model.LineCode,
                work_cell_id = "1",
                sub_line_id = "1",
                active_flag = 1,
                icb_ecode = model.IcbCode,
                M10_code = model.M10Code,
                agv_code = model.AGVCode
            };

            // The insert count is kept and checked only after the parameter SQL below has run, so
            // the seed statements execute even when this returns zero or less.
            int result = _configWorkStationRepository.AddData(config_Workstation);

            // Doubles every single quote so the id stays inside the quoted SQL literals it is
            // concatenated into, and turns a null id into an empty string; for example ST'1
            // becomes ST''1.
            string wksId = (model.WksId ?? "").Replace("'", "''");

            //为不同制程添加不同参数
            if (model.ProcessCode.Lower() == "iv")
            {
                // Taken only when the lowered process code equals "iv" exactly, so a code such as
                // "piv" falls through to the next branch's substring checks. Each statement is
                // guarded by if not EXISTS on the pair wks_id and parm_name, so parameters already
                // present for this id keep their values and a rerun adds nothing. In the
                // SQL_STRING value, the doubled quotes inside the literal are stored as single
                // quotes, and #BEGINTIME# and #ENDTIME# remain as plain text in the stored query.
                string sql = @"if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='LAST_FILE')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'LAST_FILE', N'MDB文件', N'D:\data\2022-12-12.mdb', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='LAST_RUN_TIME') INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'LAST_RUN_TIME', N'上次运行时间', NULL, '2020-01-01 15:28:29.000', NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='LIMIT_HIGH_TEMP')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'LIMIT_HIGH_TEMP', N'上限温度', N'27', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='LIMIT_LOW_TEMP')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'LIMIT_LOW_TEMP', N'下限温度', N'24', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='LIMIT_TEST_COUNT')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'LIMIT_TEST_COUNT', N'测试记数', N'1000000000', NULL, 0);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='MAX_TIMESPAN') INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'MAX_TIMESPAN', N'最长时间(小时)', NULL, NULL, 48);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='MAXPMAX')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'MAXPMAX', N'功率上限', N'445', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='MDB_CONN')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'MDB_CONN', N'MDB链接字符串(可选,无此记录即为默认)', N'Provider=Microsoft.ACE.OLEDB.12.0;Data Source=MDBPATH;Jet OLEDB:Database Password=YOUR_MDB_PASSWORD', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='MINPMAX')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'MINPMAX', N'功率下限', N'444', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='SQL_STRING') INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'SQL_STRING', N'Access 查询语句', N'SELECT SerialNo,CDate(date & '' ''& TTime),pm as Pmax,Voc,Isc,Vpm,Ipm,FF,EFF,Rs,Rp,RefTemp,temp as TMod,Peak,'''',devTemp  FROM testData where SerialNo is not null and CDate(date & '' ''& TTime) > #BEGINTIME# and CDate(date & '' ''& TTime)< #ENDTIME# order by CDate(date & '' ''& TTime)', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='SW_PMAX') INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'SW_PMAX', N'功率开关(1开启,0关闭)', NULL, NULL, 0);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='SW_TEMP') INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'SW_TEMP', N'温度开关(控制不在温度范围的数据是否上传)', NULL, NULL, 1);";
                // The whole multi-statement batch goes through one ExecuteSql call, and its return
                // value is not inspected, so a problem here surfaces only if the repository
                // throws.
                _configWorkStationRepository.ExecuteSql(sql);
            }
            else if (model.ProcessCode.Lower().Contains("el") || model.ProcessCode.Lower().Contains("jxh") || model.ProcessCode.Lower().Contains("upload")||model.ProcessCode.Lower().Contains("piv")||model.ProcessCode.Lower().Contains("wg"))
            {

                // Taken when the lowered code contains "el", "jxh", "upload", "piv" or "wg" and
                // was not exactly "iv". These are substring matches, so "EL02" or "PIV_A" qualify,
                // and a code containing one of them wins over the p100 and smyz branches below.
                // WKS_TYPE stores the process code as entered, with its quotes doubled.
                string sql = @"if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='BACKUP_DIR') INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'BACKUP_DIR', N'备份路径', N'd:\el_backup', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='FTP_SERVER')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'FTP_SERVER', N'FTP服务器', N'192.168.0.69', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='LAST_RUN_TIME')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'LAST_RUN_TIME', N'上次运行时间', NULL, '2020-10-28 23:42:40.000', NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='PIC_TYPE')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'PIC_TYPE', N'图片类型', N'jpg', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='WKS_TYPE')INSERT INTO mes_level2_iface.dbo.config_wks_attribute([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'WKS_TYPE', N'EL类型', N'" + (model.ProcessCode ?? "").Replace("'", "''") + @"', NULL, NULL);
                                ";
                // Same pattern as the branch above: one call for all statements, with the return
                // value ignored.
                _configWorkStationRepository.ExecuteSql(sql);
            }
            else if (model.ProcessCode.Lower().Contains("p100") || model.ProcessCode.Lower().Contains("p101"))
            {

                // Chosen when the lowered code contains "p100" or "p101" and none of the earlier
                // substrings. It writes one config_pack_rule row with every check flag set to 'N'
                // and pack_qty 30, guarded by wks_id alone. The table has no database prefix, so
                // it resolves in the connection's current database, unlike the attribute rows in
                // the other branches.
                string sql = @"if not EXISTS (select * from config_pack_rule where wks_id='" + wksId + @"') INSERT INTO [dbo].[config_pack_rule]([wks_id], [check_product], [check_wo], [check_power], [check_current], [check_color], [check_grade], [check_so], [check_glass_supplier], [check_glass_thickness], [check_frame_thickness], [check_jbox_wirelength], [pack_qty], [last_update_time], [last_update_user], [last_update_machinename], [check_cell_color], [check_isDemotion_module], [MinPower], [MaxPower], [PowerGrade], [IsWoFrist]) VALUES (N'" + wksId + @"', N'N', N'N', N'N', N'N', N'N', N'N', N'N', N'N', N'N', N'N', N'N', 30, '2019-03-02 15:05:10.033', N'mesadmin', N'host01.example', NULL, NULL, NULL, NULL, NULL, NULL);";
                _configWorkStationRepository.ExecuteSql(sql);
            }
            else if (model.ProcessCode.Lower().Contains("smyz"))
            {
                // Chosen for codes containing "smyz" when no earlier branch matched. It seeds the
                // approve and arrived groups, each with an enabled value of TRUE and empty PLC
                // address, IP, port and protocol, and three scanner groups with empty command,
                // enabled, IP and port values. The empty values are stored as empty strings, not
                // NULL, so the keys exist for the station but hold blanks.
                string sql = @"if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='APPROVE_ENABLED') INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'APPROVE_ENABLED', N'是否放行', N'TRUE', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='APPROVE_PLC_ADDRESS')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'APPROVE_PLC_ADDRESS', N'放行地址', N'', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='APPROVE_PLC_IP')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'APPROVE_PLC_IP', N'放行 IP', N'', null, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='APPROVE_PLC_PORT')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'APPROVE_PLC_PORT', N'放行 端口', N'', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='APPROVE_PLC_PROTOCOL')INSERT INTO mes_level2_iface.dbo.config_wks_attribute([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'APPROVE_PLC_PROTOCOL', N'放行协议', N'', NULL, NULL);

                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='ARRIVED_ENABLED') INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'ARRIVED_ENABLED', N'是否到位', N'TRUE', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='ARRIVED_PLC_ADDRESS')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'ARRIVED_PLC_ADDRESS', N'到位地址', N'', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='ARRIVED_PLC_IP')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'ARRIVED_PLC_IP', N'到位 IP', N'', null, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='ARRIVED_PLC_PORT')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'ARRIVED_PLC_PORT', N'到位 端口', N'', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='ARRIVED_PLC_PROTOCOL')INSERT INTO mes_level2_iface.dbo.config_wks_attribute([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'ARRIVED_PLC_PROTOCOL', N'到位协议', N'', NULL, NULL);

                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='BARCODE1_NETSCANNER_COMMAND') INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'BARCODE1_NETSCANNER_COMMAND', N'扫码枪1触发', N'', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='BARCODE1_NETSCANNER_ENABLED')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'BARCODE1_NETSCANNER_ENABLED', N'扫码枪1启用', N'', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='BARCODE1_NETSCANNER_IP')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'BARCODE1_NETSCANNER_IP', N'扫码枪1 IP', N'', null, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='BARCODE1_NETSCANNER_PORT')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'BARCODE1_NETSCANNER_PORT', N'扫码枪1 端口', N'', NULL, NULL);

                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='BARCODE2_NETSCANNER_COMMAND') INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'BARCODE2_NETSCANNER_COMMAND', N'扫码枪2触发', N'', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='BARCODE2_NETSCANNER_ENABLED')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'BARCODE2_NETSCANNER_ENABLED', N'扫码枪2启用', N'', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='BARCODE2_NETSCANNER_IP')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'BARCODE2_NETSCANNER_IP', N'扫码枪2 IP', N'', null, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='BARCODE2_NETSCANNER_PORT')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'BARCODE2_NETSCANNER_PORT', N'扫码枪2 端口', N'', NULL, NULL);

                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='BARCODE3_NETSCANNER_COMMAND') INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'BARCODE3_NETSCANNER_COMMAND', N'扫码枪3触发', N'', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='BARCODE3_NETSCANNER_ENABLED')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'BARCODE3_NETSCANNER_ENABLED', N'扫码枪3启用', N'', NULL, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='BARCODE3_NETSCANNER_IP')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'BARCODE3_NETSCANNER_IP', N'扫码枪3 IP', N'', null, NULL);
                                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='" + wksId + @"' and parm_name='BARCODE3_NETSCANNER_PORT')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'" + wksId + @"', N'BARCODE3_NETSCANNER_PORT', N'扫码枪3 端口', N'', NULL, NULL);
                                ";
                // Process codes that match none of the four branches get the station row only,
                // with no parameter or pack rule rows.
                _configWorkStationRepository.ExecuteSql(sql);
            }
            // Reached after any parameter SQL, so a failed add still returns the failure message
            // even though seed rows for the id may now exist.
            if (result <= 0)
            {
                return Lang.KH2(132362, "新增失败");
            }
            // An empty string is the success signal for the caller.
            return "";
        }

        /// <summary>
        /// Adds many stations in one call and keeps going past failures. The returned text is the
        /// comma-joined list of per-item messages, so an empty string means no item produced a
        /// message. Unlike AddWorkStation, this does not look up an existing WksId, leaves
        /// icb_ecode and M10_code unset, and runs no parameter SQL.
        /// </summary>
        public string AddWorkStationBatch(AddWorkStationBatchModel model)
        {
            // The sequence is materialised once, so the emptiness check and the loop work on the
            // same items.
            var dataList = model.DataList.ToList();
            if (!dataList.Any())
            {
                // An empty list returns a message rather than "", so callers can tell it apart
                // from a batch where every item succeeded.
                return Lang.KH2(131750, "新增数据为空");
            }
            List<string> lstMsg = new List<string>();

            foreach (var model1 in dataList)
            {
                // Each item has its own try, so an exception from validation, the insert or pack
                // rule creation affects only that item, and the loop moves on.
                try
                {
                    AddWorkStationModelValidator validationRules = new AddWorkStationModelValidator();
                    ValidationResult results = validationRules.Validate(model1);
                    if (!results.IsValid)
                    {
                        // A validation failure is recorded with the item's description and its
                        // first error, and the item is then skipped without touching the database.
                        lstMsg.Add("【站点：" + model1.WksDesc + "】新增失败。" + results.Errors[0].ErrorMessage);
                        continue;
                    }

                    config_workstation config_Workstation = new config_workstation()
                    {
                        wks_id = model1.WksId,
                        wks_desc = model1.WksDesc,
                        process_code = model1.ProcessCode,
                        area_code = model1.AreaCode,
                        agv_code = model1.AGVCode,
                        line_id = model1.LineCode,
                        work_cell_id = "1",
                        sub_line_id = "1",
                        active_flag = 1
                    };

                    // With no duplicate check before it, the repository's handling of a WksId that
                    // already exists decides the outcome here.
                    int result = _configWorkStationRepository.AddData(config_Workstation);
                    // A non-positive count is recorded but does not skip the item, so the pack
                    // rule step below still runs for it.
                    if (result <= 0)
                    {
                        lstMsg.Add(Lang.KH2(132680, "站点：【{0}】新增失败", model1.WksDesc));
                    }

                    // This is a case-sensitive exact comparison: "P100" gets a pack rule but
                    // "p100" or "P100A" does not, whereas AddWorkStation lowers the code and
                    // matches by substring.
                    if (model1.ProcessCode == "P100" || model1.ProcessCode == "P101")
                    {
                        //为PACK制程添加数据
                        var configPackRule = new config_pack_rule()
                        {
                            wks_id = model1.WksId,
                            pack_qty = 31,
                            IsWoFrist = 0
                        };
                        // The rule is inserted as an entity through the pack rule repository with
                        // pack_qty 31 and IsWoFrist 0, not through guarded SQL, so no existence
                        // check is made for this wks_id.
                        _configPackRuleRepository.Insert(configPackRule);
                    }

                }
                catch (Exception)
                {
                    // The exception object is discarded, and only a message naming the station's
                    // description is kept.
                    lstMsg.Add(Lang.KH2(132697, "站点：【{0}】新增失败,请检查数据", model1.WksDesc));
                }

            }

            // For example, three items where only the second fails validation return that one
            // message alone, and two failures return both messages separated by a comma.
            return string.Join(",", lstMsg);
        }

        /// <summary>
        /// Returns "" on success, or the first validation error, a not-found message, the literal
        /// "更新失败" when the repository returns false, or a generic error message after an exception.
        /// </summary>
        public string UpdateWorkStation(UpdateWorkStationModel model)
        {
            // Assigned only in the catch block, because every path through the try returns
            // directly.
            string message = "";
            UpdateWorkStationModelValidator validationRules = new UpdateWorkStationModelValidator();
            ValidationResult results = validationRules.Validate(model);
            if (!results.IsValid)
            {
                return results.Errors[0].ErrorMessage;
            }

            try
            {
                //检查数据是否存在
                var workStationModels = _configWorkStationRepository.GetWorkStationUnique(model.WksId);
                // An id with no existing row ends the update before the repository is asked to
                // change anything.
                if (!workStationModels.Any())
                {
                    return Lang.KH2(131743, "数据不存在");
                }
                // The whole model is passed to the repository, so which columns change is decided
                // there. The false-case text is a fixed string and does not go through Lang.KH2
                // like the other messages.
                return _configWorkStationRepository.UpdateWorkStation(model) ? "" : "更新失败";
            }
            catch (Exception ex)
            {
                // The exception is logged together with its message and stack trace, while the
                // caller receives only the generic text.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                message = Lang.KH2(130666, "执行异常");
            }

            return message;
        }
    }
}
