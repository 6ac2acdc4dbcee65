/*
 * Reads and updates shift definitions stored in df_shift_type through the inherited Db object,
 * using both query builders and raw SQL against mes_main and mes_auth. Lookups filter by shift
 * type or active flag. One query lists active users with their workstation, shift and department
 * descriptions. Two methods turn a shift's stored clock times into concrete dates, and each method
 * runs its own independent query.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class DfShiftTypeRepository : Repository<df_shift_type>, IDfShiftTypeRepository
    {
        public DfShiftTypeRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// 有班别名称的班别
        /// </summary>
        /// <returns></returns>
        public List<df_shift_type> GetShiftTypeList(int shiftType)
        {
            // A negative shiftType skips the filter and returns every row; for example -1 yields
            // all shifts, while 2 returns only rows whose shift_type is 2.
            return Db.Queryable<df_shift_type>().WhereIF(shiftType >= 0, it => it.shift_type == (byte)shiftType)
                .ToList();
        }
        public List<df_shift_type> GetShiftList()
        {
            // Only rows with active_flag equal to 1 are returned, whereas GetShiftTypeOption takes
            // the flag value as a parameter.
            return Db.Queryable<df_shift_type>().Where(x => x.active_flag == 1).ToList();
        }
        /// <summary>
        /// 修改班次信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdateShiftType(UpdateShiftTimeModel model)
        {
            string sql = "UPDATE mes_main.dbo.df_shift_type SET shift_time = @ShiftTime, end_time = @EndTime, is_nextday = @NextDay WHERE shift_type = @ShiftType";
            // Every row with the given shift_type is updated; the result is true when at least one
            // row changed and false when no shift matched.
            return Db.Ado.ExecuteCommand(sql, new { ShiftTime = model.ShiftTime, EndTime = model.EndTime, NextDay = model.NextDay, ShiftType = model.ShiftType }) > 0;
        }
        /// <summary>
        /// 根据班别名称获取班别展示
        /// </summary>
        /// <param name="shiftType"></param>
        /// <returns></returns>
        public List<object> GetShiftTypeShowList(string shiftType)
        {
            // Left joins keep each active user other than mesadmin even without a workstation,
            // shift or department match, and ISNULL turns missing shift and department values into
            // empty strings. The shift join compares shift_type, converted to text, with the
            // user's shift_code.
            string sql = @"
SELECT a.username,
       a.nickname,
       a.pwd,
       a.IsDomainUser,
       a.area_code,
       a.area_desc,
       a.station_code,
       a.station_desc,
       a.wks_id,
       b.wks_desc,
       ISNULL(a.shift_code, '') shift_code,
       ISNULL(c.descriptions, '') shift_desc,
       ISNULL(a.Department_Code, '') AS Department_Code,
       ISNULL(d.source_desc, '') AS Department_Desc
FROM mes_auth.dbo.df_user a
    LEFT JOIN mes_main.dbo.config_workstation b
        ON a.wks_id = b.wks_id
    LEFT JOIN mes_main.dbo.df_shift_type c
        ON CAST(c.shift_type AS NVARCHAR(20)) = a.shift_code
    LEFT JOIN mes_main.dbo.df_source d
        ON a.Department_Code = d.source_value
           AND d.source_group_name = 'Department'
WHERE a.username <> 'mesadmin'
      AND a.IsActive = 1";
            if (!string.IsNullOrEmpty(shiftType))
            {
                // Filtering on the joined column drops users whose shift_code matched no shift,
                // because their c.shift_type is NULL.
                sql += " AND c.shift_type = @ShiftType";
            }
            return Db.SqlQueryable<object>(sql).AddParameters(new { ShiftType = shiftType }).ToList();
        }
        /// <summary>
        /// 班别下拉框
        /// </summary>
        /// <param name="flag"></param>
        /// <returns></returns>
        public List<df_shift_type> GetShiftTypeOption(int flag)
        {
            return Db.Queryable<df_shift_type>().Where(it => it.active_flag == flag).ToList();
        }
        /// <summary>
        /// 获取班次时间
        /// </summary>
        /// <returns></returns>
        public List<ClassesTime> GetClassTime()
        {
            return Db.Queryable<ClassesTime>().ToList();
        }
        /// <summary>
        /// 根据班别获取班次时间
        /// </summary>
        /// <returns></returns>
        public object GetShiftTime(string shiftType)
        {
            // bt is today's date joined with shift_time, and et uses tomorrow's date when
            // is_nextday is 1. For example, shift_time 20:00, end_time 08:00 and is_nextday 1 on
            // day D give bt of D 20:00 and et of D+1 08:00.
            string sql = $@"
            SELECT CONVERT(DATETIME, CONVERT(VARCHAR(100), GETDATE(), 23) + ' ' + a.shift_time) bt,
                   CASE
                       WHEN a.is_nextday = 1 THEN
                           CONVERT(DATETIME, CONVERT(VARCHAR(100), GETDATE() + 1, 23) + ' ' + a.end_time)
                       ELSE
                           CONVERT(DATETIME, CONVERT(VARCHAR(100), GETDATE(), 23) + ' ' + a.end_time)
                   END et,
                   a.is_nextday,
                   a.shift_type
            FROM [mes_main].[dbo].[df_shift_type] a
            WHERE a.shift_type = @shift_type";
            return Db.SqlQueryable<object>(sql).AddParameters(new { shift_type = shiftType }).First();
        }
        /// <summary>
        /// 根据班次显示开始时间
        /// </summary>
        public DateTime GetClassTime(DateTime Classtime, string shifttype)
        {
            // Works out the day a timestamp belongs to. With no active shift, or with a shift that
            // ends on the same day, the answer is midnight of Classtime's own date.
            string sql = "select * from  mes_main.[dbo].[df_shift_type] where shift_type=@shifttype and active_flag=1";
            dynamic classModel = Db.SqlQueryable<object>(sql).AddParameters(new { shifttype = shifttype })?.ToList()?.FirstOrDefault();
            if (classModel == null)
            {
                return Convert.ToDateTime(Classtime.ToString("yyyy-MM-dd 00:00:00"));
            }
            if (!classModel.is_nextday)
            {
                return Convert.ToDateTime(Classtime.ToString("yyyy-MM-dd 00:00:00"));
            }
            // Both times are parsed from clock text onto the same date, so only the time of day is
            // compared. For a shift ending at 08:00 past midnight, 03:30 on day D returns midnight
            // of D-1, while 21:00 returns midnight of D.
            DateTime currentTime = DateTime.Parse(Classtime.ToString("HH:mm"));
            DateTime classEndTime = DateTime.Parse(classModel.end_time);
            if (currentTime<=classEndTime)
            {
                return Convert.ToDateTime(Classtime.AddDays(-1).ToString("yyyy-MM-dd 00:00:00"));
            }
            else
            {
                return Convert.ToDateTime(Classtime.ToString("yyyy-MM-dd 00:00:00"));
            }
        }
    }
}
