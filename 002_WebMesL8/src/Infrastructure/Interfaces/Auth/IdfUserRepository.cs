/*
 * Extends IRepository<df_user> with user lookups by name, per-field updates keyed by user name,
 * and whole-record writes. The area and station setters take a code and a description before the
 * name, while the department and shift setters take only a code before it.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.Auth
{
    public interface IDfUserRepository : IRepository<df_user>
    {
        df_user GetUserByName(string name);
        df_user GetUnActiveUserByName(string name);

        bool UpdateUserShiftArea(string areaCode, string areaDesc, string name);

        bool UpdateUserShiftDepartment(string departmentCode, string name);

        bool UpdateUserShiftStation(string stationCode, string stationDesc, string name);

        bool UpdateUserShift(string shiftCode, string name);

        bool UpdatePassword(string name, string password);

        List<dynamic> GetUserShowList(SearchUserModel model);

        bool AddUser(df_user model);

        /// <summary>
        /// Overloaded with UpdateUser(df_user); the compile-time type of the argument picks which
        /// one runs.
        /// </summary>
        bool UpdateUser(UpdateUserModel model);

        bool UpdateUser(df_user model);

        bool ActiveUser(ActiveUserModel model);

        List<df_user> CheckOption(string departmentCode);
    }
}
