/*
 * Reads a single df_instance_attribute record by attribute name, and adds no other operations.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    public interface IDfInstanceAttributeRepository:IRepository<df_instance_attribute>
    {
        df_instance_attribute GetAttribute(string attribute_name);
    } 
}
