/*
 * Copies nameplate parameter settings from a reference work order onto the power and current
 * grades of a target work order. The target's stored configs and grade rows are loaded along with
 * the reference's, and the call is rejected if the target has no usable grades or the reference
 * lacks configs or usable grades. Each target grade pair is matched to a reference grade row and
 * then to a reference config. The copied values either overwrite an existing target config or seed
 * a new one. All writes are queued and run in one unit-of-work call, while per-grade mismatches
 * are collected into the returned text rather than thrown.
 */
using System.Collections.Generic;
using Apewer;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Net.Http;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Infrastructure.Entity.L8;
using Microsoft.AspNetCore.Http;
using AutoMapper;
using WebMes_L8.Infrastructure;
using Microsoft.AspNetCore.Http.Features;
using System.Collections.Concurrent;
using System.Diagnostics.Contracts;
using Newtonsoft.Json.Linq;
using System.Data.Common;
using NPOI.SS.Formula.Functions;
using ICSharpCode.SharpZipLib.Zip;
using NPOI.OpenXmlFormats.Dml;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class WorkOrderSettingService : IWorkOrderSettingService
    {
        /// <summary>
        /// Returns null when no message was collected; otherwise it returns the concatenated
        /// messages for target grade pairs that have no matching row in the reference grade list.
        /// </summary>
        public string CopyNamePlateModleSetting(string workorder, string reference, string username)
        {
            // Both work orders are required; a value that IsEmpty reports as empty raises
            // ArgumentNullException before any repository is read.
            if (workorder.IsEmpty()) throw new ArgumentNullException(nameof(workorder));
            if (reference.IsEmpty()) throw new ArgumentNullException(nameof(reference));

            string res = string.Empty;
            // The target's existing configs may be empty, in which case every usable grade goes to
            // the insert branch below.
            var configs = _normalGearRepository.GetNamePlatePowerGradeConfig(workorder);
            // Only grade rows with both power grade and current grade set take part; if none
            // remain, the localized message 21328 is thrown.
            var nameCuttentList = GetNamePlatePower(workorder).FindAll(x => x.功率等级 != null && x.电流等级 != null);
            if (nameCuttentList.Count == 0)
            {
                throw new Exception(Lang.First2(21328, "工单【{0}】未维护正常档位，无法导入。", workorder));
            }
            // The reference must already hold at least one stored config, or message 21329 is
            // thrown.
            var referenceConfigs = _normalGearRepository.GetNamePlatePowerGradeConfig(reference);
            if (referenceConfigs.Count == 0)
            {
                throw new Exception(Lang.First2(21329, "参考工单【{0}】未维护铭牌参数设置，无法导入。", reference));
            }
            // Reference grade rows are filtered the same way as the target's, and an empty result
            // throws message 21330.
            var referenceList = GetNamePlatePower(reference).FindAll(x => x.功率等级 != null && x.电流等级 != null);
            if (referenceList.Count == 0)
            {
                throw new Exception(Lang.First2(21330, "参考工单【{0}】不存在有效的铭牌参数设置，无法导入。", reference));
            }
            // Changes are only collected here, so no row is written until every target grade has
            // been evaluated.
            var addList = new List<NameplatePowerGradeConfig>();
            var updateList = new List<NameplatePowerGradeConfig>();
            //上次档位存在的数据修改掉
            foreach (var name in nameCuttentList)
            {
                //档次是否在现有的档次中
                var config = configs.Find(x => x.workorder == name.工单 && x.power_grade == name.功率等级 && x.current_grade == name.电流等级);
                // A config that matches on work order, power grade and current grade is updated in
                // place; otherwise a new one is built.
                if (config.NotNull())
                {
                    // The reference grade row is matched by the grade pair only, not by work
                    // order.
                    var rule = referenceList.Find(x => x.功率等级 == name.功率等级 && x.电流等级 == name.电流等级);
                    //在参考工单中是否存在
                    if (rule != null)
                    {
                        // The matched row's own work order and grades locate the reference config;
                        // if none is found, the grade is skipped without adding a message to res.
                        var refConfig = referenceConfigs.Find(x => x.workorder == rule.工单 && x.power_grade == rule.功率等级 && x.current_grade == rule.电流等级);
                        if (refConfig != null)
                        {
                            // The voltage and current values, lrmq, nameplate and reserved1 to
                            // reserved19 are copied, while product, family, grades, final_grade
                            // and CreatTime keep the target's values.
                            config.voc = refConfig.voc;
                            config.isc = refConfig.isc;
                            config.vmp = refConfig.vmp;
                            config.imp = refConfig.imp;
                            config.lrmq = refConfig.lrmq;
                            config.nameplate = refConfig.nameplate;

                            config.reserved1 = refConfig.reserved1;
                            config.reserved2 = refConfig.reserved2;
                            config.reserved3 = refConfig.reserved3;
                            config.reserved4 = refConfig.reserved4;
                            config.reserved5 = refConfig.reserved5;
                            config.reserved6 = refConfig.reserved6;
                            config.reserved7 = refConfig.reserved7;
                            config.reserved8 = refConfig.reserved8;
                            config.reserved9 = refConfig.reserved9;
                            config.reserved10 = refConfig.reserved10;
                            config.reserved11 = refConfig.reserved11;
                            config.reserved12 = refConfig.reserved12;
                            config.reserved13 = refConfig.reserved13;
                            config.reserved14 = refConfig.reserved14;
                            config.reserved15 = refConfig.reserved15;
                            config.reserved16 = refConfig.reserved16;
                            config.reserved17 = refConfig.reserved17;
                            config.reserved18 = refConfig.reserved18;
                            config.reserved19 = refConfig.reserved19;
                            config.LastUpdateTime = DateTime.Now;
                            updateList.Add(config);
                        }
                    }
                    else
                    {
                        // Messages are appended with no separator, so two missing grade pairs
                        // produce two sentences run together.
                        res += Lang.First2(21331, "参考工单【{0}】不存在功率档【{1}】电流档【{2}】的铭牌参数设置，无法导入。", reference, name.功率等级, name.电流等级);
                    }
                }
                else
                {
                    // This is the same two-step reference lookup as the update branch, used for
                    // grade pairs that have no config on the target yet.
                    var rule = referenceList.Find(x => x.功率等级 == name.功率等级 && x.电流等级 == name.电流等级);
                    if (rule != null)
                    {
                        var refConfig = referenceConfigs.Find(x => x.workorder == rule.工单 && x.power_grade == rule.功率等级 && x.current_grade == rule.电流等级);
                        if (refConfig != null)
                        {
                            // The new row takes its product code, family code and work order from
                            // the target grade row, and its grades, values and final_grade from
                            // the reference config.
                            var configM = new NameplatePowerGradeConfig();
                            configM.product_code = name.product_code;
                            configM.family_code = name.family_code;
                            configM.workorder = name.工单;
                            configM.power_grade = refConfig.power_grade;
                            configM.current_grade = refConfig.current_grade;
                            configM.vmp = refConfig.vmp;
                            configM.imp = refConfig.imp;
                            configM.voc = refConfig.voc;
                            configM.isc = refConfig.isc;
                            configM.lrmq = refConfig.lrmq;
                            configM.nameplate = refConfig.nameplate;

                            configM.reserved1 = refConfig.reserved1;
                            configM.reserved2 = refConfig.reserved2;
                            configM.reserved3 = refConfig.reserved3;
                            configM.reserved4 = refConfig.reserved4;
                            configM.reserved5 = refConfig.reserved5;
                            configM.reserved6 = refConfig.reserved6;
                            configM.reserved7 = refConfig.reserved7;
                            configM.reserved8 = refConfig.reserved8;
                            configM.reserved9 = refConfig.reserved9;
                            configM.reserved10 = refConfig.reserved10;
                            configM.reserved11 = refConfig.reserved11;
                            configM.reserved12 = refConfig.reserved12;
                            configM.reserved13 = refConfig.reserved13;
                            configM.reserved14 = refConfig.reserved14;
                            configM.reserved15 = refConfig.reserved15;
                            configM.reserved16 = refConfig.reserved16;
                            configM.reserved17 = refConfig.reserved17;
                            configM.reserved18 = refConfig.reserved18;
                            configM.reserved19 = refConfig.reserved19;
                            configM.CreatTime = DateTime.Now;
                            configM.LastUpdateTime = DateTime.Now;
                            // NotacoriaCode and Key start empty and Flag is set to 1 on every
                            // inserted row.
                            configM.NotacoriaCode = "";
                            configM.Key = "";
                            configM.Flag = 1;
                            configM.final_grade = refConfig.final_grade;
                            addList.Add(configM);
                        }
                    }
                    else
                    {
                        res += Lang.First2(21331, "参考工单【{0}】不存在功率档【{1}】电流档【{2}】的铭牌参数设置，无法导入。", reference, name.功率等级, name.电流等级);
                    }
                }
            }
            // Reads came from _normalGearRepository, but writes go through
            // _woPackConditionRepository inside a single InTran call, with all updates issued
            // before any insert.
            _unitOfWork.InTran(() =>
            {
                if (updateList.Count > 0)
                    foreach (var item in updateList)
                        _woPackConditionRepository.UpdateNamePlate(item);
                if (addList.Count > 0)
                    foreach (var item in addList)
                        _woPackConditionRepository.AddNamePlate(item);
            });
            // An empty res is turned into null, so a null result means no grade pair was reported
            // as missing.
            return res.NotEmpty() ? res : null;
        }
    }
}
