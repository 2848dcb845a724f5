using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Shop.Order;

/// <summary>State of an order and of its goods lines (orders keep the name as text).</summary>
public enum OrderStatus
{
    /// <summary>Placed, not paid.</summary>
    WaitPay = 1,
    /// <summary>Closed before payment.</summary>
    Closed = 2,
    /// <summary>Paid, waiting to be sent out.</summary>
    Paid = 3,
    /// <summary>Sent out.</summary>
    Delivered = 4,
    /// <summary>Received by the buyer.</summary>
    Completed = 5,
    /// <summary>Refunded after sale.</summary>
    Refund = 6
}

/// <summary>One goods line of an order: the SKU, how many, and the activity it was bought in.</summary>
public class OrderGoods : Entity<Guid>
{
    public virtual Guid OrderId { get; protected set; }
    public virtual Guid GoodsId { get; protected set; }
    public virtual Guid SKUId { get; protected set; }
    public virtual Guid? MarketingId { get; protected set; }
    public virtual string GoodsName { get; set; }
    public virtual string Specifications { get; set; }
    public virtual decimal Price { get; set; }
    public virtual int Count { get; set; }
    public virtual OrderStatus OrderStatus { get; set; }

    protected OrderGoods() { }

    public OrderGoods(Guid id, Guid orderId, Guid goodsId, Guid skuId, Guid? marketingId, string goodsName, string specifications,
        decimal price, int count, OrderStatus orderStatus) : base(id)
    {
        OrderId = orderId;
        GoodsId = goodsId;
        SKUId = skuId;
        MarketingId = marketingId;
        GoodsName = goodsName;
        Specifications = specifications;
        Price = price;
        Count = count;
        OrderStatus = orderStatus;
    }
}

/// <summary>The orders' goods lines.</summary>
public interface IOrderGoodsRepository : IRepository<OrderGoods, Guid> { }
