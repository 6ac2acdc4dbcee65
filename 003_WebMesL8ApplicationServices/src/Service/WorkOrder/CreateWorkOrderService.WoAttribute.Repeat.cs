/*
 * Handles a work order's attribute data, its nameplate grade entries and its manufacturing BOM
 * rows, and reads stock-out records from the warehouse API. The attribute and grade add, delete
 * and update methods return an empty string on success and a localized message on any rejection or
 * caught exception. Most of their writes run in a transaction on _unitOfWork, which is rolled back
 * on a failed step and committed at the end. Adding or deleting an attribute whose option is named
 * 铭牌代码 also rewrites Nameplate_Code in wo_mfg in the same transaction. The MBOM methods report
 * problems by throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.Common;
using WebMes_L8.Domain.Consts;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.ViewModel.Consts;
using WebMes_L8.Domain.ViewModel.Order;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Common;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IEquipmentdataacquisetion;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using RestSharp;
using Apewer.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebMes_L8.Domain.ViewModel.WorkSchedule;
using WebMes_L8.Infrastructure.Extensions;
using System.Security.Cryptography;


namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class CreateWorkOrderService : ICreateWorkOrderService
    {
        #region 获取工单属性信息
        /// <summary>
        /// Passes the work order straight to the repository with no exception handling, so
        /// repository failures reach the caller, unlike the grade read below.
        /// </summary>
        public List<object> GetWoAttributeData(string workOrder)
        {
            var resObj = new List<object>();//result
            return _woAttributeDataRepository.GetAttributeDataListByWo(workOrder);
        }
        #endregion 工单属性信息

        #region 获取工单铭牌等级信息
        public List<object> getWoNamplateGradeData(string workOrder)
        {
            var resObj = new List<object>();//result
            try
            {
                resObj = _woAttributeDataRepository.GetNPGradeData(workOrder);

            }
            catch (Exception ex)
            {
                // Any exception is logged and an empty list is returned, so a caller cannot tell a
                // failure from a work order with no grade rows.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return resObj;
            }
            return resObj;
        }
        #endregion 获取工单铭牌等级信息

        #region 新增工单属性
        public string AddWoAttributeData(AddWoAttributeDataModel model)
        {
            var res = "";//result
            try
            {
                ValidationResult results = new AddWoAttributeDataModelValidator().Validate(model);
                //1、数据有效性验证
                if (!results.IsValid)
                {
                    // Only the first validation error is returned, even when several rules fail.
                    return results.Errors[0].ErrorMessage;
                }
                // A work order may hold each attribute id once; a second add is rejected before
                // any transaction starts.
                var attributeDataList = _woAttributeDataRepository.GetAttributeDataList(model.WorkOrder, model.AttributeId);
                //2、验证是否存在
                if (attributeDataList.Any())
                {
                    return Lang.KH2(131695, "数据已存在，无法新增");
                }
                //3、数据插入
                _unitOfWork.BeginTran();
                List<int> ids = new List<int> { model.AttributeId };
                // The option supplies the stored Code and Description, while Value and ValueDesc
                // come from the caller's Code and Description.
                var attributeOption = _woAttributeOptionRepository.GetAttributeOptionList(ids).FirstOrDefault();
                WoAttributeData woAttributeData = new WoAttributeData
                {
                    AttributeId = model.AttributeId,
                    Code = attributeOption.Code,
                    Description = attributeOption.Name,
                    WorkOrder = model.WorkOrder,
                    CreateUser = model.UserName,
                    CreateTime = DateTime.Now,
                    Value = model.Code,
                    ValueDesc = model.Description,
                };
                // A non-positive count from the insert counts as failure and undoes the
                // transaction.
                if (_woAttributeDataRepository.AddAttributeData(woAttributeData) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131696, "新增失败");
                }
                //4、新增铭牌时，WorkOrders表 铭牌代码字段更新
                if (attributeOption != null && attributeOption.Name == "铭牌代码")
                {
                    // Single quotes are doubled so each value stays inside its SQL literal, e.g.
                    // WorkOrder WO'7 becomes 'WO''7'; a null Code writes an empty string.
                    string sql = "update [dbo].[wo_mfg]  set Nameplate_Code ='" + (model.Code ?? "").Replace("'", "''") + "' where workorder ='" + (model.WorkOrder ?? "").Replace("'", "''") + "'";
                    // Zero updated rows, as when no wo_mfg row has that workorder, rolls back the
                    // attribute insert as well.
                    if (_workOrderRepository.ExecuteSql(sql) <= 0)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131915, "修改工单铭牌代码失败");
                    }
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                // Exceptions are logged with their stack trace and turned into a generic localized
                // message.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }
            return res;
        }
        #endregion

        #region 新增工单铭牌等级属性
        public string AddWoNamplateGradeData(AddNPGradeDataModel model)
        {
            var res = "";//result
            try
            {
                // The duplicate check is passed the whole model; any match blocks the insert.
                var NameplateGradeTypeConfigList = _woAttributeDataRepository.GetNPGrade(model);
                //2、验证是否存在
                if (NameplateGradeTypeConfigList.Any())
                {
                    return Lang.KH2(132559, "数据已存在，无法新增");
                }
                //3、数据插入
                _unitOfWork.BeginTran();
                NameplateGradeTypeConfig nameplateGradeTypeConfig = new NameplateGradeTypeConfig
                {
                    workorder = model.WorkOrder,
                    gradetype = model.GradeType,
                    gradevalue = model.GradeValue,
                };
                // Only a negative result counts as failure here, so a zero count still commits.
                if (_woAttributeDataRepository.AddNPGradeData(nameplateGradeTypeConfig) < 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130605, "新增失败");
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }
            return res;
        }
        #endregion

        #region 删除工单铭牌等级
        public string DeleteWoNamplateGradeData(string ID)
        {
            var res = "";//result
            try
            {
                _unitOfWork.BeginTran();

                // The id string goes to the repository as given; a false result rolls back and
                // returns the localized delete failure.
                if (!_woAttributeDataRepository.DelNPGradeData(ID))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130604, "删除失败");
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }
            return res;
        }
        #endregion

        #region 删除工单属性
        public string DeleteWoAttributeData(DeleteWoAttributeDataModel model)
        {
            var res = "";//result
            try
            {
                //1、数据有效性验证
                if (string.IsNullOrEmpty(model.WorkOrder))
                {
                    return Lang.KH2(131916, "工单不能为空");
                }
                // Ids are materialized once, so the same list drives the lookup and the delete.
                var idList = model.Ids.ToList();
                if (!idList.Any())
                {
                    return Lang.KH2(131917, "未选择任何属性数据");
                }
                // The rows are read before deletion because their AttributeId values are needed
                // afterwards; if none of the ids exist, nothing is deleted.
                var attributeDataList = _woAttributeDataRepository.GetAttributeDataListByIdList(idList);
                //2、验证是否存在
                if (!attributeDataList.Any())
                {
                    return Lang.KH2(131918, "没有数据，无法删除");
                }
                //3、数据删除
                _unitOfWork.BeginTran();
                if (!_woAttributeDataRepository.DelAttributeDataById(idList))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131747, "删除失败");
                }

                //4、删除铭牌时，WorkOrders表 铭牌代码字段更新
                var attributeOption = _woAttributeOptionRepository.GetAttributeOptionList(attributeDataList.Select(s => (int)s.AttributeId).ToList());
                // Options are looked up for the removed rows' AttributeId values; one option named
                // 铭牌代码 among them is enough to clear the work order's Nameplate_Code.
                if (attributeOption != null)
                {
                    if (attributeOption.Find(s => s.Name == "铭牌代码") != null)
                    {
                        // WorkOrder was checked as non-empty above, so Replace is called on it
                        // directly.
                        string sql = "update [dbo].[wo_mfg]  set Nameplate_Code ='' where workorder ='" + model.WorkOrder.Replace("'", "''") + "'";
                        // Zero updated rows rolls back the attribute deletion too.
                        if (_workOrderRepository.ExecuteSql(sql) <= 0)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(131915, "修改工单铭牌代码失败");
                        }
                    }
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }
            return res;
        }
        #endregion

        #region 修改工单属性
        public string UpdateWoAttributeData(UpdateWoAttributeDataModel model)
        {
            var res = "";//result
            try
            {
                ValidationResult results = new UpdateWoAttributeDataModelValidator().Validate(model);
                //1、数据有效性验证
                if (!results.IsValid)
                {
                    return results.Errors[0].ErrorMessage;
                }
                // Any assembly status row for the work order blocks editing; the message says
                // codes have already been generated for it.
                var assemblyStatusList = _assemblyStatusRepository.GetAssemblyStatusByWorkOrder(model.WorkOrder);
                //2、验证是否存在
                if (assemblyStatusList.Any())
                {
                    return Lang.KH2(131899, "工单已生码，无法操作");
                }
                var woAttributeData = _woAttributeDataRepository.GetAttributeDataListById(model.Id);
                if (!woAttributeData.Any())
                {
                    return Lang.KH2(131920, "数据不存在，无法修改");
                }
                //3、数据修改
                if (!_woAttributeDataRepository.UpdateAttributeData(model.Id, model.Description))
                {
                    // Only the description is changed, by row id and without a transaction; a
                    // false result returns a fixed untranslated message.
                    return "修改失败";
                }
                return res;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }
            return res;
        }
        #endregion

        #region 获取可处理审核的领料单
        /// <summary>
        /// Reads stock-out log headers for Config.Profile and, when Config.SecondProfile is set,
        /// again for that profile, appending its rows after the first set.
        /// </summary>
        public List<RStockOutLogMain> getMaterialAuditList(ref string msg)
        {
            string @base = Config.WmsApiUrl;
            string profile = Config.Profile;
            List<RStockOutLogMain> Result = new List<RStockOutLogMain>();

            One.ApiClient client = new One.ApiClient(@base);
            One.ApiClient.Response response = client.Post("WhOpen", "GetStockOutLogMain", new { Profile = profile });
            if (response.Status == "ok")
            {
                // On status "ok", response.Data is serialized with Apewer.Json.From and then
                // deserialized by Newtonsoft into RStockOutLogMain rows.
                List<RStockOutLogMain> apiResponeList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<RStockOutLogMain>>(Apewer.Json.From(response.Data));
                Result.AddRange(apiResponeList);
            }
            else
            {
                // Any other status throws with the API's message, so nothing is returned.
                throw new Exception(response.Message);
            }

            //这里增加判断SecondProfile是否为空，如果不为空，就需要多取一遍
            //这里是为了兼容出现的双Profile情况
            //如果还有第三套那么依次类推
            var Profile02 = Config.SecondProfile;
            if (Profile02.NotEmpty())
            {
                response = client.Post("WhOpen", "GetStockOutLogMain", new { Profile = Profile02 });
                if (response.Status == "ok")
                {
                    List<RStockOutLogMain> apiResponeList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<RStockOutLogMain>>(Apewer.Json.From(response.Data));
                    Result.AddRange(apiResponeList);
                }
                else
                {
                    // A failure on the second profile also throws, discarding the rows already
                    // read for the first.
                    throw new Exception(response.Message);
                }
            }
            return Result;
        }
        #endregion

        #region 添加 MBom 配置
        /// <summary>
        /// 添加 MBom 配置
        /// </summary>
        /// <exception cref="System.ArgumentException"></exception>
        /// <exception cref="System.ArgumentNullException"></exception>
        public config_bom_mfg AddMBomItem(string workorder, string part_nbr)
        {
            // An argument that IsEmpty reports as empty is rejected with ArgumentNullException.
            if (workorder.IsEmpty()) throw new ArgumentNullException("workorder");
            if (part_nbr.IsEmpty()) throw new ArgumentNullException("part_nbr");

            // 先检查是否重复添加
            var exists = _cfgBomMfgRepository.QuerySingle(x => x.workorder == workorder && x.bom_part_nbr == part_nbr);
            // Adding the same part twice returns the existing row unchanged, so the call can be
            // repeated.
            if (exists != null) return exists;

            // 检查工单是否存在
            var wo_mfg = _cfgBomMfgRepository.QuerySingle(x => x.workorder == workorder);
            // The product code is taken from an existing MBOM row of the work order, so a work
            // order with no MBOM rows yet is reported as not existing.
            if (wo_mfg == null) throw new ArgumentException(Lang.First2(30111, "工单【" + workorder + "】不存在。", workorder));

            // The part must appear in the EBOM of that product; the EBOM row is the template
            // copied below.
            var ebom = _cfgBomRepository.QuerySingle(x => x.product_code == wo_mfg.product_code && x.bom_part_nbr == part_nbr);
            if (ebom == null) throw new ArgumentException(Lang.First2(30112, "产品【" + wo_mfg.product_code + "】的 EBOM 中不存在物料【" + part_nbr + "】。", wo_mfg.product_code, part_nbr));

            // Every BOM field is copied from the EBOM row; only workorder comes from the argument.
            var result = new config_bom_mfg
            {
                workorder = workorder,
                product_code = ebom.product_code,
                bom_id = ebom.bom_id,
                bom_part_nbr = ebom.bom_part_nbr,
                is_primary = ebom.is_primary,
                primary_part = ebom.primary_part,
                process_code = ebom.process_code,
                serial_requirement = ebom.serial_requirement,
                uom = ebom.uom,
                part_type = ebom.part_type,
                part_type_desc = ebom.part_type_desc,
                lost_ratio = ebom.lost_ratio,
                gluetype = ebom.gluetype
            };
            _cfgBomMfgRepository.AddSingle(result);
            return result;
        }
        #endregion

        #region 删除 MBom 配置
        /// <summary>
        /// 删除 MBom 配置
        /// </summary>
        /// <exception cref="System.ArgumentNullException"></exception>
        public void DeleteMBomItem(string workorder, string part_nbr)
        {
            if (workorder.IsEmpty()) throw new ArgumentNullException("workorder");
            if (part_nbr.IsEmpty()) throw new ArgumentNullException("part_nbr");

            if (!_cfgBomMfgRepository.DeleteBomMfg(workorder, part_nbr))
            {
                // A false result from the delete becomes a SqlException rather than a returned
                // message.
                throw new SqlException("Delete failed.");
            }
        }
        #endregion

        #region 设置 MBom 供应商
        /// <summary>
        /// 设置 MBom 供应商
        /// </summary>
        /// <exception cref="System.ArgumentNullException"></exception>
        /// <exception cref="System.ArgumentException"></exception>
        /// <exception cref="SqlException"></exception>
        public void SetMBomSupplier(string workorder, string part_nbr, string supplier_code)
        {
            if (workorder.IsEmpty()) throw new ArgumentNullException("workorder");
            if (part_nbr.IsEmpty()) throw new ArgumentNullException("part_nbr");

            var item = _cfgBomMfgRepository.QuerySingle(x => x.workorder == workorder && x.bom_part_nbr == part_nbr);
            // The row is checked first, so a missing part gives an ArgumentException with
            // localized text instead of a SqlException.
            if (item == null) throw new ArgumentException(Lang.First2(30110, "工单【" + workorder + "】的 MBOM 中不存在物料【" + part_nbr + "】。", workorder, part_nbr));

            // supplier_code is passed as given; fewer than one updated row throws.
            if (_cfgBomMfgRepository.SetSupplierCode(workorder, part_nbr, supplier_code) < 1)
            {
                throw new SqlException("Update failed.");
            }
        }
        #endregion
    }
}
