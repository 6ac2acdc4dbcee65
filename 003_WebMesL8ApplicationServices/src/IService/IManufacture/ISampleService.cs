/*
 * Declares string-keyed Sample storage. ParseTemplate turns a byte array into the Sample array
 * that Import accepts, and Insert, Update, Import and Delete report their results as strings.
 */
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IManufacture
{
    public interface ISampleService
    {
        string Insert(Sample record);

        string Update(Sample record);

        Sample Get(string key);

        Sample[] Search(string sn);

        Sample[] Searchkey(string key);

        Sample[] List();

        byte[] GenerateTemplate();

        Sample[] ParseTemplate(byte[] bytes);

        string Import(Sample[] samples);

        string Delete(string key);


        byte[] IVhistImportTemplate();
    }
}
