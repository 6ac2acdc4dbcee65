/*
 * Adds sample reads as arrays (all, by sn, by key, and all serial strings) and a delete by key
 * that returns a string rather than a bool.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IManufacture
{
    public interface ISampleRepository : IRepository<Sample>
    {
        Sample[] List();
        Sample[] Search(string sn);
        Sample[] Searchkey(string key);
        string[] AllSN();

        string Delete(string key);
    }

}
