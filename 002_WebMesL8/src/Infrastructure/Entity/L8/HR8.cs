using Apewer;
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 考勤：部门
    /// </summary>
    [Caption("考勤：部门"), Table("AttendanceDepartment", "mes_main", AllProperties = true), SqlSugar.SugarTable("AttendanceDepartment", "mes_main")]
    public class AttendanceDepartment
    {
        /// <summary>
        /// 主键
        /// </summary>
        [Caption("主键")]
        public string Key { get; set; }

        /// <summary>
        /// 标记：1 正常，2 已删除
        /// </summary>
        [Caption("标记：1 正常，2 已删除")]
        public int Flag { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Caption("名称")]
        public string Name { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        [Caption("编码")]
        public string Code { get; set; }

        /// <summary>
        /// 上级部门主键
        /// </summary>
        [Caption("上级部门主键")]
        public string ParentKey { get; set; }
    }

    /// <summary>
    /// 考勤：员工
    /// </summary>
    [Caption("考勤：员工"), Table("AttendanceEmployee", "mes_main", AllProperties = true), SqlSugar.SugarTable("AttendanceEmployee", "mes_main")]
    public class AttendanceEmployee
    {
        /// <summary>
        /// ID
        /// </summary>
        [PrimaryKey, Incremental]
        [SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true), Caption("ID")]
        public int aiid { get; set; }

        /// <summary>
        /// 主键
        /// </summary>
        [Caption("主键")]
        public string Key { get; set; }

        /// <summary>
        /// 标记：1 正常，2 已删除
        /// </summary>
        [Caption("标记：1 正常，2 已删除")]
        public int Flag { get; set; }

        /// <summary>
        /// 部门主键
        /// </summary>

        [Caption("部门主键")]
        public string DepartmentKey { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        [Caption("姓名")]
        public string Name { get; set; }

        /// <summary>
        /// 状态：1 上班，2 下班
        /// </summary>
        [Caption("状态：1 上班，2 下班")]
        public long Status { get; set; }

        /// <summary>
        /// 状态：描述
        /// </summary>
        [Caption("状态：描述")]
        public string StatusDesc { get; set; }

        /// <summary>
        /// 工号
        /// </summary>
        [Caption("工号")]
        public string ID { get; set; }

        /// <summary>
        /// 开班日期时间
        /// </summary>
        [Caption("开班日期时间")]
        public string Date { get; set; }

        /// <summary>
        /// 班组
        /// </summary>
        [Caption("班组")]
        public string shift_type { get; set; }

        /// <summary>
        /// 班组描述
        /// </summary>
        [Caption("班组描述")]
        public string shift_type_desc { get; set; }

        /// <summary>
        /// 部门编码
        /// </summary>
        [Caption("部门编码")]
        public string DepartmentCode { get; set; }

        /// <summary>
        /// 部门描述
        /// </summary>
        [Caption("部门描述")]
        public string DepartmentDesc { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Caption("创建时间")]
        public string create_date { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [Caption("修改时间")]
        public string update_date { get; set; }

        /// <summary>
        /// 创建人员
        /// </summary>
        [Caption("创建人员")]
        public string create_user { get; set; }

        /// <summary>
        /// 修改人员
        /// </summary>
        [Caption("修改人员")]
        public string update_user { get; set; }
    }
}
