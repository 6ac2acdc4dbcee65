/*
 * Saves one stringer shift's output for a work order. ProductDate is a non-nullable DateTime that
 * defaults to DateTime.MinValue, while the counts and losses are nullable and stay null when
 * omitted.
 */
using System;

namespace WebMes_L8.Domain.ViewModel
{
    public class SaveStringerProductionModel
    {
        public string WorkOrder { get; set; }
        public DateTime ProductDate { get; set; }
        public string Shift { get; set; }

        public int? BadStringCount { get; set; }
        public int? RepairModuleCount { get; set; }
        public int? InputPieces { get; set; }
        public int? Capacity { get; set; }
        public decimal? WasteLoss{ get; set; }
        public decimal? WorkLoss { get; set; }

        public string UserName { get; set; }
    }
}
