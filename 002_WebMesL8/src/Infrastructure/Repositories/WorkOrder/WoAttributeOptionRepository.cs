/*
 * Manages the WoAttributeOption catalogue that attribute values refer to by Id. It supports a
 * filtered lookup, lookup and delete by a list of Ids, insert and rename.
 */
using System.Collections.Generic;
using SqlSugar;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using System.Linq;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class WoAttributeOptionRepository : Repository<WoAttributeOption>, IWoAttributeOptionRepository
    {
        public WoAttributeOptionRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        ///     返回属性列表
        /// </summary>
        /// <param name="code"></param>
        /// <param name="name"></param>
        /// <param name="isrule"></param>
        /// <returns></returns>
        public List<WoAttributeOption> GetAttributeOptionList(string code, string name,string isrule)
        {
            // Filters by code alone, by name alone, or by either one when both are given, and
            // returns all options when both are empty. For example, code A with name B returns
            // options named B or coded A. An empty isrule keeps only options whose Sqlstring is
            // null, and any non-empty isrule lifts that filter whatever its content.
            return Db.Queryable<WoAttributeOption>()
                .WhereIF(!string.IsNullOrEmpty(code) && string.IsNullOrEmpty(name), it => it.Code == code)
                .WhereIF(!string.IsNullOrEmpty(name) && string.IsNullOrEmpty(code), it => it.Name == name)
                .WhereIF(!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(code),
                    it => it.Name == name || it.Code == code)
                .WhereIF(string.IsNullOrEmpty(isrule), it => it.Sqlstring == null).ToList();
        }

        /// <summary>
        ///     按ID列表查询
        /// </summary>
        /// <param name="idsList"></param>
        /// <returns></returns>
        public List<WoAttributeOption> GetAttributeOptionList(List<int> idsList)
        {
            // Ids go into the IN list as plain numbers, e.g. [1, 2] becomes IN (1,2).
            var idsStr = string.Join(",", idsList);
            var sql = $@"SELECT * FROM mes_main.dbo.WoAttributeOption WHERE Id IN ({idsStr})";

            return Db.Ado.SqlQuery<WoAttributeOption>(sql).ToList();
        }

        public int AddAttributeOption(WoAttributeOption model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        public bool DelAttributeOption(List<int> idsList)
        {
            var idsStr = string.Join(",", idsList);
            var sql = $@"DELETE FROM mes_main.dbo.WoAttributeOption WHERE Id IN ({idsStr})";

            return Db.Ado.ExecuteCommand(sql) > 0;
        }

        public bool UpdateAttributeOption(int id, string name)
        {
            // Renames only; Code stays as it is, and a null name is stored as an empty string.
            var sql = $@"UPDATE mes_main.dbo.WoAttributeOption SET Name = @Name WHERE Id = @Id";

            return Db.Ado.ExecuteCommand(sql, new { Name = name ?? "", Id = id }) > 0;
        }
    }
}
