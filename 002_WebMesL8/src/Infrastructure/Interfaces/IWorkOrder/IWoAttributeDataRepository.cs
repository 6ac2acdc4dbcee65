/*
 * Repository contract for per-work-order attribute values (WoAttributeData) and nameplate grade
 * settings (NameplateGradeTypeConfig). Reads go by work order, by id, by id list, or by the pair
 * of work order and attribute id. Writes add rows, update a description, and delete by work order
 * or by id list.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    public interface IWoAttributeDataRepository : IRepository<WoAttributeData>
    {
        List<object> GetAttributeDataListByWo(string workOrder);

        List<object> GetNPGradeData(string workOrder);


        List<WoAttributeData> GetAttributeDataListById(int id);

        /// <summary>
        /// 根据工单，type和grades查询数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        List<NameplateGradeTypeConfig> GetNPGrade(AddNPGradeDataModel model);

        List<WoAttributeData> GetAttributeDataListByIdList(List<int> idList);

        List<WoAttributeData> GetAttributeDataByWo(string workOrder);


        /// <summary>
        /// 查询是否已有同一个工单下的同一个属性
        /// </summary>
        /// <param name="workOrder">工单</param>
        /// <param name="attributeId">属性ID</param>
        /// <returns></returns>
        List<WoAttributeData> GetAttributeDataList(string workOrder, int attributeId);

        int AddAttributeData(WoAttributeData model);

        int AddNPGradeData(NameplateGradeTypeConfig model);

        /// <summary>
        /// Takes the id as a string, unlike the int ids that the attribute-data methods here use.
        /// </summary>
        bool DelNPGradeData(string ID);

        bool UpdateAttributeData(int id, string description);

        bool DelAttributeData(string workOrder);

        bool DelAttributeDataById(List<int> idList);

    }
}
