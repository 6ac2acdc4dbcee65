/*
 * Maps lists of dynamic rows onto T by a JSON round trip with Json.NET, matching fields to T's
 * properties by name; the second method keeps only the first row, giving null for an empty list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace WebMes_L8.Application.Services.Service.Base
{
    public class BaseService<T> where T : class, new()
    {
        //动态类型转具体类型
        public List<T> ConvertDynamicToDto(List<dynamic> list)
        {
            string content = JsonConvert.SerializeObject(list);
            return JsonConvert.DeserializeObject<List<T>>(content);
        }

        //动态类型转具体类型取第一条数据
        public T ConvertDynamicGetFirst(List<dynamic> list)
        {
            string content = JsonConvert.SerializeObject(list);
            List<T> listData = JsonConvert.DeserializeObject<List<T>>(content);
            return listData.FirstOrDefault();
        }
    }
}
