using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IManufacture
{
    /// <summary>
    /// Repository of DeliverGoods rows.
    /// </summary>
    public interface IDeliverGoodsRepository : IRepository<DeliverGoods>
    {
    }
}
