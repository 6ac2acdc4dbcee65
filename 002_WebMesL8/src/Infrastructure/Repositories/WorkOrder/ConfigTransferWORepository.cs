/*
 * Reads and maintains rows of the config_transfer_wo table through the Db client inherited from
 * the base repository. Each row ties a work order, final grade, power grade, current grade and QC
 * type to power and current ranges, an ex_workorder and a grade type. Inserts go through
 * Insertable, while updates and deletes run hand-written SQL keyed on those five columns. GetList
 * reports a NULL current_grade as an empty string, and the update and delete methods turn a blank
 * grade back into a NULL-or-empty match. Two helpers also read work orders from wo_mfg and run
 * caller-supplied SQL.
 */
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class ConfigTransferWORepository : Repository<config_transfer_wo>, IConfigTransferWORepository
    {
        public ConfigTransferWORepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Returns the affected row count from the insert, normally 1 for one model.
        /// </summary>
        public int AddTWOData(config_transfer_wo model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }
        /// <summary>
        /// Deletes every row matching the five key columns and returns the KH2 success text, an
        /// empty string when nothing matched, or the KH2 error text carrying the exception message.
        /// </summary>
        public string DelData(config_transfer_wo model)
        {
            int defaultUpperCurrent = 100;
            string sql = $@"  delete from  [mes_main].[dbo].[config_transfer_wo] 
                          where  workorder=@workorder 
                                and final_grade=@final_grade 
                                and power_grade=@power_grade
                                and current_grade=@current_grade
                                and qc_type=@qc_type  ";
            // SQL equality never matches NULL, so a blank grade needs its own predicate that
            // matches both NULL and '' rows, the forms GetList shows as empty. Only null or ""
            // takes this path, so a grade of spaces is still compared with equality. The model
            // passed in is changed here.
            if (String.IsNullOrEmpty(model.current_grade))
            {
                model.current_grade = null;
                model.lower_current = 0;
                model.upper_current = defaultUpperCurrent;
                sql = $@"   delete from  [mes_main].[dbo].[config_transfer_wo] 
                          where  workorder=@workorder 
                                and final_grade=@final_grade 
                                and power_grade=@power_grade
                                and (current_grade is null OR current_grade='')
                                and qc_type=@qc_type  ";
            }
            try
            {
                int rows = Db.Ado.ExecuteCommand(sql, new { workorder = model.workorder, final_grade = model.final_grade, power_grade = model.power_grade, current_grade = model.current_grade, qc_type = model.qc_type });
                if (rows > 0)
                {
                    return WebMes_L8.Lang.KH2(132678L, "删除成功").ToString();
                }
                else
                {
                    return "";
                }

            }
            catch (Exception ex)
            {
                return global::WebMes_L8.Lang.KH2(132676L, "删除异常", new string[] { ex.Message }).ToString();
            }
        }




        /// <summary>
        /// Returns every row for one work order, with current_grade as stored, so NULL is not
        /// mapped to '' here.
        /// </summary>
        public List<config_transfer_wo> GetDetailList(string workOrder)
        {
            // NOLOCK reads without waiting on locks, so rows written by uncommitted transactions
            // may appear.
            string sql = "select * from [mes_main].[dbo].[config_transfer_wo] WITH(NOLOCK) where workorder = @workorder";
            return Db.SqlQueryable<config_transfer_wo>(sql).AddParameters(new { workorder = workOrder }).ToList();


        }
        public List<config_transfer_wo> GetList()
        {
            // isnull turns a NULL current_grade into '', so callers see one blank form for both
            // stored variants.
            String sql = @"select  [workorder]
      ,[final_grade]
      ,[lower_power]
      ,[upper_power]
      ,[power_grade]
      ,[lower_current]
      ,[upper_current]
      ,isnull([current_grade],'') current_grade
      ,[qc_type]
      ,[ex_workorder]
      ,[grade_type] 
       from [mes_main].[dbo].[config_transfer_wo] WITH(NOLOCK) ";
            return Db.SqlQueryable<config_transfer_wo>(sql).ToList();

        }

        /// <summary>
        /// Updates ranges, ex_workorder and grade_type for rows matching the five key columns,
        /// returning the row count as a string, such as "2", or "" when none matched. Database
        /// exceptions are not caught here and reach the caller.
        /// </summary>
        public string UpdateData(config_transfer_wo model)
        {
            int defaultUpperCurrent = 100;
            string sql = $@"  update [mes_main].[dbo].[config_transfer_wo] 

                        set lower_power=@lower_power,upper_power=@upper_power,lower_current=@lower_current,upper_current=@upper_current,ex_workorder=@ex_workorder,grade_type=@grade_type
                         where  workorder=@workorder 
                                and final_grade=@final_grade 
                                and power_grade=@power_grade
                                and current_grade=@current_grade
                                and qc_type=@qc_type  ";
            // Unlike DelData, whitespace-only grades also count as blank here. Matched rows then
            // get a current range of 0 to 100, because these overwritten values are sent as
            // parameters.
            if (String.IsNullOrWhiteSpace(model.current_grade))
            {
                model.current_grade = null;
                model.lower_current = 0;
                model.upper_current = defaultUpperCurrent;
                sql = $@"  update [mes_main].[dbo].[config_transfer_wo] 
                        set lower_power=@lower_power,upper_power=@upper_power,lower_current=@lower_current,upper_current=@upper_current,ex_workorder=@ex_workorder,grade_type=@grade_type
                         where  workorder=@workorder 
                                and final_grade=@final_grade 
                                and power_grade=@power_grade
                                and (current_grade is null OR current_grade='')
                                and qc_type=@qc_type  ";
            }
            int num = Db.Ado.ExecuteCommand(sql, new { workorder = model.workorder, final_grade = model.final_grade, lower_power = model.lower_power, upper_power = model.upper_power, power_grade = model.power_grade, lower_current = model.lower_current, upper_current = model.upper_current, current_grade = model.current_grade, qc_type = model.qc_type, ex_workorder = model.ex_workorder, grade_type = model.grade_type });
            return num > 0 ? num.ToString() : "";

        }

        /// <summary>
        /// Returns null rather than an empty list when the query throws, so callers must check for
        /// null.
        /// </summary>
        public List<WorkorderModel> GetWorkOrderList()
        {

            string strsql = "select workorder,area_code from [mes_main].[dbo].[wo_mfg] WITH(NOLOCK) ";
            try
            {
                return Db.SqlQueryable<WorkorderModel>(strsql).ToList();
            }
            catch (Exception e)
            {
                return null;
            }
        }


        /// <summary>
        /// Runs the given SQL text as is, with no parameters, and returns each row as an untyped
        /// object.
        /// </summary>
        public List<object> GetAssemblyStatusBySql(string sqlParam)
        {
            return Db.SqlQueryable<object>(sqlParam).ToList();

        }


    }
}
