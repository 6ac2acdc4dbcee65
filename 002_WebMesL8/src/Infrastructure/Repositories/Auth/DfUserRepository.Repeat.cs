/*
 * Reads and updates user accounts in mes_auth.dbo.df_user, keyed by username. Lookups keep active
 * and inactive users apart. Several narrow UPDATE statements each change one group of columns:
 * area, department, station, shift, password or activation. The listing joins shift, department
 * and workstation names from mes_main. Writes return true only when at least one row changed, so
 * an unknown username gives false rather than an error.
 */
using SqlSugar;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    public class DfUserRepository : Repository<df_user>, IDfUserRepository
    {
        public DfUserRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        public df_user GetUserByName(string name)
        {
            // First() gives null when no active user has this name. A deactivated account is found
            // only through GetUnActiveUserByName.
            return Db.Queryable<df_user>().Where(m => m.username == name && m.IsActive == true).First();
        }

        public df_user GetUnActiveUserByName(string name)
        {
            return Db.Queryable<df_user>().Where(m => m.username == name && m.IsActive == false).First();
        }

        public bool UpdateUserShiftArea(string areaCode, string areaDesc, string name)
        {
            // Sets the area code and its description in one statement, so a row never holds one
            // without the other.
            string sSql = "UPDATE mes_auth.dbo.df_user SET area_code = @areaCode, area_desc = @areaDesc WHERE username = @name";
            return Db.Ado.ExecuteCommand(sSql, new { areaCode, areaDesc, name }) > 0;
        }

        public bool UpdateUserShiftDepartment(string departmentCode, string name)
        {
            string sSql = "UPDATE mes_auth.dbo.df_user SET Department_Code = @departmentCode WHERE username = @name";
            return Db.Ado.ExecuteCommand(sSql, new { departmentCode, name }) > 0;
        }

        public bool UpdateUserShiftStation(string stationCode, string stationDesc, string name)
        {
            string sSql = "UPDATE mes_auth.dbo.df_user SET station_code = @stationCode, station_desc = @stationDesc WHERE username = @name";
            return Db.Ado.ExecuteCommand(sSql, new { stationCode, stationDesc, name }) > 0;
        }

        public bool UpdateUserShift(string shiftCode, string name)
        {
            string sSql = "UPDATE mes_auth.dbo.df_user SET shift_code = @shiftCode WHERE username = @name";
            return Db.Ado.ExecuteCommand(sSql, new { shiftCode, name }) > 0;
        }

        public bool UpdatePassword(string name, string password)
        {
            // Writes the password argument into pwd exactly as it is passed; nothing in this
            // method transforms it.
            string sSql = "UPDATE mes_auth.dbo.df_user SET pwd = @password WHERE username = @name";
            return Db.Ado.ExecuteCommand(sSql, new { password, name }) > 0;
        }

        public List<object> GetUserShowList(SearchUserModel model)
        {
            // This is the base query. Each optional filter below is appended after the WHERE and
            // starts with "and". Example: AreaCode "A1" with the other filters empty ends the
            // query with "WHERE a.IsActive = @isActive and a.area_code = @AreaCode".
            string ssql = @"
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
            // A null or empty filter value means that column is not restricted.
            if (!string.IsNullOrEmpty(model.AreaCode))
            {
                ssql += " and a.area_code = @AreaCode";
            }
            if (!string.IsNullOrEmpty(model.WksCode))
            {
                ssql += " and a.station_code = @WksCode";
            }
            if (!string.IsNullOrEmpty(model.DeptCode))
            {
                ssql += " and a.Department_Code = @DeptCode";
            }

            // All four parameters are always bound, even when their clause was not appended. The
            // query simply does not reference the unused ones.
            return Db.SqlQueryable<object>(ssql).AddParameters(new { isActive = model.isActive, AreaCode = model.AreaCode, WksCode = model.WksCode, DeptCode = model.DeptCode }).ToList();
        }

        public bool AddUser(df_user model)
        {
            return Db.Insertable(model).ExecuteCommand() > 0;
        }

        public bool UpdateUser(df_user model)
        {
            // Writes every mapped column from the entity and finds the row by its primary key, so
            // the caller must pass a fully populated row.
            return Db.Updateable(model).ExecuteCommand() > 0;
        }

        public bool UpdateUser(UpdateUserModel model)
        {
            // This overload covers profile edits. It rewrites only the nine listed columns and
            // leaves username, pwd and IsActive as they are.
            string sSql = @"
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

            // Members of the anonymous object take their property names, which match the SQL
            // parameters; for example, model.WksId binds @WksId.
            return Db.Ado.ExecuteCommand(sSql, new { model.Nickname, model.AreaCode, model.AreaDesc, model.StationCode, model.StationDesc, model.WksId, model.ShiftCode, model.DepartmentCode, model.IsSpecialUser, model.UserName }) > 0;
        }

        public bool ActiveUser(ActiveUserModel model)
        {
            // Sets the flag that GetUserByName and GetUnActiveUserByName filter on.
            string sSql = @"
UPDATE mes_auth.dbo.df_user
SET IsActive = @IsActive
WHERE username = @UserName";

            return Db.Ado.ExecuteCommand(sSql, new { model.IsActive, model.UserName }) > 0;
        }

        public List<df_user> CheckOption(string departmentCode)
        {
            // Returns every user in the department whatever their IsActive value.
            return Db.Queryable<df_user>().Where(it => it.Department_Code == departmentCode).ToList();
        }
    }
}
