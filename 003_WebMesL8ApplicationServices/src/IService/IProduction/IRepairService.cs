/*
 * Declares repair lookups and updates keyed mostly by a serial or lot number string. Many lookups
 * return untyped List<object> or object, so callers must know the row shape. Defect queries return
 * typed lists such as RepairDefectInfos, ELBadInfo or SerialLotInfo. The writes ChangeRepair,
 * ChangeDefects and RepairInfoInput report their outcome as a string rather than a bool.
 */
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using System.Collections.Generic;

namespace WebMes_L8.Application.Services.IService.IProduction
{
    public interface IRepairService
    {
        List<config_defect_group> GetDefectGroupList(string des);

        List<object> GetDefectTypeList(string groupId);

        LotNbrModel GetLotNbr(string lotNbr);

        List<object> GetLotInfo(string OrigignalBatch);

        List<object> GetPassInfo(string serialNbr);

        string GetTypeInfo(string serialNbr);

        object BadWorkstation(string serialNbr);

        List<object> GetComponentLot(string serialNbr);

        List<object> GetQCvisit(string serialNbr);

        List<object> GetBEDefects(string serialNbr);

        List<RepairDefectInfos> GetRepairDefects(string serialNum);

        List<RepairDefectInfos> GetCYHJDefects(string serialNum);

        List<RepairDefectInfos> getZWGBadInfo(string serialNum);

        List<RepairDefectInfos> getFWGBadInfo(string serialNum);

        List<ELBadInfo> GetBEDefectsEL(string serialNbr);

        List<object> GetBEDefectsLX(string serialNbr);

        List<SerialLotInfo> GetBomList(string serialNbr);

        object GetCellStation(string serialNbr);

        string GetELPicUrl(string serialNbr, string imagetype);

        /// <summary>
        /// Overload of GetLotInfo: the one-string form returns rows, while this three-argument form
        /// returns a single string.
        /// </summary>
        string GetLotInfo(string lotNbr, int nbr, string serial_nbr);

        /// <summary>
        /// ChangeRepair and ChangeDefects both take a list of qc_visit records, and ChangeRepair
        /// also needs a cell lot and an operator.
        /// </summary>
        string ChangeRepair(string VCelllot, string VOperator, string SerialNbr, List<qc_visit> qclist);

        List<object> getMendingDefectsUniq(string SerialNbr);

        string ChangeDefects(string SerialNbr, List<qc_visit> qclist);

        string RepairInfoInput(RepairInfoRequset requset);

        List<dhqc_visit> GetDhQcVisit(string vid);

        List<dh_defects> GetDhDefects(string vid);

        List<dhqc_visit> GetDhQcVisitInfo(string serial_nbr);

        List<dh_defects> GetDhDefectsInfo(string serial_nbr);

        string GetWeldMachine(string serialNbr);

    }
}
