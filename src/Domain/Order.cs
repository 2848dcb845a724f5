namespace QuaviNia.XTime.Store.Order;

/// <summary>Kind of store order (kept as text on the store order).</summary>
public enum StoreOrderType
{
    /// <summary>Bought in the shop.</summary>
    ShopOrder = 0,
    /// <summary>Bought in a marketing activity.</summary>
    MarketingOrder = 1
}

/// <summary>Where a store order was placed.</summary>
public enum OrderSource
{
    /// <summary>Online.</summary>
    Online = 0,
    /// <summary>At the store's counter.</summary>
    Offline = 1
}

/// <summary>A store staff member's part in an order.</summary>
public enum TraineeType
{
    /// <summary>Invited the buyer.</summary>
    Referee = 1,
    /// <summary>Took the payment.</summary>
    Cashier = 2
}
