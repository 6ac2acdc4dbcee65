/*
 * Describes a product definition by its code, edition and description, followed by attributes that
 * each come as an integer code with Desc and Value strings: BusBar, CryType, ModSpec, CellQty,
 * Process, Feature and CELLTYPE.
 */
namespace WebMes_L8.Infrastructure.Model
{
    public class ProductModel
    {
        /// <summary>
        /// ChooseProductCode is a separate field from ProductCode, and nothing in this type ties
        /// the two together.
        /// </summary>
        public string ChooseProductCode { get; set; }

        public string ProductCode { get; set; }

        public string Edition { get; set; }

        public string ProductDesc { get; set; }

        public int BusBarType { get; set; }

        public string BusBarDesc { get; set; }

        public string BusBarValue { get; set; }

        public int CryType { get; set; }

        public string CryTypeDesc { get; set; }

        public string CryTypeValue { get; set; }

        public int ModSpec { get; set; }

        public string ModSpecDesc { get; set; }

        public string ModSpecValue { get; set; }

        public int CellQty { get; set; }

        public string CellQtyDesc { get; set; }

        public string CellQtyValue { get; set; }

        public int ProcessType { get; set; }

        public string ProcessDesc { get; set; }

        public string ProcessValue { get; set; }

        public int FeatureCode { get; set; }

        public string FeatureDesc { get; set; }

        public string FeatureValue { get; set; }
        public string FamilyCode { get; set; }

        public string Operator { get; set; }
        /// <summary>
        /// OperateTime is a string rather than a DateTime, so this type does no parsing or format
        /// check.
        /// </summary>
        public string OperateTime { get; set; }

        public int CELLTYPE { get; set; }

        public string CELLTYPEDesc { get; set; }

        public string CELLTYPEValue { get; set; }
        
    }
}
