using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    public class ButtonGroupRepository : Repository<button_group>, IButtonGroupRepository
    {
        public ButtonGroupRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// 获取按钮组配置
        /// </summary>
        /// <param name="type"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public List<dynamic> GetButtonGroupList(string type, string userName)
        {
            string sql;
            if (type == "ALL")
            {
                sql = @"
SELECT btn_group_id,
       descriptions
FROM mes_auth.dbo.button_group";
                // The ALL branch returns rows typed as object, even though the method is declared
                // to return dynamic rows.
                return Db.SqlQueryable<object>(sql).ToList();
            }

            // DISTINCT removes the duplicates the joins would give if a user held the same group
            // more than once.
            sql = @"
        SELECT DISTINCT
        b.btn_group_id,
        b.descriptions
        FROM config_btn_group_user a
        INNER JOIN button_group b
        ON a.btn_group_id = b.btn_group_id
        INNER JOIN mes_auth.dbo.df_user c
		ON a.username = c.username AND c.IsActive = 1
        WHERE a.username = @UserName";
            return Db.SqlQueryable<object>(sql).AddParameters(new { UserName = userName }).ToList();
        }

        /// <summary>
        /// 新增按钮组
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool AddButtonGroup(button_group model)
        {
            // Returns false when no row was inserted; duplicate names are not checked here, which
            // is what GetButtonGroupUnique is for.
            var n = Db.Insertable<button_group>(model).ExecuteCommand();
            return n > 0;
        }

        /// <summary>
        /// 通过分组id获取该分组
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<button_group> GetButtonGroupListById(int id)
        {
            return Db.Queryable<button_group>().Where(it => it.btn_group_id == id).ToList();
        }

        /// <summary>
        /// 通过组ID删除按钮组
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool DeleteButtonGroup(int id)
        {
            // The id is an int, so only digits can reach the SQL text. This deletes only the group
            // row; user links are removed by
            // ButtonGroupUserRepository.DeleteBtnGroupUserByBtnGroup.
            var sql = $"DELETE FROM mes_auth.dbo.button_group WHERE btn_group_id = {id}";
            var n = Db.Ado.ExecuteCommand(sql);
            return n > 0;
        }

        /// <summary>
        /// 通过按钮组名称
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public List<button_group> GetButtonGroupUnique(string groupName)
        {
            // Used to check whether a group name is taken; an empty list means it is free.
            return Db.Queryable<button_group>().Where(it => it.descriptions == groupName).ToList();
        }

        /// <summary>
        /// 当前查询登录人员的按钮权限
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="btnName"></param>
        /// <returns></returns>
        public List<dynamic> GetCheckBtn(string userName, string btnName)
        {
            var sql = @"
                SELECT a.*
                FROM mes_auth.dbo.config_btn_group_user a
                    LEFT JOIN mes_auth.dbo.config_button_group b
                        ON a.btn_group_id = b.btn_group_id
                WHERE a.username = @username
                      AND b.btn_name = @btn_name";
            return Db.SqlQueryable<dynamic>(sql)
                .AddParameters(new { username = userName, btn_name = btnName })
                .ToList();
        }
    }
}
