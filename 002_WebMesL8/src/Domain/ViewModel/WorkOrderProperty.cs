/*
 * Declares a work order with color, type and cell quantity as text, and a generic row with a name,
 * code, value and value description.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class WoPropertyModel
    {
        public string ModColor { get; set; }

        public string CryType { get; set; }

        /// <summary>
        /// CellQty is held as text, not as a number.
        /// </summary>
        public string CellQty { get; set; }

        public string WorkOrder { get; set; }
    }

    public class WoProperty
    {
        public string WorkOrder { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public string Value { get; set; }

        public string ValueDesc { get; set; }
    }
}
