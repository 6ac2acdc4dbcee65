using Apewer.Source;
using System;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 班时基础表
    /// </summary>
    public interface IDfShiftTypeRepository : IRepository<df_shift_type>
    {
        /// <summary>
        /// 根据 班次类型 获取 班时信息列表
        /// </summary>
        /// <param name="shiftType"></param>
        /// <returns></returns>
        List<df_shift_type> GetShiftTypeList(int shiftType);
        /// <summary>
        /// Returns the shift time rows of every shift type, with no type filter.
        /// </summary>
        List<df_shift_type> GetShiftList();
        /// <summary>
        /// Saves the shift times carried in the model.
        /// </summary>
        bool UpdateShiftType(UpdateShiftTimeModel model);

        /// <summary>
        /// 获取班次类型
        /// </summary>
        /// <param name="shiftType"></param>
        /// <returns></returns>
        List<dynamic> GetShiftTypeShowList(string shiftType);
        /// <summary>
        /// 获取班次类型
        /// </summary>
        /// <param name="flag"></param>
        /// <returns></returns>
        List<df_shift_type> GetShiftTypeOption(int flag);
        /// <summary>
        /// Returns the shift time table used in class time checks.
        /// </summary>
        List<ClassesTime> GetClassTime();
       
        /// <summary>
        /// 根据 班次名称 获取 班时信息
        /// </summary>
        /// <param name="shiftType"></param>
        /// <returns></returns>
        dynamic GetShiftTime(string shiftType);

        /// <summary>
        /// 根据 当前时间 判断 班次是否正确
        /// </summary>
        /// <param name="Classtime"></param>
        /// <param name="shifttype"></param>
        /// <returns></returns>
        DateTime GetClassTime(DateTime Classtime, string shifttype);

    }
}
