/*
 * Maintains final grade rows in config_finalgrade, keyed by the triple customer, exterior_grade
 * and el_grade. GetCheckUnique finds an existing triple so a caller can avoid a duplicate before
 * AddData, and UpdateFinalGrade and DeleteFinalGrade act on that triple with null strings bound as
 * ''. GetElForSeparator returns the distinct values of one grade column for a work order's
 * customer, and GetGradeOption lists grades for all customers or one. CheckApproveBy looks up a
 * row for a product code that has approve_by set.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// 最终等级映射
    /// </summary>
    public class ConfigFinalGradeRepository: Repository<config_finalgrade>, IConfigFinalGradeRepository
    {
        /// <summary>
        /// Passes the unit of work to the base Repository, which provides Db.
        /// </summary>
        public ConfigFinalGradeRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 电性等级映射==查询
        /// </summary>
        /// <returns></returns>
        public List<object> GetFinalGradeList()
        {
            // The INNER JOIN leaves out grades whose customer is missing from customers. NOLOCK
            // reads without shared locks, so uncommitted rows may appear. A NULL final_gradecode
            // is returned as ''.
            var sql = @"
SELECT a.customer,
       exterior_grade,
       el_grade,
       final_grade,
       b.cust_desc,
       CASE
           WHEN final_gradecode IS NULL THEN
               ''
           ELSE
               final_gradecode
       END final_gradecode
       , a.mesgroup_key
FROM mes_main.dbo.config_finalgrade a WITH (NOLOCK)
    INNER JOIN mes_level4_iface.dbo.customers b WITH (NOLOCK)
        ON a.customer = b.cust_id";

            // The query has no parameters, and rows are returned as objects.
            return Db.SqlQueryable<object>(sql).ToList();
        }


        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="model">final_gradecode,final_grade,el_grade,exterior_grade,customer</param>
        /// <returns></returns>
        public int AddData(config_finalgrade model)
        {
            // Returns how many rows were inserted.
            return Db.Insertable(model).ExecuteCommand();
        }



        /// <summary>
        /// 查询是否已经存在
        /// </summary>
        /// <param name="customer">客户</param>
        /// <param name="exGrade">外观等级</param>
        /// <param name="elGrade">电性等级</param>
        /// <returns></returns>
        public List<config_finalgrade> GetCheckUnique(string customer, string exGrade, string elGrade)
        {
            // A non-empty list means the triple is already configured.
            return Db.Queryable<config_finalgrade>()
                .Where(it => it.customer == customer && it.exterior_grade == exGrade && it.el_grade == elGrade).ToList();
        }

        /// <summary>
        /// 根据客户/外观/电性等级查询并修改
        /// </summary>
        /// <param name="model">customer,exGrade,elGrade/FinalGrade,FinalGradeCode</param>
        /// <returns></returns>
        public bool UpdateFinalGrade(AddFinalGradeModel model)
        {
            // Updates only final_grade and final_gradecode for the row matching the triple. Null
            // values are bound as '', and a missing triple gives false.
            var sql = "UPDATE mes_main.dbo.config_finalgrade SET final_grade = @finalGrade, final_gradecode = @finalGradeCode WHERE customer = @customer AND exterior_grade = @exGrade AND el_grade = @elGrade";
            return Db.Ado.ExecuteCommand(sql, new
            {
                finalGrade = model.FinalGrade ?? string.Empty,
                finalGradeCode = model.FinalGradeCode ?? string.Empty,
                customer = model.Customer ?? string.Empty,
                exGrade = model.ExGrade ?? string.Empty,
                elGrade = model.ElGrade ?? string.Empty
            }) > 0;
        }

        /// <summary>
        /// 分Bin符使用
        /// </summary>
        /// <param name="workOrder"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<config_finalgrade> GetElForSeparator(string workOrder,string type)
        {
            // The SQL text remains empty when type is not one of the three names checked below.
            var sql = "";

            // Each branch interpolates type into GROUP BY only after type equalled the literal
            // column name, so the grouping column always matches the selected one.
            if (type == "el_grade")
            {
               // The work order's customer picks the grade rows. With the LEFT JOIN, a customer
               // that has no grades yields a single NULL el_grade, and an unknown work order
               // yields no rows.
               sql = $@"SELECT b.el_grade from mes_main.dbo.wo_mfg a
                            left join mes_main.dbo.config_finalgrade b
                            on a.customer = b.customer
                            where a.workorder = @workOrder
                            group by b.{type}";
            }
            else if(type == "exterior_grade")
            {
                 sql = $@"SELECT b.exterior_grade from mes_main.dbo.wo_mfg a
                            left join mes_main.dbo.config_finalgrade b
                            on a.customer = b.customer
                            where a.workorder = @workOrder
                            group by b.{type}";
            }
            else if(type == "final_grade")
            {
                sql = $@"SELECT b.final_grade from mes_main.dbo.wo_mfg a
                            left join mes_main.dbo.config_finalgrade b
                            on a.customer = b.customer
                            where a.workorder = @workOrder
                            group by b.{type}";
            }
            // A null work order is bound as ''. Rows fill only the selected column of
            // config_finalgrade.
            return Db.SqlQueryable<config_finalgrade>(sql).AddParameters(new { workOrder = workOrder ?? string.Empty }).ToList();
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="model">customer,exGrade,elGrade</param>
        /// <returns></returns>
        public bool DeleteFinalGrade(DeleteGradeModel model)
        {
            // Removes the row with the given triple, binding nulls as ''. The method returns false
            // when nothing matched.
            var sql = "DELETE FROM mes_main.dbo.config_finalgrade WHERE customer = @customer AND exterior_grade = @exGrade AND el_grade = @elGrade";
            return Db.Ado.ExecuteCommand(sql, new
            {
                customer = model.Customer ?? string.Empty,
                exGrade = model.ExGrade ?? string.Empty,
                elGrade = model.ElGrade ?? string.Empty
            }) > 0;
        }

        /// <summary>
        /// 余料返回编号 获取等级
        /// </summary>
        /// <returns></returns>
        public List<object> GetGradeOption(string customer)
        {
            // 'where 1 = 1' lets the customer condition below be appended with ' and ...'.
            var sql = @"
select a.customer,exterior_grade,el_grade,final_grade,b.cust_desc
from config_finalgrade a
inner join mes_level4_iface.dbo.customers b
	on a.customer=b.cust_id
where 1 = 1";
            // Adds the filter only for a non-empty customer; otherwise all customers' grades are
            // returned.
            if (!string.IsNullOrEmpty(customer))
            {
                sql += @" and customer = @customer";
            }
            // The customer parameter is supplied whether or not the condition was appended.
            return Db.SqlQueryable<object>(sql).AddParameters(new { customer }).ToList();
        }

        /// <summary>
        /// Picks one row whose product_code equals productCode and whose approve_by is set; rows
        /// with approve_by NULL are never returned.
        /// </summary>
        public config_finalgrade CheckApproveBy(string productCode)
        {
            return Db.Queryable<config_finalgrade>().First(it => it.product_code == productCode && it.approve_by != null);
        }
    }
}
