using Microsoft.Extensions.Localization; 
namespace WebMes_L8.Domain.Localization
{
    /// <summary>
    /// 资源类(用于对应去加载指定位置与名称的资源文件)
    /// </summary>
    public class Resource
    {
    }
}
