/*
 * Maintains final grade rows in config_finalgrade, each identified by the triple customer,
 * exterior_grade and el_grade, and supplies grade choices. GetCheckUnique looks up a triple before
 * AddData inserts it, and UpdateFinalGrade and DeleteFinalGrade act on the same triple.
 * GetElForSeparator lists the distinct values of one grade column for a work order's customer and
 * appends a fixed label row. GetGradeOption lists grades, optionally narrowed to one customer.
 */
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// Db used by every method comes from the base Repository.
    /// </summary>
    public class ConfigFinalGradeRepository: Repository<config_finalgrade>,IConfigFinalGradeRepository
    {
        public ConfigFinalGradeRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// 获得最终档别列表
        /// </summary>
        /// <returns></returns>
        public List<object> GetFinalGradeList()
        {
            // The INNER JOIN drops grade rows whose customer has no entry in customers. WITH
            // (NOLOCK) reads without shared locks, so uncommitted changes can appear. The CASE
            // turns a NULL final_gradecode into ''.
            string str = @"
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

            // The query takes no parameters, and rows come back as dynamic objects.
            return Db.SqlQueryable<dynamic>(str).ToList();
        }
        /// <summary>
        /// 添加最终档别配置项
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int AddData(config_finalgrade model)
        {
            // Returns the affected-row count of the insert.
            return Db.Insertable<config_finalgrade>(model).ExecuteCommand();
        }
        /// <summary>
        /// 唯一检查
        /// </summary>
        /// <param name="customer"></param>
        /// <param name="exGrade"></param>
        /// <param name="elGrade"></param>
        /// <returns></returns>
        public List<config_finalgrade> GetCheckUnique(string customer,string exGrade,string elGrade)
        {
            // A non-empty result means this customer, exterior_grade and el_grade triple already
            // exists.
            return Db.Queryable<config_finalgrade>().Where(it => it.customer == customer && it.exterior_grade == exGrade && it.el_grade == elGrade ).ToList();
        }
        /// <summary>
        /// 编辑最终档别配置项
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdateFinalGrade(AddFinalGradeModel model)
        {
            // Only final_grade and final_gradecode change, and the triple selects the row, so a
            // triple that does not exist returns false and nothing is inserted.
            string str = "UPDATE mes_main.dbo.config_finalgrade SET final_grade = @FinalGrade, final_gradecode = @FinalGradeCode WHERE customer = @Customer AND exterior_grade = @ExGrade AND el_grade = @ElGrade";

            return Db.Ado.ExecuteCommand(str, new
            {
                FinalGrade = model.FinalGrade,
                FinalGradeCode = model.FinalGradeCode,
                Customer = model.Customer,
                ExGrade = model.ExGrade,
                ElGrade = model.ElGrade
            }) > 0;
        }
        /// <summary>
        /// 获取分选机档别
        /// </summary>
        /// <param name="workOrder"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<config_finalgrade> GetElForSeparator(string workOrder, string type)
        {
            // The SQL text stays empty unless type equals one of the three column names tested
            // below.
            string str = "";
            // type is spliced into GROUP BY only after it has equalled this branch's literal, so
            // the spliced text is always that same column name.
            if (type == "el_grade")
            {
                // The work order selects its customer, and the LEFT JOIN means a customer with no
                // grade rows still yields one NULL el_grade. UNION ALL adds one fixed label row.
                // Its value lands in el_grade because a union takes its column names from the
                // first SELECT. An unknown work order returns just that label row.
                str = @"SELECT b.el_grade from mes_main.dbo.wo_mfg a
                            left join mes_main.dbo.config_finalgrade b
                            on a.customer = b.customer
                            where a.workorder = @workorder
                            group by b."+type+ @"
                            union all
                            select '其它'";
            }
            else if (type == "exterior_grade")
            {
                // Same shape as the el_grade branch, giving the distinct exterior_grade values
                // plus the fixed label row.
                str = @"SELECT b.exterior_grade from mes_main.dbo.wo_mfg a
                            left join mes_main.dbo.config_finalgrade b
                            on a.customer = b.customer
                            where a.workorder = @workorder
                            group by b." + type + @"
                            union all
                            select '其它'";
            }
            else if (type == "final_grade")
            {
                // Same shape again, giving the distinct final_grade values plus the fixed label
                // row.
                str = @"SELECT b.final_grade from mes_main.dbo.wo_mfg a
                            left join mes_main.dbo.config_finalgrade b
                            on a.customer = b.customer
                            where a.workorder = @workorder
                            group by b." + type + @"
                            union all
                            select '其它'";
            }
            // Rows map into config_finalgrade with only the selected grade column filled.
            return Db.SqlQueryable<config_finalgrade>(str).AddParameters(new { workorder = workOrder }).ToList();
        }
        /// <summary>
        /// 删除最终档别配置项
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool DeleteFinalGrade(DeleteGradeModel model)
        {
            // Deletes the row with this key triple, and returns false when none matched.
            string str = "DELETE FROM mes_main.dbo.config_finalgrade WHERE customer = @Customer AND exterior_grade = @ExGrade AND el_grade = @ElGrade";

            return Db.Ado.ExecuteCommand(str, new
            {
                Customer = model.Customer,
                ExGrade = model.ExGrade,
                ElGrade = model.ElGrade
            }) > 0;
        }

        /// <summary>
        /// Returns grade rows with their customer description, either for all customers or for one.
        /// </summary>
        public List<object> GetGradeOption(string customer)
        {
            // 'where 1 = 1' lets the optional customer condition be appended as a plain ' and
            // ...'.
            string str = @"
select a.customer,exterior_grade,el_grade,final_grade,b.cust_desc
from config_finalgrade a
inner join mes_level4_iface.dbo.customers b
	on a.customer=b.cust_id
where 1 = 1";

            // A null or empty customer leaves the filter off, so every customer's grades are
            // returned.
            if (!string.IsNullOrEmpty(customer))
            {
                str += " and customer = @customer";
            }


            // The customer parameter is bound even when the condition was not appended.
            return Db.SqlQueryable<dynamic>(str).AddParameters(new
            {
                customer = customer,
            }).ToList();
        }
    }

}
