/*
 * Nested view models for the base-information screens: a process carries its code, its description
 * and a list of WorkstationModel entries. Each entry names its area, line, AGV code and work
 * order, and holds an integer status for one station.
 */
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    public class WorkstationModel
    {
        public string AreaCode { get; set; }
        public string WksId { get; set; }
        public string LineId { get; set; }
        public string AgvCode { get; set; }
        public string WorkOrder { get; set; }
        public int Status { get; set; }
    }
    public class ProcessModel
    {
        public string ProcessCode { get; set; }
        public string Descriptions { get; set; }
        public List<WorkstationModel> WorkstationList { get; set; }
    }
}
