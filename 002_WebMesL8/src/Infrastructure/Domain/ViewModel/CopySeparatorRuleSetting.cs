/*
 * Carries one copy request for separator rules, naming the area, the separator line, the work
 * order, a reference, and an array of outputs.
 */
namespace WebMes_L8.Infrastructure.Domain.ViewModel
{
    public class CopySeparatorRuleSetting
    {
        public string AreaCode { get; set; }
        public string SeparatorLine { get; set; }
        public string Workorder { get; set; }
        public string Reference { get; set; }
        public string[] Outs { get; set; }
    }
}
