/*
 * Declares property-only classes for bill-of-material rows and for material returns. MBomModel and
 * SaveMBomModel both carry arrays of OperateMBom rows, and SaveMBomModel adds a work order.
 * BackMaterial nests a list of BackOrigMaterialList rows and a list of BackLotMaterialList rows,
 * and PackageCheck wraps one BackOrigMaterialList. DeleteMBomModel carries DeleteMBom rows that
 * name only a work order, a product code and a BOM part number.
 */
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    public class MBomModel
    {
        /// <summary>
        /// Stays null when not set; nothing here creates an empty array.
        /// </summary>
        public OperateMBom[] BomList { get; set; }
    }

    public class SaveMBomModel
    {
        public string WorkOrder { get; set; }

        /// <summary>
        /// Each OperateMBom row also has its own WorkOrder, so the row value and this outer value
        /// can differ; this class does not reconcile them.
        /// </summary>
        public OperateMBom[] BomList { get; set; }
    }

    public class OperateMBom
    {
        public string WorkOrder { get; set; }

        public string ProductCode { get; set; }

        public string BomPartNbr { get; set; }

        /// <summary>
        /// RealNum is the only numeric field in a row; the part, batch, process and glue type are
        /// all text.
        /// </summary>
        public int RealNum { get; set; }

        public string BatchNbr { get; set; }

        public string ProcessCode { get; set; }

        public string GlueType { get; set; }
    }
    /// <summary>
    /// 使用退料
    /// </summary>
    public class BackMaterial
    {
        /// <summary>
        /// type starts at 1, not 0, when the request does not set it.
        /// </summary>
        public int type { get; set; } = 1;
        public string checkTime { get; set; }

        public string WorkOrder { get; set; }

        public string ProductCode { get; set; }

        /// <summary>
        /// backNum is text, not a number, so this class does not check that it is numeric.
        /// </summary>
        public string backNum { get; set; }

        public string areaCode { get; set; }

        public string areaDesc { get; set; }

        public string newareaCode { get; set; }

        public string newareaDesc { get; set; }

        public string newWorkorder { get; set; }

        public string newProductCode { get; set; }

        public int status { get; set; }

        public List<BackOrigMaterialList> OrigBackList { get; set; }

        public List<BackLotMaterialList> ZpBackList { get; set; }

        public string ErpSalesmanKey { get; set; }
        public string ErpSalesmanCaption { get; set; }
        public string backType { get; set; }
        public string stockReturnDepartment { get; set; }
        public string outReturnDepartment { get; set; }
    }

    public class PackageCheck
    {
        public string packages { get; set; }
        public BackOrigMaterialList OrigBack { get; set; }
    }
    public class BackOrigMaterialList
    {
        public string BackQty { get; set; }

        public string OrigLot { get; set; }

        public string OrigId { get; set; }

        public string MaterialLot { get; set; }

        public string OrigSecondSupplierCode { get; set; }
        public string packages { get; set; }
        public string uom { get; set; }
    }

    public class BackLotMaterialList
    {
        public string OrigId { get; set; }

        public string LotNbr { get; set; }

        public string BackQty { get; set; }

        public string MaterialLot { get; set; }

        public string ZpSecondSupplierCode { get; set; }
    }

    public class MbomEditModel
    {
        public string workorder { get; set; }
        public string part_nbr { get; set; }
        public string supplier_code { get; set; }
        public string process_code { get; set; }
    }
    public class DeleteMBomModel
    {
        public DeleteMBom[] MBomList { get; set; }
    }

    public class DeleteMBom
    {
        public string WorkOrder { get; set; }

        public string ProductCode { get; set; }

        public string BomPartNbr { get; set; }
    }
}
