/*
 * Reads network scanner configurations as an array through the non-generic repository base.
 */
using Apewer.Source;
using WebMes_L8.Infrastructure.Entity.L8;
namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 扫码枪
    /// </summary>
    public interface IConfigNetScannerRepository:IRepository
    {
        ConfigNetScanner[] List();
    }
}
