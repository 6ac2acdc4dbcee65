/*
 * Lists, adds, deletes and looks up MaterialBindStation rows in mes_level4_iface, each pairing a
 * part type code with a process code. Only the list query reaches other tables, joining readable
 * names from df_part_type and from mes_main's df_processes.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// 物料与工序关系
    /// </summary>
    public class MaterialBindStationRepository : Repository<MaterialBindStation>, IMaterialBindStationRepository
    {
        public MaterialBindStationRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// 确认
        /// </summary>
        /// <returns></returns>
        public List<object> GetDataList()
        {
            // active_flag = 1 sits in the ON clauses of LEFT JOINs, so bindings whose part type or
            // process is inactive or missing still appear, just with a null PartTypeName or
            // ProcessName.
            var sql = @"
SELECT a.Id,
       a.ProcessCode,
       c.descriptions ProcessName,
       a.PartTypeCode,
       b.descriptions PartTypeName,
       a.CreateUser,
       a.CreateTime
FROM mes_level4_iface.dbo.MaterialBindStation a
    LEFT JOIN mes_level4_iface.dbo.df_part_type b ON a.PartTypeCode = b.part_type AND b.active_flag = 1
    LEFT JOIN mes_main.dbo.df_processes c ON a.ProcessCode = c.process_code AND c.active_flag = 1";
            return Db.SqlQueryable<object>(sql).ToList();
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="model"></param>
        public int AddMaterialBindStation(MaterialBindStation model)
        {
            // Returns the inserted row count; this method does not reject a repeated binding.
            return Db.Insertable(model).ExecuteCommand();
        }

        /// <summary>
        /// 根据id删除
        /// </summary>
        /// <param name="id"></param>
        public bool DeleteMaterialBindStation(int id)
        {
            // True only when a row with that Id existed and was removed.
            var sql = $"DELETE FROM mes_level4_iface.dbo.MaterialBindStation WHERE Id = {id}";
            return Db.Ado.ExecuteCommand(sql) > 0;
        }

        /// <summary>
        /// 根据空间还有type获取工序信息
        /// </summary>
        /// <param name="partTypeCode"></param>
        /// <returns></returns>
        public List<MaterialBindStation> GetMaterialBindStation(string partTypeCode)
        {
            // Returns every binding for the exact part type code; an empty list means it has none
            // yet.
            return Db.Queryable<MaterialBindStation>()
                .Where(it => it.PartTypeCode == partTypeCode)
                .ToList();
        }
    }
}
