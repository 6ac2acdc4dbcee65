// Stand-in for the pallet status codes of the FensarenMes framework (no registry serves it), written from the
// project's calls: the values are the pack_pallets.pallet_status codes the project stores (0 packing, 1 sealed,
// 3 warehoused, as in its PalletStatusEnum), with the framework's other states after them.
namespace FensarenMes.Framework.Param
{
    public enum PalletStatus : byte
    {
        Sealing = 0,
        Sealed = 1,
        Cleared = 2,
        Warehoused = 3,
        Delivered = 4,
        Remove = 5
    }
}
