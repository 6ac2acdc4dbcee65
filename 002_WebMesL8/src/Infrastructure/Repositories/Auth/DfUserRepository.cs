using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    /// <summary>
    /// Repository for user accounts. Most updates match on username and report false when no row
    /// matched.
    /// </summary>
    public class DfUserRepository : Repository<df_user>, IDfUserRepository
    {
        public DfUserRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// 通过账户名查询用户
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public df_user GetUserByName(string name)
        {
            // Only active users are found; First returns null when there is no match.
            return Db.Queryable<df_user>().Where(m => m.username == name && m.IsActive == true).First();
        }

        /// <summary>
        /// 待激活状态查询用户
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public df_user GetUnActiveUserByName(string name)
        {
            // Finds only users still waiting to be activated, so an active account with the same
            // name returns null.
            return Db.Queryable<df_user>().Where(m => m.username == name && m.IsActive == false).First();
        }

        /// <summary>
        /// 更新用户班组
        /// </summary>
        /// <param name="areaCode"></param>
        /// <param name="areaDesc"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool UpdateUserShiftArea(string areaCode, string areaDesc, string name)
        {
            // This sets the area, not the shift, even though the method is named for the shift.
            var sql = "UPDATE mes_auth.dbo.df_user SET area_code = @areaCode, area_desc = @areaDesc WHERE username = @name";
            var n = Db.Ado.ExecuteCommand(sql, new { areaCode = areaCode, areaDesc = areaDesc, name = name });
            return n > 0;
        }

        /// <summary>
        /// 更新用户所属部门
        /// </summary>
        /// <param name="departmentCode"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool UpdateUserShiftDepartment(string departmentCode, string name)
        {
            var sql = "UPDATE mes_auth.dbo.df_user SET Department_Code = @departmentCode WHERE username = @name";
            var n = Db.Ado.ExecuteCommand(sql, new { departmentCode = departmentCode, name = name });
            return n > 0;
        }

        /// <summary>
        /// 更新用户站位
        /// </summary>
        /// <param name="stationCode"></param>
        /// <param name="stationDesc"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool UpdateUserShiftStation(string stationCode, string stationDesc, string name)
        {
            var sql = "UPDATE mes_auth.dbo.df_user SET station_code = @stationCode, station_desc = @stationDesc WHERE username = @name";
            var n = Db.Ado.ExecuteCommand(sql, new { stationCode = stationCode, stationDesc = stationDesc, name = name });
            return n > 0;
        }

        /// <summary>
        /// 更新用户班组
        /// </summary>
        /// <param name="shiftCode"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool UpdateUserShift(string shiftCode, string name)
        {
            var sql = "UPDATE mes_auth.dbo.df_user SET shift_code = @shiftCode WHERE username = @name";
            var n = Db.Ado.ExecuteCommand(sql, new { shiftCode = shiftCode, name = name });
            return n > 0;
        }

        /// <summary>
        /// 更新用户密码
        /// </summary>
        /// <param name="name"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool UpdatePassword(string name, string password)
        {
            // The value is stored exactly as given; any hashing must happen before this call.
            string sql = "UPDATE mes_auth.dbo.df_user SET pwd = @password WHERE username = @name";
            var n = Db.Ado.ExecuteCommand(sql, new { password = password, name = name });
            return n > 0;
        }

        /// <summary>
        ///  获取用户显示列表
        /// </summary>
        /// <param name="model">查询条件模型</param>
        /// <returns></returns>
        public List<dynamic> GetUserShowList(SearchUserModel model)
        {
            // isActive is always applied; the other filters are added only when they are
            // non-empty.
            var sql = @"
                SELECT a.*,
                       b.descriptions shiftName,
                       c.source_desc departmentName,
                       d.wks_desc
                FROM mes_auth.dbo.df_user a
                    LEFT JOIN mes_main.dbo.df_shift_type b
                        ON a.shift_code = b.shift_type
                    LEFT JOIN mes_main.dbo.df_source c
                        ON a.Department_Code = c.source_value
                           AND c.source_group_name = 'Department'
                    LEFT JOIN mes_main.dbo.config_workstation d 
                        ON d.wks_id = a.wks_id
                WHERE a.IsActive = @isActive";
            if (!string.IsNullOrEmpty(model.AreaCode))
            {
                sql += " and a.area_code = @AreaCode";
            }
            if (!string.IsNullOrEmpty(model.WksCode))
            {
                sql += " and a.station_code = @WksCode";
            }
            if (!string.IsNullOrEmpty(model.DeptCode))
            {
                sql += " and a.Department_Code = @DeptCode";
            }
            // All parameters are always passed; a name that the SQL does not use is ignored.
            return Db.SqlQueryable<dynamic>(sql).AddParameters(new { isActive = model.isActive, AreaCode = model.AreaCode, WksCode = model.WksCode, DeptCode = model.DeptCode }).ToList();
        }

        /// <summary>
        /// 新增用户
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool AddUser(df_user model)
        {
            var n = Db.Insertable<df_user>(model).ExecuteCommand();
            return n > 0;
        }

        /// <summary>
        /// 更新用户
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdateUser(df_user model)
        {
            // Updateable writes every column of the model, so fields left unset on it will
            // overwrite the stored values.
            var n = Db.Updateable<df_user>(model).ExecuteCommand();
            return n > 0;
        }

        /// <summary>
        /// 更新用户
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdateUser(UpdateUserModel model)
        {
            var sql = @"
UPDATE mes_auth.dbo.df_user
SET nickname = @Nickname,
    area_code = @AreaCode,
    area_desc = @AreaDesc,
    station_code = @StationCode,
    station_desc = @StationDesc,
    wks_id = @WksId,
    shift_code = @ShiftCode,
    Department_Code = @DepartmentCode,
    IsSpecialUser = @IsSpecialUser
WHERE username = @UserName";
            var n = Db.Ado.ExecuteCommand(sql, new
            {
                Nickname = model.Nickname,
                AreaCode = model.AreaCode,
                AreaDesc = model.AreaDesc,
                StationCode = model.StationCode,
                StationDesc = model.StationDesc,
                WksId = model.WksId,
                ShiftCode = model.ShiftCode,
                DepartmentCode = model.DepartmentCode,
                IsSpecialUser = model.IsSpecialUser,
                UserName = model.UserName
            });
            return n > 0;
        }

        /// <summary>
        /// 激活人员
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool ActiveUser(ActiveUserModel model)
        {
            var sql = @"
UPDATE mes_auth.dbo.df_user
SET IsActive = @IsActive
WHERE username = @UserName";
            var n = Db.Ado.ExecuteCommand(sql, new { IsActive = model.IsActive, UserName = model.UserName });
            return n > 0;
        }

        /// <summary>
        /// 通过部门编码查询是否有人使用
        /// </summary>
        /// <param name="departmentCode"></param>
        /// <returns></returns>
        public List<df_user> CheckOption(string departmentCode)
        {
            return Db.Queryable<df_user>().Where(it => it.Department_Code == departmentCode).ToList();
        }
    }
}
