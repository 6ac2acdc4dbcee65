/*
 * Adds nameplate check reads and updates over three record types: nameplate_check,
 * nameplate_check_size and nx_parameter.
 */
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IManufacture
{
    public interface INameplateCheckRepository : IRepository<nameplate_check>
    {
        nameplate_check[] ListNameplateCheck();
        string[] AllSN();
        nameplate_check_size[] ListNameplateCheckSize();
        nx_parameter[] ListNxParameter();
        /// <summary>
        /// Returns a single record for five string filters, while ListNameplateCheckByFamilyPower
        /// returns an array for three.
        /// </summary>
        nameplate_check ListNameplateCheckByFamily(string family,string power, string module_size, string fuse, string weight);
        nameplate_check[] ListNameplateCheckByFamilyPower(string family,string module_size,string power);
        nx_parameter ListNameplateCheckSizeByFamily(string family);
        nameplate_check_size ListNameplateCheckSizeByFuse(string family, string module_size,string series_fuse);
        nx_parameter [] Listnxdata(string family_code_power);
        /// <summary>
        /// Both update methods return object, so callers must cast the result before using it.
        /// </summary>
        object UpdateNameplateCheck(nameplate_check record);
        object UpdateNameplateCheckSize(nx_parameter record);
    }
}
