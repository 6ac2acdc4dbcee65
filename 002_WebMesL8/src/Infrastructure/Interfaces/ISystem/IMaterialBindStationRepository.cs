/*
 * Maintains material-to-station bindings: listing, insert, delete by id, and lookup by part type
 * code.
 */
using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    public interface IMaterialBindStationRepository : IRepository<MaterialBindStation>
    {
        List<dynamic> GetDataList();
        int AddMaterialBindStation(MaterialBindStation model);
        bool DeleteMaterialBindStation(int id);
        /// <summary>
        /// Returns the bindings for the part type code as a list.
        /// </summary>
        List<MaterialBindStation> GetMaterialBindStation(string partTypeCode);
    }
}
