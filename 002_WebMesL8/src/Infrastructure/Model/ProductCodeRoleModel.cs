/*
 * Holds a product code with its serial code and pallet code rule strings.
 */
namespace WebMes_L8.Infrastructure.Model
{
    public class ProductCodeRoleModel
    {
        public string ProductCode { get; set; }

        public string SerialCodeRule { get; set; }

        public string PalletCodeRule { get; set; }
    }
}
