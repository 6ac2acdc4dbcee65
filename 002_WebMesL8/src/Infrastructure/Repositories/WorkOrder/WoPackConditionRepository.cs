/*
 * Reads and writes packing check rules per work order, nameplate power-grade rows, work order
 * label templates and workstation assignments, mostly through raw parameterized SQL run on the
 * inherited Db client. Every value sent as a parameter first goes through ToText, so null inputs
 * become empty strings rather than database NULLs, both in WHERE filters and in written columns.
 * Nameplate rows are matched on work order, product code, family code, power grade, current grade
 * and, in some paths, final grade. Only the bulk nameplate import uses the unit of work's
 * transaction; every other method runs one statement and reports success as one or more affected
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using SqlSugar;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// Tables are named with three-part names in mes_main and mes_level2_iface, so each statement
    /// targets a fixed database whatever the connection's default database is.
    /// </summary>
    public class WoPackConditionRepository : Repository<WoPackCondition>, IWoPackConditionRepository
    {
        /// <summary>
        /// Held so AddNameplateModel can begin, commit and roll back a transaction around its
        /// delete and insert; no other method here uses it directly.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        public WoPackConditionRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
            this._unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Turns any value into parameter text: null gives "", anything else gives its ToString
        /// result. A null key therefore matches rows whose column holds an empty string, not rows
        /// holding NULL.
        /// </summary>
        private static string ToText(object value)
        {
            return value?.ToString() ?? "";
        }

        /// <summary>
        /// Returns every rule row whose WorkOrder equals the given value; an empty list means no
        /// rules are configured for that work order.
        /// </summary>
        public List<WoPackCondition> GetWoPackCondition(string workOrder)
        {
            return Db.Queryable<WoPackCondition>().Where(it => it.WorkOrder == workOrder).ToList();
        }

        /// <summary>
        /// Inserts the whole entity through SqlSugar and returns the affected-row count, normally
        /// 1. No lookup is done first, so the caller decides whether rules already exist.
        /// </summary>
        public int AddWoPackCondition(WoPackCondition model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        /// <summary>
        /// Removes all rule rows for the work order and returns true when at least one existed;
        /// false means nothing matched, not that the statement failed.
        /// </summary>
        public bool DelWoPackCondition(string workOrder)
        {
            string sql = "DELETE from mes_main.dbo.WoPackCondition WHERE WorkOrder = @workOrder";
            return Db.Ado.ExecuteCommand(sql, new { workOrder = ToText(workOrder) }) > 0;
        }

        /// <summary>
        /// Overwrites every check flag on existing rows for model.WorkOrder. It never inserts, so a
        /// work order without a row returns false and must be added with AddWoPackCondition first.
        /// LastUpdateTime comes from the server clock, and null model fields are stored as empty
        /// strings.
        /// </summary>
        public bool UpdateWoPackCondition(WoPackCondition model)
        {
            string sql = @"
UPDATE mes_main.dbo.WoPackCondition
SET CheckProduct = @CheckProduct,
    CheckColor = @CheckColor,
    CheckJboxWireLength = @CheckJboxWireLength,
    CheckJBoxStatus =@CheckJBoxStatus,
    CheckNyResult = @CheckNyResult,
    CheckGlassThickness = @CheckGlassThickness,
    CheckPower = @CheckPower,
    CheckCurrent = @CheckCurrent,
    CheckGrade = @CheckGrade,
    CheckSo = @CheckSo,
    CheckCellColor = @CheckCellColor,
    LastUpdateTime = GETDATE(),
    LastUpdateUser = @LastUpdateUser,
CheckWo =@CheckWo,
CheckGlassSupplier=@CheckGlassSupplier,
CheckFrameThickness=@CheckFrameThickness
WHERE WorkOrder = @WorkOrder";
            return Db.Ado.ExecuteCommand(sql, new
            {
                CheckProduct = ToText(model.CheckProduct),
                CheckColor = ToText(model.CheckColor),
                CheckJboxWireLength = ToText(model.CheckJboxWireLength),
                CheckJBoxStatus = ToText(model.CheckJBoxStatus),
                CheckNyResult = ToText(model.CheckNyResult),
                CheckGlassThickness = ToText(model.CheckGlassThickness),
                CheckPower = ToText(model.CheckPower),
                CheckCurrent = ToText(model.CheckCurrent),
                CheckGrade = ToText(model.CheckGrade),
                CheckSo = ToText(model.CheckSo),
                CheckCellColor = ToText(model.CheckCellColor),
                LastUpdateUser = ToText(model.LastUpdateUser),
                CheckWo = ToText(model.CheckWo),
                CheckGlassSupplier = ToText(model.CheckGlassSupplier),
                CheckFrameThickness = ToText(model.CheckFrameThickness),
                WorkOrder = ToText(model.WorkOrder)
            }) > 0;
        }

        /// <summary>
        /// Fetches nameplate rows matching all five keys exactly, reading vmp through reserved19
        /// plus the timestamps. final_grade is neither filtered nor selected, so several rows
        /// differing only by final grade can all come back, and workorder and final_grade stay
        /// unset on the returned objects.
        /// </summary>
        public List<NameplatePowerGradeConfig> GetNamePlate(string workorder,string product_code, string family_code, string current_grade, string power_grade)
        {
            string sql = @"SELECT[product_code]
                          ,[family_code]
                          ,[power_grade]
                          ,[current_grade]
                          ,[vmp]
                          ,[imp]
                          ,[voc]
                          ,[isc]
                          ,[reserved1]
                          ,[reserved2]
                          ,[reserved3]
                          ,[reserved4]
                          ,[reserved5]
                          ,[reserved6]
                          ,[reserved7]
                          ,[reserved8]
                          ,[reserved9]
                          ,[reserved10]
                          ,[reserved11]
                          ,[reserved12]
                          ,[reserved13]
                          ,[reserved14]
                          ,[reserved15]
                          ,[reserved16]
                          ,[reserved17]
                          ,[reserved18]
                          ,[reserved19]
                          ,[CreatTime]
                          ,[LastUpdateTime]
            FROM[mes_level2_iface].[dbo].[NameplatePowerGradeConfig]
                      where product_code = @product_code and family_code = @family_code and power_grade = @power_grade and current_grade = @current_grade and workorder = @workorder";
            return Db.SqlQueryable<NameplatePowerGradeConfig>(sql).AddParameters(new
            {
                product_code = ToText(product_code),
                family_code = ToText(family_code),
                power_grade = ToText(power_grade),
                current_grade = ToText(current_grade),
                workorder = ToText(workorder)
            }).ToList();
        }

        /// <summary>
        /// Same lookup narrowed by final_grade, but it reads only reserved1 through reserved10, so
        /// reserved11 to reserved19 are left unset on the results even where the table holds
        /// values.
        /// </summary>
        public List<NameplatePowerGradeConfig> GetNamePlateByFinalGrade(string workorder, string product_code, string family_code, string current_grade, string power_grade, string final_grade)
        {
            string sql = @"SELECT[product_code]
                          ,[family_code]
                          ,[power_grade]
                          ,[current_grade]
                          ,[vmp]
                          ,[imp]
                          ,[voc]
                          ,[isc]
                          ,[reserved1]
                          ,[reserved2]
                          ,[reserved3]
                          ,[reserved4]
                          ,[reserved5]
                          ,[reserved6]
                          ,[reserved7]
                          ,[reserved8]
                          ,[reserved9]
                          ,[reserved10]
                          ,[CreatTime]
                          ,[LastUpdateTime]
            FROM[mes_level2_iface].[dbo].[NameplatePowerGradeConfig]
                      where product_code = @product_code and family_code = @family_code and power_grade = @power_grade and current_grade = @current_grade and workorder = @workorder and final_grade=@final_grade";
            return Db.SqlQueryable<NameplatePowerGradeConfig>(sql).AddParameters(new
            {
                product_code = ToText(product_code),
                family_code = ToText(family_code),
                power_grade = ToText(power_grade),
                current_grade = ToText(current_grade),
                workorder = ToText(workorder),
                final_grade = ToText(final_grade)
            }).ToList();
        }


        /// <summary>
        /// Chooses one of two UPDATE statements by Config.Profile. When the profile equals the
        /// literal compared here, it writes reserved1 to reserved10 and also matches final_grade,
        /// touching one grade row; otherwise it writes reserved1 to reserved19 and ignores
        /// final_grade, so every final-grade row under the same five keys gets identical values.
        /// LastUpdateTime is stored as style 120 text, yyyy-mm-dd hh:mi:ss.
        /// </summary>
        public bool UpdateNamePlate(NameplatePowerGradeConfig model)
        {
            string sql = "";
            if (Config.Profile== "蠡县英利") {
                sql = @" UPDATE [mes_level2_iface].[dbo].[NameplatePowerGradeConfig]
                          SET  [vmp] = @vmp
                              ,[imp] = @imp
                              ,[voc] = @voc
                              ,[isc] = @isc
                              ,[reserved1] = @reserved1
                              ,[reserved2] = @reserved2
                              ,[reserved3] = @reserved3
                              ,[reserved4] = @reserved4
                              ,[reserved5] = @reserved5
                              ,[reserved6] = @reserved6
                              ,[reserved7] = @reserved7
                              ,[reserved8] = @reserved8
                              ,[reserved9] = @reserved9
                              ,[reserved10] = @reserved10
                              ,[LastUpdateTime] = CONVERT(varchar(100), GETDATE(), 120)
                          where product_code = @product_code and family_code = @family_code and power_grade = @power_grade and current_grade = @current_grade and workorder = @workorder  and final_grade = @final_grade";
            }
            else {
                sql = @" UPDATE [mes_level2_iface].[dbo].[NameplatePowerGradeConfig]
                          SET  [vmp] = @vmp
                              ,[imp] = @imp
                              ,[voc] = @voc
                              ,[isc] = @isc
                              ,[reserved1] = @reserved1
                              ,[reserved2] = @reserved2
                              ,[reserved3] = @reserved3
                              ,[reserved4] = @reserved4
                              ,[reserved5] = @reserved5
                              ,[reserved6] = @reserved6
                              ,[reserved7] = @reserved7
                              ,[reserved8] = @reserved8
                              ,[reserved9] = @reserved9
                              ,[reserved10] = @reserved10
                              ,[reserved11] = @reserved11
                              ,[reserved12] = @reserved12
                              ,[reserved13] = @reserved13
                              ,[reserved14] = @reserved14
                              ,[reserved15] = @reserved15
                              ,[reserved16] = @reserved16
                              ,[reserved17] = @reserved17
                              ,[reserved18] = @reserved18
                              ,[reserved19] = @reserved19
                              ,[LastUpdateTime] = CONVERT(varchar(100), GETDATE(), 120)
                          where product_code = @product_code and family_code = @family_code and power_grade = @power_grade and current_grade = @current_grade and workorder = @workorder";
            }
            // The parameter object always carries all nineteen reserved values and final_grade;
            // the chosen statement text decides which are used. Returns true when any row matched
            // the WHERE clause.
            return Db.Ado.ExecuteCommand(sql, new
            {
                vmp = ToText(model.vmp),
                imp = ToText(model.imp),
                voc = ToText(model.voc),
                isc = ToText(model.isc),
                reserved1 = ToText(model.reserved1),
                reserved2 = ToText(model.reserved2),
                reserved3 = ToText(model.reserved3),
                reserved4 = ToText(model.reserved4),
                reserved5 = ToText(model.reserved5),
                reserved6 = ToText(model.reserved6),
                reserved7 = ToText(model.reserved7),
                reserved8 = ToText(model.reserved8),
                reserved9 = ToText(model.reserved9),
                reserved10 = ToText(model.reserved10),
                reserved11 = ToText(model.reserved11),
                reserved12 = ToText(model.reserved12),
                reserved13 = ToText(model.reserved13),
                reserved14 = ToText(model.reserved14),
                reserved15 = ToText(model.reserved15),
                reserved16 = ToText(model.reserved16),
                reserved17 = ToText(model.reserved17),
                reserved18 = ToText(model.reserved18),
                reserved19 = ToText(model.reserved19),
                product_code = ToText(model.product_code),
                family_code = ToText(model.family_code),
                power_grade = ToText(model.power_grade),
                current_grade = ToText(model.current_grade),
                workorder = ToText(model.workorder),
                final_grade = ToText(model.final_grade)
            }) > 0;
        }

        /// <summary>
        /// Replaces all nameplate rows of one work order with the imported list. The work order
        /// comes from the first item only and every row is written under it, so items carrying
        /// other work orders are stored under the first one. An empty list throws on list[0] before
        /// any database work.
        /// </summary>
        public bool AddNameplateModel(List<WebMes_L8.Domain.ViewModel.NampeplatModel> list)
        {
            var workorder = list[0].workorder;
            // Resolves product_code and family_code through the work order's product; because the
            // WHERE filters on b.workorder, only products with a matching work order row come
            // back, and the first row is taken.
            string sql = @"SELECT * FROM mes_main.dbo.config_products a 
LEFT JOIN mes_main.dbo.New_WorkOrder_info b ON a.product_code = b.product_code
WHERE b.workorder = @workorder";
            var model = Db.Ado.SqlQuery<config_products>(sql, new { workorder = ToText(workorder) }).FirstOrDefault();
            // Without a product the import stops with false before the transaction starts, so
            // existing nameplate rows stay untouched.
            if (model == null || string.IsNullOrEmpty(model.product_code))
            {
                return false;
            }
            // Delete and insert share one transaction, so a failing insert restores the previous
            // rows instead of leaving the work order with no nameplate data.
            _unitOfWork.BeginTran();
            try
            {
                // Deletes every row of the work order regardless of grade or model, including rows
                // added one at a time through AddNamePlate.
                sql = @"DELETE FROM [mes_level2_iface].[dbo].[NameplatePowerGradeConfig]
WHERE workorder = @workorder";
                Db.Ado.ExecuteCommand(sql, new { workorder = ToText(workorder) });
                string newSql = "";
                // These three values are shared by every row; each tuple refers to the same
                // @product_code, @workorder and @family_code parameters.
                var parameters = new List<SugarParameter>
                {
                    new SugarParameter("@product_code", ToText(model.product_code)),
                    new SugarParameter("@workorder", ToText(workorder)),
                    new SugarParameter("@family_code", ToText(model.family_code))
                };
                // The index is appended to each per-row parameter name to keep names unique across
                // rows, e.g. @stc_vmp0 for the first item and @stc_vmp1 for the second.
                int index = 0;
                foreach (var item in list)
                {
                    // Values map by position: stc_pmax into power_grade, the literal '*' into both
                    // current_grade and final_grade, stc vmp/imp/voc/isc into vmp to isc,
                    // bifaciality through max_series_rating into reserved1 to reserved10,
                    // power_sorting through connector_model into reserved11 to reserved15, and
                    // system_number into nameplate_model_code. Each tuple ends with a comma.
                    newSql += $@"(@product_code, @workorder, @family_code, @stc_pmax{index}, '*'
                            , '*',@stc_vmp{index}, @stc_imp{index}, @stc_voc{index}, @stc_isc{index}
                            , @bifaciality{index}, @bnpi_pmax{index}, @bnpi_vmp{index}, @bnpi_imp{index}, @bnpi_voc{index}, @bnpi_isc{index}, @bsi_isc{index}, @module_T98_max{index}, @max_system_voltage{index}, @max_series_rating{index}
                            , @power_sorting{index}, @weight{index}, @dimensions{index}, @connector_company{index}, @connector_model{index}, @system_number{index}, CONVERT(varchar(100), GETDATE(), 120), CONVERT(varchar(100), GETDATE(), 120)),";
                    // Each item adds twenty-one parameters to the three shared ones, so a two-item
                    // list sends 3 + 2 × 21 = 45 parameters.
                    parameters.Add(new SugarParameter("@stc_pmax" + index, ToText(item.stc_pmax)));
                    parameters.Add(new SugarParameter("@stc_vmp" + index, ToText(item.stc_vmp)));
                    parameters.Add(new SugarParameter("@stc_imp" + index, ToText(item.stc_imp)));
                    parameters.Add(new SugarParameter("@stc_voc" + index, ToText(item.stc_voc)));
                    parameters.Add(new SugarParameter("@stc_isc" + index, ToText(item.stc_isc)));
                    parameters.Add(new SugarParameter("@bifaciality" + index, ToText(item.bifaciality)));
                    parameters.Add(new SugarParameter("@bnpi_pmax" + index, ToText(item.bnpi_pmax)));
                    parameters.Add(new SugarParameter("@bnpi_vmp" + index, ToText(item.bnpi_vmp)));
                    parameters.Add(new SugarParameter("@bnpi_imp" + index, ToText(item.bnpi_imp)));
                    parameters.Add(new SugarParameter("@bnpi_voc" + index, ToText(item.bnpi_voc)));
                    parameters.Add(new SugarParameter("@bnpi_isc" + index, ToText(item.bnpi_isc)));
                    parameters.Add(new SugarParameter("@bsi_isc" + index, ToText(item.bsi_isc)));
                    parameters.Add(new SugarParameter("@module_T98_max" + index, ToText(item.module_T98_max)));
                    parameters.Add(new SugarParameter("@max_system_voltage" + index, ToText(item.max_system_voltage)));
                    parameters.Add(new SugarParameter("@max_series_rating" + index, ToText(item.max_series_rating)));
                    parameters.Add(new SugarParameter("@power_sorting" + index, ToText(item.power_sorting)));
                    parameters.Add(new SugarParameter("@weight" + index, ToText(item.weight)));
                    parameters.Add(new SugarParameter("@dimensions" + index, ToText(item.dimensions)));
                    parameters.Add(new SugarParameter("@connector_company" + index, ToText(item.connector_company)));
                    parameters.Add(new SugarParameter("@connector_model" + index, ToText(item.connector_model)));
                    parameters.Add(new SugarParameter("@system_number" + index, ToText(item.system_number)));
                    index++;
                }
                // Removes only the trailing comma, e.g. "(…0),(…1)," becomes "(…0),(…1)", giving a
                // valid VALUES list.
                newSql = newSql.TrimEnd(',');
                 // The column list must stay in the same order as the tuple built above: 28
                 // columns against 28 values, counting the two GETDATE timestamps.
                 sql = $@" insert into[mes_level2_iface].[dbo].[NameplatePowerGradeConfig]
                         ([product_code],[workorder],[family_code],[power_grade],[current_grade],[final_grade]
                            ,[vmp],[imp],[voc],[isc]
                            ,[reserved1],[reserved2],[reserved3],[reserved4],[reserved5],[reserved6],[reserved7],[reserved8],[reserved9],[reserved10],[reserved11],[reserved12],[reserved13],[reserved14],[reserved15],[nameplate_model_code]
                            ,[CreatTime],[LastUpdateTime])
                            values{newSql}";
                // All rows go in one multi-row INSERT; the commit follows only after it returns
                // without throwing.
                var result = Db.Ado.ExecuteCommand(sql, parameters.ToArray()) > 0;
                _unitOfWork.CommitTran();
                return result;
            }
            catch (Exception)
            {
                // Any exception from the delete or the insert undoes both; the exception itself is
                // discarded and the caller only sees false.
                _unitOfWork.RollBackTran();
                return false;
            }
        }
        /// <summary>
        /// Inserts one nameplate row with reserved1 to reserved10; reserved11 onward and
        /// nameplate_model_code are not written, and final_grade is whatever the caller supplies.
        /// Returns true when the row is inserted.
        /// </summary>
        public bool AddNamePlate(NameplatePowerGradeConfig model)
        {
            string sql = @" insert into[mes_level2_iface].[dbo].[NameplatePowerGradeConfig]
                         ([product_code],[workorder],[family_code],[power_grade],[current_grade],[final_grade]
                            ,[vmp],[imp],[voc],[isc]
                            ,[reserved1],[reserved2],[reserved3],[reserved4],[reserved5],[reserved6],[reserved7],[reserved8],[reserved9],[reserved10]
                            ,[CreatTime],[LastUpdateTime])
                            values(@product_code, @workorder, @family_code, @power_grade, @current_grade
                            , @final_grade,@vmp, @imp, @voc, @isc
                            , @reserved1, @reserved2, @reserved3, @reserved4, @reserved5, @reserved6, @reserved7, @reserved8, @reserved9, @reserved10, CONVERT(varchar(100), GETDATE(), 120), CONVERT(varchar(100), GETDATE(), 120))";
            return Db.Ado.ExecuteCommand(sql, new
            {
                product_code = ToText(model.product_code),
                workorder = ToText(model.workorder),
                family_code = ToText(model.family_code),
                power_grade = ToText(model.power_grade),
                current_grade = ToText(model.current_grade),
                final_grade = ToText(model.final_grade),
                vmp = ToText(model.vmp),
                imp = ToText(model.imp),
                voc = ToText(model.voc),
                isc = ToText(model.isc),
                reserved1 = ToText(model.reserved1),
                reserved2 = ToText(model.reserved2),
                reserved3 = ToText(model.reserved3),
                reserved4 = ToText(model.reserved4),
                reserved5 = ToText(model.reserved5),
                reserved6 = ToText(model.reserved6),
                reserved7 = ToText(model.reserved7),
                reserved8 = ToText(model.reserved8),
                reserved9 = ToText(model.reserved9),
                reserved10 = ToText(model.reserved10)
            }) > 0;
        }

        /// <summary>
        /// Sets Nameplate_Template on the wo_mfg rows of the work order; false when no row matches,
        /// and nothing is inserted in that case.
        /// </summary>
        public bool UpdateWorkOrderLabel(string workorder, string label)
        {
            string sql = "update mes_main.dbo.wo_mfg set Nameplate_Template = @label where workorder = @workorder";
            return Db.Ado.ExecuteCommand(sql, new { label = ToText(label), workorder = ToText(workorder) }) > 0;
        }
        /// <summary>
        /// Same as UpdateWorkOrderLabel but for Border_Template; the two templates are stored in
        /// separate columns and set independently.
        /// </summary>
        public bool UpdateWorkOrderBorderLabel(string workorder, string label)
        {
            string sql = "update mes_main.dbo.wo_mfg set Border_Template = @label where workorder = @workorder";
            return Db.Ado.ExecuteCommand(sql, new { label = ToText(label), workorder = ToText(workorder) }) > 0;
        }

        /// <summary>
        /// Returns every workstation assignment stored for the work order; an empty list means
        /// none.
        /// </summary>
        public List<distributeWksByWo> GetdistributeWksByWo(string workOrder)
        {
            return Db.Queryable<distributeWksByWo>().Where(it => it.workorder == workOrder).ToList();
        }

        /// <summary>
        /// Lists only workstations whose process_code equals the literal "M50"; rows with any other
        /// process code are never returned.
        /// </summary>
        public List<config_workstation> GetdistributeWks()
        {
            return Db.Queryable<config_workstation>().Where(it => it.process_code == "M50").ToList();
        }

        /// <summary>
        /// Inserts the assignment as given and returns the affected-row count; no lookup is done
        /// first, so the caller decides whether a matching assignment already exists.
        /// </summary>
        public int SavedistributeWks(distributeWksByWo model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        /// <summary>
        /// Filters by Id yet returns a list, which is empty when no assignment has that Id.
        /// </summary>
        public List<distributeWksByWo> GetdistributeWksById(int id)
        {
            return Db.Queryable<distributeWksByWo>().Where(it => it.Id == id).ToList();


        }

        /// <summary>
        /// Deletes the assignment with the given Id and returns the number of rows removed, which
        /// is 0 when the Id is unknown.
        /// </summary>
        public int DeletedistributeWks(int id)
        {
            var sql = string.Format("DELETE from mes_main.dbo.DistributeWksByWo WHERE Id = '{0}'" , id );
            return Db.Ado.ExecuteCommand(sql);
        }

        public List<WoPackCondition> GetWoPackCondition(string workOrder, int count)
        {
            return Db.Queryable<WoPackCondition>().Where(it => it.WorkOrder == workOrder && it.PartNeeded != null).ToList();
        }

        public List<WoPackCondition> GetFGPackCondition(string workOrder)
        {
            return Db.Queryable<WoPackCondition>().Where(it => it.WorkOrder == workOrder && it.power_type != null).ToList();
        }
    }
}
