/*
 * Declares a reprint request that names a template, a pallet number and a reason. It also declares
 * the reply, which adds print text, a boolean flag and a pallet entity.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class ReprintPalletModel
    {
        public string TemplateCode { get; set; }
        public string PalletNbr { get; set; }
        public string ReprintReason { get; set; }


    }

    public class ReprintReturnModel
    {
        public string TemplateCode { get; set; }
        public string PrintText { get; set; }
        public bool changeModuleName { get; set; }
        /// <summary>
        /// This property is typed with the pack_pallets entity class, so this view model depends on
        /// the infrastructure entity namespace.
        /// </summary>
        public Infrastructure.Entity.L8.pack_pallets palletInfo { get; set; }
    }
}
