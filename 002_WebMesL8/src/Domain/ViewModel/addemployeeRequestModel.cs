/*
 * Attendance inputs: a department name with a parent key, an employee with a department and shift
 * type, and a plain key and value pair of strings.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class AttendanceAddDepartment
    {
        public string Name { get; set; }

        public string ParentKey { get; set; }

    }

    public class AttendanceAddEmployee
    {
        public string Name { get; set; }
        public string ID { get; set; }
        public string DepartmentCode { get; set; }
        public string ShiftType { get; set; }
    }


    public class AttendanceKeyValue
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
