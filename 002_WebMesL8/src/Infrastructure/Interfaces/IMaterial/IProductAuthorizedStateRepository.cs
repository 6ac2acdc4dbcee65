/*
 * Adds product state reads and writes keyed by product code: a list by int type, insert, single
 * read, update from ProductModel, delete, and setting an int state.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Model;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IMaterial
{
    public interface IProductAuthorizedStateRepository : IRepository<New_ProductAuthorizedState>
    {
        List<dynamic> GetProductList(int type);

        int Insert(New_ProductAuthorizedState model);

        New_ProductAuthorizedState GetProductState(string productCode);

        int UpdateProduct(ProductModel model);

        bool DeleteProductState(string productCode);

        bool UpdateState(string productCode, int state);
    }
}
