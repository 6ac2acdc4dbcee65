/*
 * Reads and writes work-order attribute values in WoAttributeData and nameplate grade settings in
 * NameplateGradeTypeConfig. It mixes parameterized raw SQL with SqlSugar's typed builders.
 * Attribute rows are found by work order, by Id or by an Id list, and the listing query joins
 * WoAttributeOption to show each attribute's name and code. Grade rows are added, checked for an
 * exact match and deleted one at a time. Deletes and updates return true only when at least one
 * row changed.
 */
using SqlSugar;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using System.Linq;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class WoAttributeDataRepository : Repository<WoAttributeData>, IWoAttributeDataRepository
    {
        public WoAttributeDataRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        ///     返回工单属性信息列表
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public List<object> GetAttributeDataListByWo(string workOrder)
        {
            // The LEFT JOIN keeps values whose option no longer exists, with null name and code.
            // Rows where IsMaster is 1 are excluded, and so are rows where IsMaster is NULL,
            // because != yields unknown for NULL.
            string sql = $@"SELECT b.Name AttributeName,
                                       b.Code AttributeCode,
                                       a.*
                                FROM mes_main.dbo.WoAttributeData a
                                    LEFT JOIN mes_main.dbo.WoAttributeOption b
                                        ON a.AttributeId = b.Id
                                WHERE a.WorkOrder = @WorkOrder and a.IsMaster!=1";

            return Db.Ado.SqlQuery<object>(sql, new { WorkOrder = workOrder ?? "" }).ToList();
        }

        /// <summary>
        ///     获取铭牌等级列表
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public List<object> GetNPGradeData(string workOrder)
        {
            // Turns the stored grade type code into a display label; el_grade and ex_grade get
            // their own labels, and any other value, including NULL, gets the final-grade label.
            string sql = $@"SELECT [id]
                        ,[workorder]
                        ,case when [gradetype] = 'el_grade' then 'EL等级 '
						      when [gradetype] = 'ex_grade' then '外观等级'
							  else '最终等级' end GradeType
                        ,[gradevalue] as GradeValue
                         FROM [mes_main].[dbo].[NameplateGradeTypeConfig]
                         WHERE workorder = @WorkOrder";

            return Db.Ado.SqlQuery<object>(sql, new { WorkOrder = workOrder ?? "" }).ToList();
        }

        /// <summary>
        ///     按ID查询
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<WoAttributeData> GetAttributeDataListById(int id)
        {
            return Db.Queryable<WoAttributeData>().Where(it => it.Id == id).ToList();
        }

        public List<NameplateGradeTypeConfig> GetNPGrade(AddNPGradeDataModel model)
        {
            // Exact match on work order, grade type and grade value; a non-empty result means that
            // grade setting already exists.
            return Db.Queryable<NameplateGradeTypeConfig>().Where(it => it.workorder == model.WorkOrder && it.gradetype == model.GradeType && it.gradevalue == model.GradeValue).ToList();
        }

        /// <summary>
        ///     按工单ID查询
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public List<WoAttributeData> GetAttributeDataByWo(string workOrder)
        {
            // Unlike GetAttributeDataListByWo, returns every row of the work order, master rows
            // included, as typed entities.
            string sql = $@"SELECT * FROM mes_main.dbo.WoAttributeData WHERE workorder = @WorkOrder";

            return Db.Ado.SqlQuery<WoAttributeData>(sql, new { WorkOrder = workOrder ?? "" }).ToList();
        }

        public List<WoAttributeData> GetAttributeDataListByIdList(List<int> idList)
        {
            // The Ids go into the SQL text as plain numbers, e.g. [3, 7, 9] becomes IN (3,7,9).
            var idStr = string.Join(",", idList);
            var sql = $@"SELECT * FROM mes_main.dbo.WoAttributeData WHERE Id IN ({idStr})";

            return Db.Ado.SqlQuery<WoAttributeData>(sql).ToList();
        }

        public List<WoAttributeData> GetAttributeDataList(string workOrder, int attributeId)
        {
            return Db.Queryable<WoAttributeData>().Where(it =>
                it.WorkOrder == workOrder && it.AttributeId == attributeId).ToList();
        }

        public int AddAttributeData(WoAttributeData model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        public int AddNPGradeData(NameplateGradeTypeConfig model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        public bool DelNPGradeData(string ID)
        {
            var sql = $@"DELETE FROM [mes_main].[dbo].[NameplateGradeTypeConfig] WHERE id = @Id";

            // The id arrives as a string and is sent as a parameter; null becomes an empty string.
            return Db.Ado.ExecuteCommand(sql, new { Id = ID ?? "" }) > 0;
        }

        public bool UpdateAttributeData(int id, string description)
        {
            // Changes only Description of the row with this Id.
            var sql = $@"UPDATE mes_main.dbo.WoAttributeData SET Description = @Description WHERE Id = @Id";

            return Db.Ado.ExecuteCommand(sql, new { Description = description ?? "", Id = id }) > 0;
        }

        public bool DelAttributeData(string workOrder)
        {
            // Deletes every attribute row of the work order, master rows included.
            var sql = $@"DELETE FROM mes_main.dbo.WoAttributeData WHERE WorkOrder = @WorkOrder";

            return Db.Ado.ExecuteCommand(sql, new { WorkOrder = workOrder ?? "" }) > 0;
        }

        public bool DelAttributeDataById(List<int> idList)
        {
            var idStr = string.Join(",", idList);
            var sql = $@"DELETE FROM mes_main.dbo.WoAttributeData WHERE Id IN ({idStr})";

            return Db.Ado.ExecuteCommand(sql) > 0;
        }
    }
}
