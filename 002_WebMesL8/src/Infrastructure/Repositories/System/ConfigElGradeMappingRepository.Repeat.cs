/*
 * Lists, adds, checks and deletes rows of config_elgrade_mapping. Each row is identified by the
 * pair wks_id and dir_name. GetElGradeMappingUnique looks up that pair so a caller can spot an
 * existing entry before AddData, and DeleteElGradeMapping removes rows by the same pair.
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
    public class ConfigElGradeMappingRepository : Repository<config_elgrade_mapping>, IConfigElGradeMappingRepository
    {
        public ConfigElGradeMappingRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// 获取电流档别映射配置列表
        /// </summary>
        /// <returns></returns>
        public List<config_elgrade_mapping> GetElGradeMappingList()
        {
            // Returns every mapping row, unfiltered.
            return Db.Queryable<config_elgrade_mapping>().ToList();
        }
        /// <summary>
        /// 添加电流档别映射配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int AddData(config_elgrade_mapping model)
        {
            // Returns the affected-row count, 1 for a single successful insert, not an identity.
            return Db.Insertable<config_elgrade_mapping>(model).ExecuteCommand();
        }
        /// <summary>
        /// 唯一检查
        /// </summary>
        /// <param name="wksId"></param>
        /// <param name="dirName"></param>
        /// <returns></returns>
        public List<config_elgrade_mapping> GetElGradeMappingUnique(string wksId,string dirName)
        {
            // A non-empty list means this wks_id and dir_name pair is already configured.
            return Db.Queryable<config_elgrade_mapping>().Where(it => it.wks_id == wksId && it.dir_name == dirName).ToList();
        }
        /// <summary>
        /// 删除电流档别映射配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool DeleteElGradeMapping(DelCfgElMappingModel model)
        {
            // The statement names the table inside the mes_level2_iface database explicitly.
            string str = "DELETE FROM mes_level2_iface.dbo.config_elgrade_mapping WHERE wks_id = @WksId AND dir_name = @DirName";

            // Returns true when at least one row with this pair was deleted.
            return Db.Ado.ExecuteCommand(str, new { WksId = model.WksId, DirName = model.DirName }) > 0;
        }
    }
}
