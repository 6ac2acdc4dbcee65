/*
 * Declares the container-loading workflow that ties pack pallets to pack containers. It reads the
 * closet rule for a pallet and container and creates and updates containers. It replaces container
 * numbers once a barcode check has run, lists containers not yet ended, and handles shipping,
 * cabinet deletion, warehousing and container splicing. Pallet and container numbers are passed as
 * strings.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IEL
{
    public interface IClosetInService
    {
        ClosetInRuleResponse GetClosetRule(string palletNbr, string ruleString, string container_nbr);
        ClosetInRuleResponse CreatePackContainers(ClosetInMode request, pack_containers containers);
        string UpdateContainers(string palletNbr, string contNbr, int closedNum);
        ViewResponse GetInfoToView(string contNbr);
        ReplaceCheck CheckBarcode(string oldBarcode, string newBarcode);
        /// <summary>
        /// qty is a byte, so callers can pass only values from 0 to 255.
        /// </summary>
        string ReplaceContainerNbr(string oldBarcode, string newBarcode, byte qty, string comments, string Operator);
        config_pack_rule GetList(string wksId);
        List<closetIn_pallets_replace> GetReplaceList();
        List<pack_containers> GetComtainerNotEnd();
        List<pack_pallets> GetPackInfo(string container_nbr);
        List<pack_containers> GetContainerInfo(string container_nbr);
        bool RetureBack(string data);
        List<pack_pallets> GetPackInfoList(string[] packs);
        pack_containers GetContainer(string container_nbr);
        List<object> GetMarklabelsData(string name, string workorder);
        string RemoveContainers(string palletNbr);
        string DeliverGoods(DeliverGoodsModel model);
        string DeleteCabinet(DeliverGoodsModel model);
        string Warehousing(WarehousingModel model);
        object GetInboundInfo(string palletNbr);
        string SpellContainerList(WebMes_L8.Domain.ViewModel.ContainerInModel model, List<WebMes_L8.Infrastructure.Entity.L8.pack_pallets> pallets);
        /// <summary>
        /// Besides the string result, the affected pack_pallets comes back through the out
        /// parameter.
        /// </summary>
        string SpellContainer(WebMes_L8.Domain.ViewModel.ContainerSpliceModel model, out WebMes_L8.Infrastructure.Entity.L8.pack_pallets pallet);
        string UpdateContainerCondation(container_condition condations);
        List<object> getContainerCondation(string wks_id);
    }
}
