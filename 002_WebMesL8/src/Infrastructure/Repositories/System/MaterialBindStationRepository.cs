/*
 * Keeps the MaterialBindStation table in mes_level4_iface, where each row ties a part type code to
 * a process code and records who created it and when. Reads, inserts and deletes each run as a
 * single statement on Db. The list view borrows display names from df_part_type and
 * mes_main.dbo.df_processes.
 */
using Apewer;
using SqlSugar;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// 物料配工站设置
    /// </summary>
    public class MaterialBindStationRepository:Repository<MaterialBindStation>, IMaterialBindStationRepository
    {
        public MaterialBindStationRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// 获取物料配工站的数据列表
        /// </summary>
        /// <returns></returns>
        public List<object> GetDataList()
        {
            // Because the active_flag checks are inside LEFT JOIN conditions, a binding is never
            // hidden by an inactive or missing part type or process; only its name column becomes
            // null.
            string sql = @"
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
        /// 添加物料绑定工站
        /// </summary>
        /// <param name="model"></param>
        public int AddMaterialBindStation(MaterialBindStation model)
        {
            // Returns the number of inserted rows. GetMaterialBindStation is the separate lookup
            // that can show an existing binding for the same part type.
            return Db.Insertable(model).ExecuteCommand();
        }
        /// <summary>
        /// 根据Id删除物料工站
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool DeleteMaterialBindStation(int id)
        {
            // Returns false when no row carries that Id.
            string sql = string.Format("DELETE FROM mes_level4_iface.dbo.MaterialBindStation WHERE Id = {0}", id);
            return Db.Ado.ExecuteCommand(sql) > 0;
        }
        /// <summary>
        /// 查询物料绑定站点是否重复
        /// </summary>
        /// <param name="partTypeCode"></param>
        /// <returns></returns>
        public List<MaterialBindStation> GetMaterialBindStation(string partTypeCode)
        {
            // Exact match on PartTypeCode, returning all bindings of that part type, possibly
            // none.
            return Db.Queryable<MaterialBindStation>().Where(it => it.PartTypeCode == partTypeCode).ToList();
        }
    }
}
