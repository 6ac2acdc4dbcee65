/*
 * Declares nameplate check maintenance. ParseNameplate turns a byte array into the nameplate type
 * that ImportNameplate accepts, and the List members return arrays rather than lists.
 */
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IManufacture
{
    public interface INameplateCheckService
    {
        byte[] GenerateNameplateCheck();

        nameplate ParseNameplate(byte[] bytes);
        string ImportNameplate(nameplate samples);

        nameplate_check[] ListNameplateCheck();

        nameplate_check_size[] ListNameplateCheckSize();

        nx_parameter[] ListNxParameter();

        string UpdateNameplate(nameplate_check model);

        string DeleteNameplate(nameplate model);

        string UpdateNxParameter(nx_parameter model);
    }
}
