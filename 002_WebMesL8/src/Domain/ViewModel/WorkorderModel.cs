/*
 * Holds one work order and its area code, both as text.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class WorkorderModel
    {
        public string workorder { get; set; }
        public string area_code { get; set; }
    }
}
