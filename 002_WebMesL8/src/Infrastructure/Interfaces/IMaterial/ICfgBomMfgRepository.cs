/*
 * Extends IRepository<config_bom_mfg> with work-order keyed manufacturing BOM reads and deletes,
 * nameplate grade lookups, and the material back and check flow, covering applications, batch and
 * lot records, and quantity reads and updates. GetBackQty and UpdateBackBatchQty share the
 * original lot, original id and work order keys plus double quantities, so a read can be matched
 * to the update for the same batch. The interface also reads order data, components and pallet
 * info, and sets a supplier code per work order and part.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Model;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IMaterial
{
    public interface ICfgBomMfgRepository : IRepository<config_bom_mfg>
    {
        List<config_bom_mfg> GetBomMfgListWithProduct(UniqueEBomLot model);

        List<config_bom_mfg> GetBomMfgList(UniqueEBomLot model);

        int AddBomMfg(config_bom_mfg model);

        bool AddNamePlate(NameplatePowerGradeConfig model);

        /// <summary>
        /// Overloaded by list element type: passing a List&lt;BatchMaterialCheck&gt; selects the
        /// second form, and AddBackApplication splits the same way between MaterialBack and
        /// MaterialCheck.
        /// </summary>
        int AddBackMfg(List<BatchMaterialBack> model);

        int AddBackMfg(List<BatchMaterialCheck> model);

        int AddBackLotMfg(List<ZPMaterialBack> model);

        bool UpdateBackBatchQty(string origLot,string origId,string workOrder,double backQty,double surplusQty,double usedQty);

        List<batches_OriginBatches> GetBackQty(string origLot,string origId,string workOrder,double backQty);

        List<pack_material_lot> GetBackLotQty(string lotNbr, string WorkOrder);

        List<MaterialBack> GetBackMfg(string backNum);

        int AddBackApplication(MaterialBack model);

        int AddBackApplication(MaterialCheck model);

        bool DeleteBomMfg(string workOrder, string bomPartNbr);

        bool DeleteBomMfgByWo(string workOrder);

        /// <summary>
        /// The one-argument form takes only the work order; the overload below adds part number and
        /// process code to narrow the rows.
        /// </summary>
        List<config_bom_mfg> GetBomMfgByWo(string workOrder);

        List<dynamic> GetNameplateByWo(string workOrder);

        List<dynamic> GetNameplateByWoGrade(string workOrder ,string power,string current,string familycode, string product);

        List<dynamic> GetMBomByWo(string workOrder);

        List<dynamic> GetMBomByWoMaterial(string workOrder, List<BackOrigMaterialList> data);

        List<dynamic> GetMBomByWoMaterialLot(string workOrder, List<BackLotMaterialList> data);
        List<dynamic> GetApply();
        List<dynamic> GetMaterialCheck();
        List<dynamic> GetBatchMaterial(string backNum);
        List<dynamic> GetBatchMaterialcheck(string backNum);
        List<dynamic> GetMaterialInfo(string materialCode);
        List<dynamic> GetLotMaterial(string backNum, string origid);

        List<config_bom_mfg> GetBomMfgByWo(string workOrder, string bomPartNbr, string processCode);

        OrderData getOrdDataByWorkorder(string workOrder);
        List<wks_component> GetWks_Components(string workorder,string part_nbr);
        int SetSupplierCode(string workorder, string part_nbr, string supplier_code);
        List<ErpStockPalletInfo> getPalletsInfo(List<string> pallets);
    }
}
