using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Store.Store;

/// <summary>
/// A store's part in a shop total order: OrderId is the total order's id. StoreOrderType holds a
/// StoreOrderType name, OrderSource an OrderSource value.
/// </summary>
public class StoreOrders : Entity<Guid>
{
    public virtual Guid OrderId { get; protected set; }
    public virtual Guid StoreId { get; protected set; }
    public virtual Guid? CashierUserId { get; set; }
    public virtual Guid? RefereeInviterUserId { get; set; }
    public virtual string StoreOrderType { get; set; }
    public virtual int OrderSource { get; set; }

    protected StoreOrders() { }

    public StoreOrders(Guid id, Guid orderId, Guid storeId, Guid? cashierUserId, Guid? refereeInviterUserId, string storeOrderType, int orderSource) : base(id)
    {
        OrderId = orderId;
        StoreId = storeId;
        CashierUserId = cashierUserId;
        RefereeInviterUserId = refereeInviterUserId;
        StoreOrderType = storeOrderType;
        OrderSource = orderSource;
    }
}

/// <summary>The stores' orders.</summary>
public interface IStoreOrdersRepository : IRepository<StoreOrders, Guid> { }
